/*
 * Lays out a nine-piece frame every frame, in the editor as well as in play because the class runs
 * in edit mode. Corners sit at the half width and height. Edge pieces sit between them, pushed
 * outward by half the offsets and stretched to span the panel. The optional centre piece covers
 * width plus offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NineSliceOffsetTool : MonoBehaviour {

	public UIStateToggleBtn NW;
	public UIStateToggleBtn N;
	public UIStateToggleBtn NE;
	public UIStateToggleBtn E;
	public UIStateToggleBtn SE;
	public UIStateToggleBtn S;
	public UIStateToggleBtn SW;
	public UIStateToggleBtn W;
	public UIStateToggleBtn Center;
	
	public float widthOffset;
	public float heightOffset;
	
	public float width;
	public float height;
	public Color PanelColor = Color.white;
	// Use this for initialization
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		float halfWidth = this.width / 2.0f;
		float halfHeight = this.height/ 2.0f;
		
		float halfWidthOffset = this.widthOffset / 2.0f;
		float halfHeightOffset = this.heightOffset/ 2.0f;
		
		NW.transform.localPosition = new Vector3(-halfWidth, halfHeight, 0.0f);
		NE.transform.localPosition = new Vector3(halfWidth, halfHeight, 0.0f);
		
		SW.transform.localPosition = new Vector3(-halfWidth, -halfHeight, 0.0f);
		SE.transform.localPosition = new Vector3(halfWidth, -halfHeight, 0.0f);
	
		// Example: width 4 and widthOffset 1 put the corners at x ±2, W at -2.5 and E at 2.5, and
		// the centre width becomes 5.
		W.transform.localPosition = new Vector3(-halfWidth- halfWidthOffset, 0.0f , 0.0f);
		E.transform.localPosition = new Vector3(halfWidth+ halfWidthOffset, 0.0f, 0.0f);
		
		N.transform.localPosition = new Vector3(0.0f, halfHeight + halfHeightOffset , 0.0f);
		S.transform.localPosition = new Vector3(0.0f, -halfHeight - halfHeightOffset , 0.0f);
		
		N.width = width;
		S.width = width;
		W.height = height;
		E.height = height;
		
		// Only Center is null-checked, so the eight border pieces must be assigned for Update to
		// run.
		if (Center != null) {
			Center.width = width + widthOffset;
			Center.height = height + heightOffset;
		}
	}
	
	/// <summary>
	/// Center is not touched here and keeps its own material.
	/// </summary>
	public void updateMaterials(Material newMaterial) {
		NW.renderer.material = newMaterial;
		N.renderer.material = newMaterial;
		NE.renderer.material = newMaterial;
		E.renderer.material = newMaterial;
		
		SE.renderer.material = newMaterial;
		S.renderer.material = newMaterial;
		SW.renderer.material = newMaterial;
		W.renderer.material = newMaterial;
	}
}
