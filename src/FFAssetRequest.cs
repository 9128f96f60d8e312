using UnityEngine;

/// <summary>
/// One manifest or bundle load run by FFAssetLoader. Loader is the engine download; it stays null
/// while the request waits in the loader's queue.
/// </summary>
public class FFAssetRequest
{
	private string m_baseUrl;
	private string m_fileName;
	private int? m_version;
	private FFAssetLoader.Callback m_onLoaded;
	private FFAssetLoader.Callback m_onFailed;
	private string m_assetKey;
	private WWW m_loader;

	public string AssetKey { get { return m_assetKey; } }
	public WWW Loader { get { return m_loader; } }

	internal FFAssetRequest( string baseUrl, string fileName, string assetKey, int? version, FFAssetLoader.Callback onLoaded, FFAssetLoader.Callback onFailed )
	{
		m_baseUrl = baseUrl;
		m_fileName = fileName;
		m_assetKey = assetKey;
		m_version = version;
		m_onLoaded = onLoaded;
		m_onFailed = onFailed;
	}

	/// <summary>
	/// The URL the loader downloads the bundle from, so Caching.IsVersionCached checks the same
	/// entry that WWW.LoadFromCacheOrDownload filled.
	/// </summary>
	public static string CreateBundleRemoteUrl( string baseUrl, string bundleName )
	{
		return CreateRemoteUrl( baseUrl, bundleName + FFBundleManager.BundleQuality + FFBundleManager.BUNDLE_SUFFIX );
	}

	private static string CreateRemoteUrl( string baseUrl, string fileName )
	{
		return baseUrl.EndsWith( "/" ) ? baseUrl + fileName : baseUrl + "/" + fileName;
	}

	public WWW GetContent()
	{
		return m_loader;
	}

	public void Cancel()
	{
		FFAssetLoader.Instance.Cancel( this );
	}

	/// <summary>
	/// FFBundleManager has already chosen remote (a base URL) or local (none). Once remote
	/// downloads are switched off, a remote file is used only when its version is already cached;
	/// otherwise the local copy in streamingAssetsPath is read.
	/// </summary>
	internal void Start()
	{
		if (m_fileName.StartsWith( FFBundleManager.FILE_URL_PREFIX ))
		{
			m_loader = new WWW( m_fileName );
			return;
		}
		if (!string.IsNullOrEmpty( m_baseUrl ))
		{
			string url = CreateRemoteUrl( m_baseUrl, m_fileName );
			bool allowDownload = FFBundleManager.AllowRemoteAssetDownloads;
			if (m_version == null && allowDownload)
			{
				m_loader = new WWW( url );
				return;
			}
			if (m_version != null && (allowDownload || Caching.IsVersionCached( url, m_version.Value )))
			{
				m_loader = WWW.LoadFromCacheOrDownload( url, m_version.Value );
				return;
			}
		}
		m_loader = new WWW( "file://" + Application.streamingAssetsPath + "/" + m_fileName );
	}

	/// <summary>
	/// Called once the download is done. A bundle file that gives no bundle counts as failed.
	/// </summary>
	internal void Finish()
	{
		bool failed = !string.IsNullOrEmpty( m_loader.error )
			|| (m_fileName.EndsWith( FFBundleManager.BUNDLE_SUFFIX ) && m_loader.assetBundle == null);
		if (failed)
		{
			Debug.LogWarning( "FFAssetLoader failed " + m_loader.url + ": " + m_loader.error );
		}
		FFAssetLoader.Callback callback = failed ? m_onFailed : m_onLoaded;
		if (callback != null)
		{
			callback( this );
		}
	}
}
