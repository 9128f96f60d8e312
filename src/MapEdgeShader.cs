using UnityEngine;

public class MapEdgeShader : MonoBehaviour {
	
	public Color colorize = Color.white;
	
	void Update() {
		renderer.material.SetVector("_color", colorize);
		// The sine argument is time multiplied by frame delta, so the value changes with frame
		// rate as well as with time.
		renderer.material.SetFloat("_time", Mathf.Sin(Time.time * Time.deltaTime));
	}
}
