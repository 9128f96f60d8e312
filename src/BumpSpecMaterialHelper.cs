/*
 * Runs in edit mode as well as play mode. On every frame it moves each listed metallic or soft
 * material that uses the custom mobile bumped-specular shader over to Mobile/Bumped Diffuse, then
 * copies the three intensity fields onto their lights. DifferenceCheck returns true, so the swap
 * is attempted on every frame.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class BumpSpecMaterialHelper : MonoBehaviour 
{
	public float MetallicIllumination = 0.5f;
	public float MetallicShininess, MetallicGloss;
	public float SoftIllumination = 0.5f;
	public float SoftShininess, SoftGloss;
	public Light PrimaryMetallicLight, PrimarySoftLight, FillLight;
	public float PrimaryMetallicLightIntensity = 0.21f;
	public float PrimarySoftLightIntensity = 0.12f;
	public float FillLightIntensity = 0.15f;
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		if(DifferenceCheck())
		{
			for(int i = 0; i < MetallicMaterialChangeList.Count; i++)
			{
				if(MetallicMaterialChangeList[i].shader == Shader.Find("Custom/CustomMobileBumpedSpecular"))
				{
					MetallicMaterialChangeList[i].shader = Shader.Find("Mobile/Bumped Diffuse");	
				}
			}
			
			for(int i = 0; i < SoftMaterialChangeList.Count; i++)
			{
				if(SoftMaterialChangeList[i].shader == Shader.Find("Custom/CustomMobileBumpedSpecular"))
				{
					SoftMaterialChangeList[i].shader = Shader.Find("Mobile/Bumped Diffuse");	
				}
			}
			
		}
		// All three lights must be assigned, since their intensities are written every frame
		// without a null check.
		PrimaryMetallicLight.intensity = PrimaryMetallicLightIntensity;
		PrimarySoftLight.intensity = PrimarySoftLightIntensity;
		FillLight.intensity = FillLightIntensity;

	}
	public List<Material> MetallicMaterialChangeList = new List<Material>();
	public List<Material> SoftMaterialChangeList = new List<Material>();
	bool DifferenceCheck()
	{
		return true;
	}
}
