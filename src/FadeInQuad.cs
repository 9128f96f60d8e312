/*
 * Fades its object's material alpha up to 1 after a delay, then removes only this component and
 * leaves the object in place.
 */
using UnityEngine;

public class FadeInQuad : MonoBehaviour
{
	public bool startWithAlpha = false;

	private float m_startTime = float.MinValue;
    public float delayFadeTime = 1f;
    public float fadeTime = 1f;
    
    private float m_initialFadeInTime = float.MinValue;
   
    private void Start()
    {
    	if( startWithAlpha )
    	{
    		Color color = gameObject.renderer.material.color;
    		color.a = 0.0f;
            gameObject.renderer.material.color = color;
    	}
    }
    
	private void Update()
	{
		// float.MinValue means not started; the delay is timed from the first Update, not from
		// Start.
		if (m_startTime <= 0)
		{
			m_startTime = Time.time;
		}
		
		if( (Time.time - m_startTime) < delayFadeTime )
		{
			return;
		}
		
        bool hasInitialFadeTimeBeenSet = true;
        if (m_initialFadeInTime <= 0)
        {
            m_initialFadeInTime = Time.time;
            hasInitialFadeTimeBeenSet = false;
        }

        float fade = (Time.time - m_initialFadeInTime) / fadeTime;

        Color dimWhite = gameObject.renderer.material.color;
        float origAlpha = dimWhite.a;

        // After the first frame the target is eased halfway from the current alpha, and alpha can
        // rise by at most 0.015 per frame, so a full fade needs at least 67 frames.
        if (hasInitialFadeTimeBeenSet)
        {		            
            fade = Mathf.Lerp(dimWhite.a, fade, 0.5f);        
        }

        float alphaDifference = fade - origAlpha;

        if (alphaDifference > 0.015f)
        {
            fade -= alphaDifference - 0.015f;
        }

        if (fade >= 1.0f)
        {
            fade = 1.0f;
        }

        dimWhite.a = fade;
        gameObject.renderer.material.color = dimWhite;

        if (fade >= 1.0f)
        {
            Destroy(this);
        }
	}
}
