/*
 * Fades the "Icon" element's material alpha from 1 to 0 over MapController's destroy duration,
 * then destroys the whole GameObject, and puts alpha back to 1 in OnDestroy.
 */
using UnityEngine;

public class IconDestroyBehaviour : MonoBehaviour
{
	private GameObject m_Icon;
	private float m_Time = MapController.Instance.iconDestroyDuration;
	
	private void Awake()
	{
		m_Icon = gameObject.GetComponent<MapIconController>().ElementByKey("Icon");
	}
		
	private void OnDestroy()
	{
        Color color = m_Icon.renderer.material.color;
        color.a = 1.0f;
        m_Icon.renderer.material.color = color;
	}
	
	private void Update()
	{
		Color color = m_Icon.renderer.material.color;
		// m_Time starts at the full duration, so the ratio falls from 1 to 0; with a duration of 2
		// and 0.5 seconds left, alpha is 0.25.
		color.a = Mathf.Clamp01(m_Time/MapController.Instance.iconDestroyDuration);
		m_Icon.renderer.material.color = color;
		
		m_Time -= Time.deltaTime;
		if(m_Time <= 0)
		{
			Destroy(gameObject);
		}
	}
}
