/*
 * Lowers its object's material alpha from 1 after a delay, then removes this component and unloads
 * unused assets once alpha reaches zero.
 */
using UnityEngine;

public class FadeOutQuad : MonoBehaviour
{
	private float m_startTime = float.MinValue;
    public float delayFadeTime = 1f;
    public float fadeTime = 1f;
    
    private float m_initialFadeOutTime = float.MinValue;

    private void Start()
    {
    }

    private void Update()
    {
		if (m_startTime <= 0)
		{
			m_startTime = Time.time;
		}
		
		if( (Time.time - m_startTime) < delayFadeTime )
		{
			return;
		}
		
	    bool hasInitialFadeTimeBeenSet = true;
	    if (m_initialFadeOutTime <= 0)
	    {
	        m_initialFadeOutTime = Time.time;
	        hasInitialFadeTimeBeenSet = false;
	    }
	
	    // The target falls linearly: with fadeTime 1, half a second in gives 0.5, though the 0.015
	    // per-frame cap below can hold alpha above that.
	    float fade = 1.0f - (Time.time - m_initialFadeOutTime) / fadeTime;
	
	    Color dimWhite = gameObject.renderer.material.color;
	    float origAlpha = dimWhite.a;
	
	    if(hasInitialFadeTimeBeenSet)
	    {
	       fade = Mathf.Lerp(dimWhite.a, fade, 0.5f);
	    }
	
	    float alphaDifference = origAlpha - fade;
	    if (alphaDifference > 0.015f)
	    {
	        fade += alphaDifference - 0.015f;
	    }
	
	    dimWhite.a = fade;
	    gameObject.renderer.material.color = dimWhite;
	
	    if (fade <= 0.0f)
	    {
	        Destroy(this);
	        Resources.UnloadUnusedAssets();
	    }
    }
}
