using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs FFBundleManager's manifest and bundle downloads through the engine's WWW, polled each
/// frame from its own DontDestroyOnLoad object. Callbacks come only from Update, never from
/// inside LoadAsset. With FFBundleManager.UseSingleRequestLoading one request runs at a time and
/// the rest wait in order.
/// </summary>
public class FFAssetLoader : MonoBehaviour
{
	public delegate void Callback( FFAssetRequest req );

	private static FFAssetLoader s_instance;
	private List<FFAssetRequest> m_queued = new List<FFAssetRequest>();
	private List<FFAssetRequest> m_running = new List<FFAssetRequest>();

	public static FFAssetLoader Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject( "FFAssetLoader" );
				DontDestroyOnLoad( go );
				s_instance = go.AddComponent<FFAssetLoader>();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Requests queued or downloading.
	/// </summary>
	public int LoadingCount { get { return m_queued.Count + m_running.Count; } }

	public FFAssetRequest LoadAsset( string baseUrl, string fileName, int? version, Callback onLoaded, Callback onFailed )
	{
		return LoadAsset( baseUrl, fileName, fileName, version, onLoaded, onFailed );
	}

	public FFAssetRequest LoadAsset( string baseUrl, string fileName, string assetKey, int? version, Callback onLoaded, Callback onFailed )
	{
		FFAssetRequest req = new FFAssetRequest( baseUrl, fileName, assetKey, version, onLoaded, onFailed );
		m_queued.Add( req );
		StartQueued();
		return req;
	}

	internal void Cancel( FFAssetRequest req )
	{
		m_queued.Remove( req );
		if (m_running.Remove( req ))
		{
			req.Loader.Dispose();
		}
	}

	void Update()
	{
		foreach (FFAssetRequest req in m_running.ToArray())
		{
			// A callback earlier in this pass may have cancelled it.
			if (m_running.Contains( req ) && req.Loader.isDone)
			{
				m_running.Remove( req );
				req.Finish();
			}
		}
		StartQueued();
	}

	private void StartQueued()
	{
		while (m_queued.Count > 0 && (!FFBundleManager.UseSingleRequestLoading || m_running.Count == 0))
		{
			FFAssetRequest req = m_queued[0];
			m_queued.RemoveAt( 0 );
			m_running.Add( req );
			req.Start();
		}
	}
}
