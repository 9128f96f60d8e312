using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tracking component for bundles that are used by gameobjets.  When the gameobject that contains this component is destroyed, all of the references to underlying asset bundles are removed.
/// </summary>
public class FFBundleReferenceTracker : MonoBehaviour 
{
	private List<FFAssetBundle> m_bundleRefList = new List<FFAssetBundle>();
	
	/// <summary>
	/// Adds a named bundle as a reference to the game object
	/// </summary>
	/// <param name='go'>
	/// The Game Object to associated the named bundle with.
	/// </param>
	/// <param name='bundleName'>
	/// The Name of the Bundle to add as a reference to the Game Object.
	/// </param>
	public static void AddReference( GameObject go, string bundleName )
	{
		AddReference( go, FFBundleManager.Instance.GetLoadedBundleByName( bundleName ) );
	}
	
	/// <summary>
	/// Adds an Asset Bundle as a reference to the game object
	/// </summary>
	/// <param name='go'>
	/// The Game Object to associated the named bundle with.
	/// </param>
	/// <param name='bundle'>
	/// The Asset bundle to add as a reference to the game object.
	/// </param>
	public static void AddReference( GameObject go, AssetBundle bundle )
	{
		AddReference( go, FFBundleManager.Instance.GetLoadedBundleContainingAssetBundle( bundle ) );
	}
	
	/// <summary>
	/// Adds an FFAssetBundle as a reference to the game object
	/// </summary>
	/// <param name='go'>
	/// The Game Object to associated the bundle with.
	/// </param>
	/// <param name='bundle'>
	/// The FFAssetBundle bundle object to add as a reference to the Game Object.
	/// </param>
	public static void AddReference( GameObject go, FFAssetBundle bundle )
	{
		// Bundles that are not loaded resolve to null and are silently ignored, so nothing is
		// tracked.
		if (bundle == null) return;
		FFBundleReferenceTracker refTrack = go.GetComponent<FFBundleReferenceTracker>();
		if (refTrack == null)
		{
			refTrack = go.AddComponent<FFBundleReferenceTracker>();
		}
		// Adding the same bundle twice counts twice. The list keeps both entries, so OnDestroy
		// releases both.
		refTrack.m_bundleRefList.Add( bundle );
		bundle.IncRef();
	}
	
	/// <summary>
	/// Unloads a bundle if it is not associated with any references
	/// </summary>
	/// <param name='bundle'>
	/// The bundle to unload if there are no references
	/// </param>
	public static void UnloadZeroRefedBundle( AssetBundle bundle )
	{
		
		FFAssetBundle ffBun = FFBundleManager.Instance.GetLoadedBundleContainingAssetBundle( bundle );
		if (ffBun != null)
		{
			// The net change is zero, but DecRef unloads at zero or below. Only a bundle with no
			// other references is unloaded.
			ffBun.IncRef();
			ffBun.DecRef();
		}
	}

	void OnDestroy()
	{
		// One DecRef per stored entry. The release that drops a count to zero unloads that bundle.
		foreach (FFAssetBundle ffBun in m_bundleRefList)
		{
			ffBun.DecRef();
		}
	}
}
