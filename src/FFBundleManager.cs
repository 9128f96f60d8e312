/*
 * Loads the local asset manifest and, when a base URL is given, a remote one, then loads asset
 * bundles by name and tracks them in two dictionaries: requests in flight as LoadingBundle entries
 * and finished bundles as FFAssetBundle entries. LoadAssetManifest must complete before
 * LoadBundle, which reads the manifest databases to pick a remote or a local source by comparing
 * versions. Each manifest handler decrements a shared counter, and whichever handler brings it to
 * zero fires its own loaded or failed callback. A successful remote manifest is written to
 * persistent storage and read back from there when the remote fetch fails. The single instance is
 * published in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Handles efficient loading and referencing of asset bundles.
/// </summary>
public class FFBundleManager : MonoBehaviour
{
	public delegate void BundleLoaderCallback( string bundleName, AssetBundle assetBundle );
	public delegate void ManifestLoaderCallback();
	
	/// <summary>
	/// The same file name is requested from the local source and, with a base URL, from the remote
	/// one.
	/// </summary>
	public const string GLOBAL_ASSET_MANIFEST_NAME = "AssetManifest.txt";
	public const string BUNDLE_SUFFIX = ".bun";
	/// <summary>
	/// Quality suffixes go between the bundle name and BUNDLE_SUFFIX, so "ui" at low quality
	/// becomes "ui_low.bun" and at high quality "ui.bun".
	/// </summary>
	public const string BUNDLE_QUALITY_HIGH = "";
	public const string BUNDLE_QUALITY_LOW = "_low";
	
	public static string REMOTE_ASSET_MANIFEST_CACHE_FILENAME { get { return "RemoteAssetManifest.txt"; } }
	/// <summary>
	/// Built on each read, e.g. persistentDataPath plus "/RemoteAssetManifest.txt"; written after
	/// every successful remote manifest load and read back when the remote fetch fails.
	/// </summary>
	private static string REMOTE_ASSET_MANIFEST_CACHE_PATH { get { return Application.persistentDataPath + "/" + REMOTE_ASSET_MANIFEST_CACHE_FILENAME; } }
	
	public static string FILE_URL_PREFIX { get { return "File:///"; } }
	
	/// <summary>
	/// Set by LoadAssetManifest when a base URL is given and cleared once both the remote and the
	/// cached manifest fail; it decides whether IsManifestLoaded waits for the remote database and
	/// whether ShouldUseRemoteBundle can return true.
	/// </summary>
	private bool m_enableRemoteBundles = false;

	public  static FFBundleManager   Instance { get { return m_instance; } }
	private static FFBundleManager   m_instance = null;
	private FFBundleDatabase 		 m_remoteBundleDatabase = null; 
	private FFBundleDatabase		 m_localBundleDatabase = null;
	private ManifestLoaderCallback	 m_manifestLoadedCallback;
	private ManifestLoaderCallback	 m_manifestFailedCallback;

	/// <summary>
	/// Internal so the debug HUD can list the names; entries are added only in OnBundleLoaded and
	/// removed only in UnloadBundle.
	/// </summary>
	internal Dictionary<string, FFAssetBundle> m_loadedBundles = new Dictionary<string, FFAssetBundle>();
	/// <summary>
	/// Keyed by bundle name, which is also the asset key given to the loader, so completion
	/// handlers find their entry through req.AssetKey.
	/// </summary>
	private Dictionary<string, LoadingBundle> m_loadingBundles = new Dictionary<string, LoadingBundle>();

    /// <summary>
    /// Manifest loads still outstanding; reset to 1 or 2 by LoadAssetManifest.
    /// </summary>
    private int m_numManifestsRemaining = 1;
	public static bool UseSingleRequestLoading = false;
	
	private static bool s_isLoggingTurnOn = true;
	public static bool IsLoggingTurnOn{ get { return s_isLoggingTurnOn; } set{s_isLoggingTurnOn = value;} }
	
	private static bool m_allowRemoteAssetDownloads = true;
	public static bool AllowRemoteAssetDownloads { get { return m_allowRemoteAssetDownloads; } set{m_allowRemoteAssetDownloads = value;} } 
	
	private static string s_bundleQualityExt = string.Empty;
	/// <summary>
	/// The extension is appended to each bundle file name when a load starts, so changing it
	/// affects only loads started afterwards.
	/// </summary>
	public static string BundleQuality { get { return s_bundleQualityExt; } set{s_bundleQualityExt = value;} }
	public FFBundleDatabase RemoteBundleDB { get { return m_remoteBundleDatabase; } }
	public FFBundleDatabase LocalBundleDB { get { return m_localBundleDatabase; } }

	/// <summary>
	/// Strips the bundle suffix: "ui.bun" gives "ui", while "ui.txt" gives null rather than the
	/// input.
	/// </summary>
	public string GetBundleKey(string fileName)
	{
		if (fileName.EndsWith(BUNDLE_SUFFIX))
		{
			return fileName.Remove(fileName.Length - BUNDLE_SUFFIX.Length);
		}
		
		return null;
	}

	void Awake()
	{
		// Instance stays null until an FFBundleManager has run Awake; a second one replaces the
		// first.
		m_instance = this;
	}
	
	public bool IsManifestLoaded()
	{
        // With remote bundles enabled both databases must exist; otherwise only the local one is
        // needed.
        return m_enableRemoteBundles ? m_localBundleDatabase != null && m_remoteBundleDatabase != null : m_localBundleDatabase != null;
	}

	public bool IsBundleLoaded( string bundleName )
	{
		return m_loadedBundles.ContainsKey( bundleName );
	}

	public bool IsBundleLoading( string bundleName )
	{
		return m_loadingBundles.ContainsKey( bundleName );
	}

	public bool AreBundlesLoading()
	{
		return m_loadingBundles != null && m_loadingBundles.Count > 0;
	}
	
	public bool IsBundleLoadedOrLoading( string bundleName )
	{
		return IsBundleLoaded( bundleName ) || IsBundleLoading( bundleName );
	}

	public FFAssetBundle GetLoadedBundleContainingAssetBundle( AssetBundle bundle )
	{
		// Linear scan comparing AssetBundle references; returns null when no loaded wrapper holds
		// the bundle.
		IEnumerator bundleEnum = m_loadedBundles.Values.GetEnumerator();
		while( bundleEnum.MoveNext() )
		{
			FFAssetBundle ffAssetBundle = bundleEnum.Current as FFAssetBundle;
			if (ffAssetBundle.Bundle == bundle)
			{
				return ffAssetBundle;
			}
		}
		
		return null;
	}

	public FFAssetBundle GetLoadedBundleByName( string bundleName )
	{
		FFAssetBundle ffAssetBundle = null;
		m_loadedBundles.TryGetValue( bundleName, out ffAssetBundle );
		return ffAssetBundle;
	}
	
	public AssetBundle GetBundleByName( string bundleName )
	{
		FFAssetBundle ffAssetBundle = null;
		m_loadedBundles.TryGetValue( bundleName, out ffAssetBundle );
		if (ffAssetBundle != null)
		{
			return ffAssetBundle.Bundle;
		}
		
		return null;
	}

	private LoadingBundle GetLoadingBundleByName( string bundleName )
	{
		LoadingBundle loadingBundle = null;
		m_loadingBundles.TryGetValue( bundleName, out loadingBundle );
		return loadingBundle;
	}

	public void LoadAssetManifest( string baseUrl, ManifestLoaderCallback onLoaded = null, ManifestLoaderCallback onFailed = null )
	{
        // Any non-empty base URL turns on remote lookups; a null or empty one limits loading to
        // the local manifest.
        m_enableRemoteBundles = !string.IsNullOrEmpty(baseUrl);

        // The counter must match the number of requests started below so that the last handler to
        // finish sees zero.
        m_numManifestsRemaining = m_enableRemoteBundles ? 2 : 1;
        FFAssetLoader.Instance.LoadAsset(null, GLOBAL_ASSET_MANIFEST_NAME, null, OnLocalManifestLoaded, OnLocalManifestFailed);
        if (!string.IsNullOrEmpty(baseUrl))
        {
            FFAssetLoader.Instance.LoadAsset(baseUrl, GLOBAL_ASSET_MANIFEST_NAME, null, OnRemoteManifestLoaded, OnRemoteManifestFailed);
        }

		m_manifestLoadedCallback = onLoaded;
		m_manifestFailedCallback = onFailed;
	}

    void OnLocalManifestLoaded(FFAssetRequest req)
    {
        string manifestString = req.GetContent().text;
        m_localBundleDatabase = FFBundleDatabase.Deserialize(manifestString);

        // The callback fires only when this is the last outstanding manifest; if the remote load
        // is still pending, its handler fires instead.
        m_numManifestsRemaining--;
        if (m_numManifestsRemaining == 0)
        {
            if (m_manifestLoadedCallback != null)
            {
                m_manifestLoadedCallback();
            }
        }

        if (s_isLoggingTurnOn)
        {
            m_localBundleDatabase.Log();
        }
    }

	void OnRemoteManifestLoaded( FFAssetRequest req )
	{
		string manifestString = req.GetContent().text;
		m_remoteBundleDatabase = FFBundleDatabase.Deserialize( manifestString );
        
        m_numManifestsRemaining--;
        if (m_numManifestsRemaining == 0)
        {
            if (m_manifestLoadedCallback != null)
            {
                m_manifestLoadedCallback();
            }
        }

		if (s_isLoggingTurnOn)
		{
			m_remoteBundleDatabase.Log();
		}
        // Runs for the cached copy too, since the fallback load also lands in this handler, so the
        // cache file is then rewritten with its own contents.
        CacheRemoteAssetManifest(manifestString);
	}

    void OnLocalManifestFailed(FFAssetRequest req)
    {
        m_numManifestsRemaining--;
        if (m_numManifestsRemaining == 0)
        {
            if (m_manifestFailedCallback != null)
            {
                m_manifestFailedCallback();
            }
        }

        Debug.LogError("Local Manifest Failed");
    }

	void OnRemoteManifestFailed( FFAssetRequest req )
	{
		// The counter is not decremented here; the cached load that follows decrements it on
		// either outcome.
		Debug.LogError("Remote Manifest Failed: Failover to Cached Version");
		string cachedManifestUrl = FFBundleManager.FILE_URL_PREFIX + FFBundleManager.REMOTE_ASSET_MANIFEST_CACHE_PATH;
		FFAssetLoader.Instance.LoadAsset( null, cachedManifestUrl, GLOBAL_ASSET_MANIFEST_NAME, null, OnRemoteManifestLoaded, OnCachedRemoteManifestFailed );
	}
	
	void OnCachedRemoteManifestFailed( FFAssetRequest req )
	{
		m_numManifestsRemaining--;
		// With remote disabled, later LoadBundle calls use only the local database.
		m_enableRemoteBundles = false;
		if (m_numManifestsRemaining == 0)
		{
			if (m_manifestFailedCallback != null)
			{
				m_manifestFailedCallback();
			}
		}

		Debug.LogError("Cached Remote Manifest Failed");
	}
	
	void CacheRemoteAssetManifest( string manifestString )
	{
		// Any exception while writing is logged and not rethrown, so manifest loading still
		// completes.
		try {
			string cacheFilePath = FFBundleManager.REMOTE_ASSET_MANIFEST_CACHE_PATH;
			StreamWriter sw = null;
			// CreateText truncates an existing cache file, so only the latest manifest is kept.
			sw = File.CreateText( cacheFilePath );
			if (sw != null) {
                sw.WriteLine(manifestString);
				sw.Close();
			} else {
				TelneTro.SmartGlassController.Instance.NativeLog(
				 TelneTro.SmartGlassController.LogLevel.WARN,
				                                                  "CacheRemoteAssetManifest() opening file for writing failed: " + cacheFilePath );
			}
			TelneTro.SmartGlassController.Instance.NativeLog(
				TelneTro.SmartGlassController.LogLevel.DEBUG,
			                                                  "Cached AssetManifiest.txt locally." );
		} catch( Exception exc ) {
			Debug.LogError( "CacheRemoteAssetManifest() Exception caching remote AssetManifest.txt: " + exc.ToString() );
		}
	}
	
	void OnBundleLoaded( FFAssetRequest req )
	{
		// A request whose entry was removed by UnloadBundle or UnloadAllBundles finds nothing
		// here, so late results from cancelled loads are dropped.
		LoadingBundle loadingBundle = GetLoadingBundleByName(req.AssetKey);
        if (loadingBundle != null)
        {
            // The bundle is registered as loaded and removed from loading before callbacks run, so
            // callbacks already see IsBundleLoaded true; the new wrapper starts with a reference
            // count of zero.
            m_loadedBundles.Add(req.AssetKey, new FFAssetBundle(req.AssetKey, req.Loader.assetBundle));
            m_loadingBundles.Remove(req.AssetKey);
            loadingBundle.BundleLoaded(req.Loader.assetBundle);
        }
	}

	void OnBundleFailed( FFAssetRequest req )
	{
		LoadingBundle loadingBundle = GetLoadingBundleByName( req.AssetKey );
		if (loadingBundle != null)
		{
			// On failure the entry is dropped without adding a loaded bundle, so a later
			// LoadBundle starts a fresh request.
			m_loadingBundles.Remove( req.AssetKey );
			loadingBundle.BundleFailed();
		}
	}

	public void UnloadAllBundles()
	{
		// Pending loads are dropped and their requests cancelled, without firing their failure
		// callbacks. Any later results are ignored in OnBundleLoaded and OnBundleFailed.
		List<LoadingBundle> pendingLoads = new List<LoadingBundle>(m_loadingBundles.Values);
		m_loadingBundles.Clear();
		foreach (LoadingBundle pendingLoad in pendingLoads)
		{
			pendingLoad.m_request.Cancel();
		}

		// Re-reads the first key on each pass because UnloadBundle removes from m_loadedBundles,
		// which would break a foreach over the same dictionary.
		while (m_loadedBundles.Count > 0)
		{
			IEnumerator bundleEnum = m_loadedBundles.Keys.GetEnumerator();
			bundleEnum.MoveNext();
			string bundleName = bundleEnum.Current.ToString();
			UnloadBundle(bundleName, true);
		}
	}

	public void UnloadBundle( FFAssetBundle bundle)
	{
	}
	
	public static bool DoesPlatformSupportUnloadingWhileInUse()
	{
        return true;
	}	
	
	/// <summary>
	/// Forwards to UnloadBundle because the platform check returns true; here the default leaves
	/// loaded objects in memory, unlike UnloadBundle's default.
	/// </summary>
	public void UnloadBundleExceptWP8( string bundleName, bool unloadAllLoadedObjects = false )
	{
		if (FFBundleManager.DoesPlatformSupportUnloadingWhileInUse())
		{
			UnloadBundle(bundleName, unloadAllLoadedObjects);
		}
	}
	
	/// <summary>
	/// Unloads without checking RefCount; FFAssetBundle.DecRef calls this when its count reaches
	/// zero.
	/// </summary>
	public void UnloadBundle( string bundleName, bool unloadAllLoadedObjects = true )
	{
		if (string.IsNullOrEmpty( bundleName )) return;

		AssetBundle bundle = GetBundleByName( bundleName );
		if ( bundle != null)
		{
			// Unload(true) also destroys objects already loaded from the bundle; false leaves them
			// in memory.
			bundle.Unload( unloadAllLoadedObjects );
			m_loadedBundles.Remove( bundleName );
			if (s_isLoggingTurnOn)
			{
				Debug.Log( "Unloaded loaded bundle " + bundleName + " - " + m_loadedBundles.Count + " remain" + (unloadAllLoadedObjects ? " (unload loaded objs)" : string.Empty) );
			}
			return;
		}

		LoadingBundle loadingBundle = GetLoadingBundleByName( bundleName );
		if (loadingBundle != null)
		{
			// Unlike UnloadAllBundles, cancelling a single pending load fires its failure
			// callbacks with a null bundle.
			m_loadingBundles.Remove( bundleName );
			loadingBundle.Cancel();
			if (s_isLoggingTurnOn)
			{
				Debug.Log( "Unloaded loading bundle " + bundleName );
			}
			return;
		}

		if (s_isLoggingTurnOn)
		{
			Debug.Log( "Bundle " + bundleName + " is not loaded" );
		}
	}
	
	/// <summary>
	/// Callbacks may run synchronously: for an empty name onFailed runs at once, and for an already
	/// loaded bundle onLoaded runs at once; a pending load just gains the new callbacks, so one
	/// request serves every caller of that name.
	/// </summary>
	public void LoadBundle( string baseUrl, string bundleName, BundleLoaderCallback onLoaded, BundleLoaderCallback onFailed )
	{
		if (string.IsNullOrEmpty( bundleName ))
		{
			if (onFailed != null)
			{
				onFailed( bundleName, null );
			}
			return;
		}
			
		AssetBundle bundle = GetBundleByName( bundleName );
		if (bundle != null)
		{
			if (s_isLoggingTurnOn)
			{
				Debug.Log( "Bundle " + bundleName + " already loaded" );
			}
			if (onLoaded != null)
			{
				onLoaded( bundleName, bundle );
			}
			return;
		}

		LoadingBundle loadingBundle = GetLoadingBundleByName( bundleName );
		if (loadingBundle != null)
		{
			if (s_isLoggingTurnOn)
			{
				Debug.Log( "Bundle " + bundleName + " already loading.  Adding callbacks" );
			}
			if (onLoaded != null)
			{
				loadingBundle.OnLoaded += onLoaded;
			}
			if (onFailed != null)
			{
				loadingBundle.OnFailed += onFailed;
			}
			return;
		}
		
		int? version = null;
        // The remote source is chosen only with a base URL and a strictly newer remote version;
        // otherwise the local version is used and the base URL is cleared so the request goes to
        // the local source.
        if (!string.IsNullOrEmpty(baseUrl) && ShouldUseRemoteBundle(bundleName))
        {
            version = m_remoteBundleDatabase.GetBundleVersion(bundleName);
        }
        else
        {
            version = m_localBundleDatabase.GetBundleVersion(bundleName);
			baseUrl = null;
        }
		// A version of 0 is passed to the loader as null.
		if (version == 0 && version != null)
		{
			version = null;
		}
		
		// E.g. "ui" with BundleQuality "_low" requests "ui_low.bun".
		string file = bundleName + s_bundleQualityExt + BUNDLE_SUFFIX;
		var req = FFAssetLoader.Instance.LoadAsset( baseUrl, file, bundleName, version, OnBundleLoaded, OnBundleFailed );
		// Registering under bundleName, the same key passed to LoadAsset, lets OnBundleLoaded and
		// OnBundleFailed find this entry.
		m_loadingBundles.Add( bundleName, new LoadingBundle( req, onLoaded, onFailed ) );
		if (s_isLoggingTurnOn)
		{
			Debug.Log( "Bundle " + bundleName + " started load " + (req.Loader == null ? "(pending)" : req.Loader.url) );
		}
	}

    /// <summary>
    /// Remote 3 against local 2 gives true; equal versions give false, so the local copy wins ties.
    /// </summary>
    private bool ShouldUseRemoteBundle(string bundleName)
    {
        // Don't use remote if remote bundles are disabled
        if (!m_enableRemoteBundles)
        {
            return false;
        }

        int remoteVersion = m_remoteBundleDatabase.GetBundleVersion(bundleName);
        int localVersion = m_localBundleDatabase.GetBundleVersion(bundleName);
        return remoteVersion > localVersion;
    }

	/// <summary>
	/// Afterwards IsManifestLoaded is false, and LoadAssetManifest must run again before
	/// LoadBundle.
	/// </summary>
	public void UnloadManifest()
	{
		UnloadAllBundles();
		m_localBundleDatabase = null;
		m_remoteBundleDatabase = null;
	}
	
	/// <summary>
	/// Pairs one loader request with multicast callbacks shared by every caller that asked for the
	/// same bundle while it was loading.
	/// </summary>
	private class LoadingBundle
	{
		public LoadingBundle( FFAssetRequest req, BundleLoaderCallback onLoaded, BundleLoaderCallback onFailed )
		{
			m_request = req;
			if (onLoaded != null)
			{
				OnLoaded += onLoaded;
			}
			if (onFailed != null)
			{
				OnFailed += onFailed;
			}
		}

		public event BundleLoaderCallback OnLoaded;
		public event BundleLoaderCallback OnFailed;
		public FFAssetRequest m_request;

		public void BundleLoaded( AssetBundle assetBundle )
		{
			if (OnLoaded != null)
			{
				OnLoaded( m_request.AssetKey, assetBundle );
			}
		}

		public void BundleFailed()
		{
			if (OnFailed != null)
			{
				OnFailed( m_request.AssetKey, null );
			}
		}

		/// <summary>
		/// Cancels the request and then reports failure, so waiting callers are notified with a
		/// null bundle.
		/// </summary>
		public void Cancel()
		{
			m_request.Cancel();
			BundleFailed();
		}
	}

	public void AddBundleReference( AssetBundle bundle, GameObject go )
	{
	}

	public void TurnOnDebugHud( Vector3 localPos )
	{
		// The HUD object is parented to the main camera at the given local position, so a camera
		// tagged MainCamera must exist.
		GameObject go = new GameObject( "FFBundleManagerHud" ){ transform = { parent = Camera.main.gameObject.transform, localPosition = localPos } };
		go.AddComponent<FFBundleManagerHud>();
	}

    /// <summary>
    /// Looking into the (local and possibly the remote) manifests to compare which bundles are required to be downloaded.
    /// A bundle requires downloading when the remote version is newer than the local one
    /// and that remote version is not already cached.
    /// </summary>
    /// <returns>A list of bundles which require downloading.</returns>
    public List<FFBundleInfo> GetBundleInfosForBundlesThatRequireDownload(string baseUrl)
    {
        // Returns null, not an empty list, when the manifests are not ready.
        if ( !IsManifestLoaded() )
        {
            Debug.LogError("Asset Manifest is not loaded yet.");
            return null;
        }

        // Local names first, then remote names not already present; List.Contains keeps each name
        // once.
        List<string> uniqueBundleNames = new List<string>();
        foreach (string bundleName in m_localBundleDatabase.GetBundleNames())
        {
            uniqueBundleNames.Add(bundleName);
        }

        if (m_remoteBundleDatabase != null)
        {
            foreach (string bundleName in m_remoteBundleDatabase.GetBundleNames())
            {
                if (!uniqueBundleNames.Contains(bundleName))
                {
                    uniqueBundleNames.Add(bundleName);
                }
            }
        }

        List<FFBundleInfo> bundleInfos = new List<FFBundleInfo>();
        foreach (string name in uniqueBundleNames)
        {
            // Only names whose remote version is strictly newer are considered, so an empty base
            // URL yields an empty list.
            if (!string.IsNullOrEmpty(baseUrl) && ShouldUseRemoteBundle(name))
            {
                int ?version = m_remoteBundleDatabase.GetBundleVersion(name);
                if (version != null)
                {
                    string url = FFAssetRequest.CreateBundleRemoteUrl(baseUrl, name);
                    // The remote URL and version are checked against Unity's download cache;
                    // bundles already cached at that version are skipped.
                    if (!Caching.IsVersionCached(url, (int)(version)))
                    {
                        bundleInfos.Add(m_remoteBundleDatabase.FindBundle(name));
                    }
                }
            }
        }

        return bundleInfos;
    }
}
