/*
 * Makes a map icon pulse: after a random wait of up to iconPingDelay, its MapIconController Scale
 * shrinks linearly from iconPingScale times the original size back to the original over
 * iconPingDuration. The component then removes itself. Add reuses an existing component and only
 * restarts its timer.
 */
using UnityEngine;

public class IconPingBehaviour : MonoBehaviour
{
	public float m_Time = MapController.Instance.iconPingDuration;
	private float m_Target;
	private GameObject m_Icon;
	
	private float m_Delay;
	
	public static void Add(GameObject go)
	{
		IconPingBehaviour script = go.GetComponent<IconPingBehaviour>();
		if(script == null)
		{
			script = go.AddComponent<IconPingBehaviour>();
		}
		// Resetting the timer on an existing component restarts the pulse without stacking a
		// second one; its delay and target scale stay as Awake set them.
		script.m_Time = MapController.Instance.iconPingDuration;
	}
	
	private void Awake()
	{
		m_Icon = gameObject.GetComponent<MapIconController>().ElementByKey("Icon");
		m_Target = gameObject.GetComponent<MapIconController>().Scale;
		m_Delay = Random.Range(0.0f, MapController.Instance.iconPingDelay);
		
		Color color = m_Icon.renderer.material.color;
		color.a = 1.0f;
		m_Icon.renderer.material.color = color;
	}
	
	private void Update()
	{
		if(m_Delay > 0.0f)
		{
			m_Delay -= Time.deltaTime;
			return;
		}
		
		// With iconPingScale 2 and half the duration left, scale is 1 + 1 * 0.5 = 1.5 times the
		// target.
		float scale = 1.0f + (MapController.Instance.iconPingScale - 1.0f)*(m_Time/MapController.Instance.iconPingDuration);
		gameObject.GetComponent<MapIconController>().Scale = m_Target*scale;
		
		m_Time -= Time.deltaTime;
		if(m_Time <= 0)
		{
			gameObject.GetComponent<MapIconController>().Scale = m_Target;
			// Only this component is removed, after the exact original scale is restored.
			Destroy(this);
		}
	}
}
