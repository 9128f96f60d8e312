/*
 * At start, each renderer material using Bumped Specular is given that shader again, as found by
 * name.
 */
using UnityEngine;

public class BumpedSpecularFix : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{

		foreach(Material mat in renderer.materials)
		{

			if(mat.shader.name == "Bumped Specular")
			{
				mat.shader = Shader.Find("Bumped Specular");
			}
		
		}

	}
		
}
