/*
 * Drives one background quad: it loads the quad's texture from an asset bundle through a
 * per-request proxy, fades the material alpha in or out, and pans and scales the quad each frame.
 * A fade-out starts once Time.time passes timeToStartFade and may have to wait for clearance from
 * BackgroundUILogic; at zero alpha the quad can destroy itself and notify that logic. A static
 * list of pending bundle names, shared by every quad, stops a bundle being unloaded while another
 * request for the same name is outstanding.
 */
using UnityEngine;
using System;
using TelneTro;
using System.Collections.Generic;

public class BackgroundUIQuad : MonoBehaviour
{
 	/// <summary>
 	/// Largest alpha change allowed per frame in either direction, so fading fully from 1 to 0
 	/// takes at least 67 frames however short fadeTime is.
 	/// </summary>
 	const float FLICKER_FADE_AMOUNT = 0.015f;
    public delegate void TextureLoadedDelegate(GameObject quad);

   public float timeToStartFade = float.MaxValue;
   public float fadeTime = 1f;
   public bool allowPanning = true;
   public float xInc = 0.001f;
   public float yInc = 0.001f;
   public float scaleFactor = 0.0025f;
   public bool destroyAfterFade = true;
   public bool requiresClearanceBeforeFade = true;
   
   /// <summary>
   /// float.MinValue marks a fade that has not begun; the first fading frame replaces it with
   /// Time.time, and ResetFade restores it.
   /// </summary>
   private float m_initialFadeOutTime = float.MinValue;
   private float m_initialFadeInTime = float.MinValue;
   private bool m_isTextureLoading = false;
   private bool m_fadingIn = false;
   
   private string m_textureAssetBundleName;
   public TextureLoadedDelegate TextureLoadedDelegateCallback = null;
   private LoadBundleProxy m_loadBundleProxy = null;

   /// <summary>
   /// An object proxy here is required so we can maintain object references per unity developer recommendations.
   /// Since we are using the FFBundleManager, and only have access to a static callback for LoadSuccess/LoadFail
   /// we cannot simply attach a reference of this quad object to the file bundle loading method. Instead, we 
   /// attach a callback method from the context of this object's instance. This proxy attaches to the static callback
   /// for Bundle Load Success/Fail as it's terminating node, and simply passes that information back to this object.
   /// Once that cycle completes, the proxy materials are de-allocated, but this quad object is left intact.
   /// </summary>
   private class LoadBundleProxy
   {
      private BackgroundUIQuad m_quad = null;
	  /// <summary>
	  /// Set when the quad is destroyed before its load returns; the result is then dropped and the
	  /// bundle is unloaded here instead.
	  /// </summary>
	  private bool m_ignoreLoad = false;

	  public LoadBundleProxy(BackgroundUIQuad quad)
      {
         m_quad = quad;          
      }

	  public void LoadBundle(string bundleName)
      {
         // Listed before the request so other quads see the name as pending. A name appears once
         // per outstanding request, and Remove takes out only one entry.
         BackgroundUIQuad.s_bundleNamesInUse.Add(bundleName);
         FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, bundleName, new FFBundleManager.BundleLoaderCallback(OnLoadSuccess), new FFBundleManager.BundleLoaderCallback(OnLoadFail));         
      }

      public void IgnoreLoad()
      {
         m_ignoreLoad = true;
      }

      public void OnLoadSuccess(string bundleName, AssetBundle bundle)
      {
		 BackgroundUIQuad.s_bundleNamesInUse.Remove(bundleName);
		 if( m_ignoreLoad )
		 {
            if (!BackgroundUIQuad.s_bundleNamesInUse.Contains(bundleName))
            {
                FFBundleManager.Instance.UnloadBundle(bundleName, !FFBundleManager.DoesPlatformSupportUnloadingWhileInUse());
            }
		 }
		 else
		 {
         	m_quad.OnLoadSuccess(bundleName, bundle);         
		 }
		 m_quad = null;
      }

      public void OnLoadFail(string bundleName, AssetBundle bundle)
      {
		 BackgroundUIQuad.s_bundleNamesInUse.Remove(bundleName);
		 if( !m_ignoreLoad )
		 {
			 m_quad.OnLoadFail(bundleName, bundle);			 
		 }
         m_quad = null;
      }
   }

   //Non-Wp8 platforms must cache all bundles to check for their existance in the bundle manager
   //thus we must track our used bundled names to avoid dumping them from internal memory
   private static List<string> s_bundleNamesInUse = new List<string>();   

   public bool IsTextureLoading { get { return m_isTextureLoading; } }

   private void Update()
   {
      if (m_isTextureLoading)
         return;

      if (Time.time > timeToStartFade)
      {
         bool canFade = true;
         if (requiresClearanceBeforeFade)
         {
            canFade = BackgroundUILogic.Instance.CanFadeQuad(gameObject);
            // Without clearance the fade is put off to a later frame, and the logic is asked to
            // have the next quad loading in the meantime.
            if (!canFade)
            {
               BackgroundUILogic.Instance.EnsureNextQuadIsLoading(allowPanning);                              
            }
         }

         if (canFade)
         {
            bool hasInitialFadeTimeBeenSet = true;
            if (m_initialFadeOutTime <= 0)
            {
               m_initialFadeOutTime = Time.time;
               hasInitialFadeTimeBeenSet = false;
            }

            // Linear progress: with fadeTime 2, one second after the start gives fade 0.5 and a
            // target alpha of 0.5.
            float fade = (Time.time - m_initialFadeOutTime) / fadeTime;

            float transition = 1.0f - fade;

            Color dimWhite = gameObject.renderer.material.color;
            float origAlpha = dimWhite.a;

            // If alpha already sits below the linear target, the elapsed fraction is subtracted
            // again; fade 0.3, target 0.7 and alpha 0.6 give a target of 0.4.
            if (origAlpha < transition)
            {
               transition = Math.Max(transition - fade, 0.0f); 
            }

            if(hasInitialFadeTimeBeenSet)
            {
               transition = Mathf.Lerp(origAlpha, transition, 0.5f);
            }

            float alphaDifference = origAlpha - transition;
            // Caps the drop: alpha 1.0 and target 0.9 differ by 0.1, so the target becomes 0.9 +
            // 0.085 = 0.985.
            if (alphaDifference > FLICKER_FADE_AMOUNT)
            {
               transition += alphaDifference - FLICKER_FADE_AMOUNT;
            }

            dimWhite.a = transition;
            gameObject.renderer.material.color = dimWhite;

            // Unused assets are unloaded whether or not destroyAfterFade lets the quad destroy
            // itself.
            if (transition <= 0f)
            {
               if (destroyAfterFade)
               {
                  CleanUpAndDestroy();
                  BackgroundUILogic.Instance.QuadFadedOut();
               }
               Resources.UnloadUnusedAssets();
            }
         }
      }
      else if (m_fadingIn)
      {
         // Runs only while no fade-out has begun, and mirrors it: the target rises with elapsed
         // time and climbs at most FLICKER_FADE_AMOUNT per frame.
         bool hasInitialFadeTimeBeenSet = true;
         if (m_initialFadeInTime <= 0)
         {
            m_initialFadeInTime = Time.time;
            hasInitialFadeTimeBeenSet = false;
         }

         float fade = (Time.time - m_initialFadeInTime) / fadeTime;

         Color dimWhite = gameObject.renderer.material.color;
         float origAlpha = dimWhite.a;

         if (hasInitialFadeTimeBeenSet)
         {
            fade = Mathf.Lerp(dimWhite.a, fade, 0.5f);        
         }

         float alphaDifference = fade - origAlpha;

         if (alphaDifference > FLICKER_FADE_AMOUNT)
         {
            fade -= alphaDifference - FLICKER_FADE_AMOUNT;
         }

         if (fade >= 1.0f)
         {
            fade = 1.0f;
            m_fadingIn = false;
         }

         dimWhite.a = fade;
         gameObject.renderer.material.color = dimWhite;
      }

      if (allowPanning)
      {
         // Movement is per frame, not per second: at 60 frames a second the default scaleFactor
         // adds 0.15 to each scale axis every second.
         Vector3 oldPosition = transform.position;
         oldPosition.x += xInc;
         oldPosition.y += yInc;

         Vector3 oldScale = transform.localScale;
         oldScale.x += scaleFactor;
         oldScale.y += scaleFactor;

         transform.position = oldPosition;
         transform.localScale = oldScale;
      }
   }

   public void FadeIn()
   {
      m_fadingIn = true;
   }

   /// <summary>
   /// Shouldn't typically need to reset a fade, but to clean up a timer that may be left over from an aborted fade, then call this mehtod
   /// </summary>
   public void ResetFade()
   {
      Color color = gameObject.renderer.material.color;
      color.a = 1.0f;
      gameObject.renderer.material.color = color;   

      timeToStartFade = float.MaxValue;
      m_initialFadeOutTime = float.MinValue;

      m_fadingIn = false;
      m_initialFadeInTime = float.MinValue;
   }

   public void AssetLoadTexture(string textureName)
   {
      m_isTextureLoading = true;      
      m_textureAssetBundleName = textureName;
      m_loadBundleProxy = new LoadBundleProxy(this);
      // The bundle name carries a prefix, while the texture inside it is looked up later by the
      // bare name.
      m_loadBundleProxy.LoadBundle("Background_" + m_textureAssetBundleName);
   }

   void OnDestroy()
   {
      if (m_loadBundleProxy != null)
      {
         // A destroyed quad cannot take the result, so the proxy is told to discard it and handle
         // the unload itself.
         m_loadBundleProxy.IgnoreLoad();         
      }
   }

   void OnLoadSuccess(string bundleName, AssetBundle bundle)
   {
      m_isTextureLoading = false;
      try
      {
         if (bundle != null)
         {
            Texture NewTexture = bundle.Load(m_textureAssetBundleName) as Texture;

            if (NewTexture != null)
            {
               gameObject.renderer.material.mainTexture = NewTexture;
               gameObject.renderer.enabled = true;
            }
            else
            {
               Debug.LogError(m_textureAssetBundleName + " appears to be missing from asset bundle " + bundleName);
            }

            if (!FFBundleManager.DoesPlatformSupportUnloadingWhileInUse())
            {
                // On platforms that cannot unload a bundle while it is in use, this object is
                // recorded as using it.
                FFBundleReferenceTracker.AddReference(gameObject, bundle);
            }
         }
      }
      finally
      {
	      // Unloads only when no other quad has a pending request for this bundle name.
	      if( !s_bundleNamesInUse.Contains(bundleName) )
         {
            FFBundleManager.Instance.UnloadBundleExceptWP8(bundleName);
         }

         // Because this sits in the finally block, the listener hears back even when the texture
         // was not set or loading it threw.
         if (TextureLoadedDelegateCallback != null)
         {
            TextureLoadedDelegateCallback(gameObject);
         }
      }

	  m_loadBundleProxy = null;
   }

   void OnLoadFail(string bundleName, AssetBundle bundle)
   {
      Debug.LogError("Unexpected Loading BackgroundArt Failed: " + bundleName);
      // A failure also clears the loading flag and calls the listener, so Update resumes and the
      // listener learns that the load ended.
      m_isTextureLoading = false;
      if (TextureLoadedDelegateCallback != null)
      {
         TextureLoadedDelegateCallback(gameObject);
      }
	  m_loadBundleProxy = null;
   }

   public void CleanUpAndDestroy()
   {
      gameObject.renderer.material.mainTexture = null;
      Destroy(gameObject);
   }
}
