/*
 * Parses the manifest JSON into FFBundleInfo entries, kept in file order, and answers lookups by
 * bundle name with a linear scan; Deserialize fills the list and every other method only reads it.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A parsed AssetManifest.txt: a JSON array of {"name", "version", "size", "sizeLow"} objects.
/// </summary>
public class FFBundleDatabase
{
	private List<FFBundleInfo> m_bundles = new List<FFBundleInfo>();

	public static FFBundleDatabase Deserialize( string manifestText )
	{
		FFBundleDatabase db = new FFBundleDatabase();
		foreach (JSONNode node in JSON.Parse( manifestText ).AsArray)
		{
			FFBundleInfo info = new FFBundleInfo();
			info.m_bundleName = node["name"].Value;
			info.m_version = node["version"].AsInt;
			info.m_size = node["size"].AsInt;
			info.m_sizeLow = node["sizeLow"].AsInt;
			db.m_bundles.Add( info );
		}
		return db;
	}

	/// <summary>
	/// On duplicate names the first entry in manifest order wins; a name that matches no entry
	/// gives null.
	/// </summary>
	public FFBundleInfo FindBundle( string bundleName )
	{
		foreach (FFBundleInfo info in m_bundles)
		{
			if (info.m_bundleName == bundleName)
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// 0 for bundles the manifest does not list.
	/// </summary>
	public int GetBundleVersion( string bundleName )
	{
		FFBundleInfo info = FindBundle( bundleName );
		// The 0 for a missing bundle is the same value FFBundleInfo uses for unversioned, so this
		// result alone cannot tell the two apart.
		return info != null ? info.m_version : 0;
	}

	public IEnumerable<string> GetBundleNames()
	{
		// A new list is built on each call, so callers cannot change m_bundles through it.
		List<string> names = new List<string>();
		foreach (FFBundleInfo info in m_bundles)
		{
			names.Add( info.m_bundleName );
		}
		return names;
	}

	public void Log()
	{
		foreach (FFBundleInfo info in m_bundles)
		{
			Debug.Log( "Bundle " + info.m_bundleName + " v" + info.m_version + " size " + info.m_size + " low " + info.m_sizeLow );
		}
	}
}
