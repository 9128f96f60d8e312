using UnityEngine;

public class MapEdgeShader : MonoBehaviour {
	
	public Color colorize = Color.white;
	
	void Update() {
		renderer.material.SetVector("_color", colorize);
		// The sine argument is time, so the value changes with time
		// and not with frame rate.
		renderer.material.SetFloat("_time", Mathf.Sin(Time.time));
	}
}
