/*
 * Shows, in a GUIText anchored lower right, the count and comma-separated names of the manager's
 * loaded bundles, rebuilt every frame from its dictionary.
 */
using UnityEngine;
using System.Text;

public class FFBundleManagerHud : MonoBehaviour 
{
	void Start() 
	{
		GUIText debugText = gameObject.AddComponent<GUIText>();
		debugText.anchor = TextAnchor.LowerRight;
	}
	
	void Update()
	{
		guiText.material.color = Color.yellow;
		guiText.fontSize = 15;
	
		StringBuilder sb = new StringBuilder("bun in mem(" + FFBundleManager.Instance.m_loadedBundles.Count + "):");
		foreach (string bundleName in FFBundleManager.Instance.m_loadedBundles.Keys)
		{
			sb.Append( bundleName + ",");
		}
		guiText.text = sb.ToString();
	}
}
