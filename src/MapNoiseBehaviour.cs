/*
 * Every so often, each at its own random interval up to delayMax, swaps the main texture's tiling
 * and offset for new random values, making a flickering noise pattern.
 */
using UnityEngine;

public class MapNoiseBehaviour : MonoBehaviour {
	
	private float tTile;
	private float tOffset;
	
	public int tileMin;
	public int tileMax;
	
	public float offsetMin;
	public float offsetMax;
	
	public float delayMax;
	
	void Update() {
		tTile -= Time.deltaTime;
		if ( tTile <= 0f ) {
			tTile = Random.Range(0f,delayMax);
			// The integer Random.Range excludes tileMax, so tiling runs from tileMin to tileMax
			// minus 1.
			Vector2 tile = new Vector2(Random.Range(tileMin,tileMax), Random.Range(tileMin,tileMax));
			renderer.material.SetTextureScale("_MainTex",tile);

		}
		
		tOffset -= Time.deltaTime;
		if ( tOffset <= 0f ) {
			tOffset = Random.Range(0f,delayMax);
			Vector2 offset = new Vector2(Random.Range(offsetMin,offsetMax), Random.Range(offsetMin,offsetMax));
			renderer.material.SetTextureOffset("_MainTex",offset);
		}
	}
}
