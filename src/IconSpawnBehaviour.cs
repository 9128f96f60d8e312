/*
 * Grows a newly added object from zero to its original local scale over MapController's spawn
 * duration, then sets that exact scale and removes this component.
 */
using UnityEngine;

public class IconSpawnBehaviour : MonoBehaviour
{
	private Vector3 m_Target;
	private float m_Time = MapController.Instance.iconSpawnDuration;
	
	private void Awake()
	{
		m_Target = gameObject.transform.localScale;
		gameObject.transform.localScale = Vector3.zero;
	}
	
	private void Update()
	{
		float scale = 1.0f - Mathf.Clamp01(m_Time/MapController.Instance.iconSpawnDuration);
		gameObject.transform.localScale = new Vector3(m_Target.x*scale, m_Target.y*scale, m_Target.z*scale);
		
		m_Time -= Time.deltaTime;
		if(m_Time <= 0)
		{
			gameObject.transform.localScale = m_Target;
			Destroy(this);
		}
	}
}
