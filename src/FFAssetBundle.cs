using UnityEngine;

/// <summary>
/// Wrapper of the Asset Bundle class that maintains a count of dependent objects.  When all objects have been freed, the bundle can be removed
/// </summary>
public class FFAssetBundle 
{
	public FFAssetBundle( string bundleName, AssetBundle bundle )
	{
		m_bundleName = bundleName;
		m_bundle = bundle;
		m_refCount = 0;
	}

	private string m_bundleName;
	private AssetBundle m_bundle;
	private int m_refCount;
	
	public AssetBundle Bundle{ get{ return m_bundle; } }
	public int RefCount { get { return m_refCount; } }
	
	/// <summary>
	/// Increment the Reference count
	/// </summary>
	public void IncRef()
	{
		++m_refCount;
	}

	/// <summary>
	/// Decrement the reference count.  If the last reference is removed, the Bundle Manager is instructed to unload and remove the bundle
	/// </summary>
	public bool DecRef()
	{
		// The count can fall below zero. Any result at or below zero unloads the bundle, including
		// a DecRef with no prior IncRef.
		--m_refCount;
		if (m_refCount <= 0)
		{
			FFBundleManager.Instance.UnloadBundle( m_bundleName, true );
			return true;
		}
		
		return false;
	}
}
