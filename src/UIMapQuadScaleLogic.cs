/*
 * This script takes the current fill scale factor and scales current object to meet fill factor.
 * Special script is required because UI largely uses percentages to reference size which causes
 * problems with non 16:9 displays due to aspect ratio.  For reference, pixel coord 0% = bottom/left, 100% = top/right.
*/

using UnityEngine;

public class UIMapQuadScaleLogic : MonoBehaviour
{
	public UIMapQuadScaleLogic() {}

	private void Start()
	{
		float fillScaleFactor = UIScaleAspect.getInstance().getFillScaleFactor();
		// Multiplies the authored scale once at Start. A factor of 1.2 turns a scale of 1 into
		// 1.2.
		transform.localScale *= fillScaleFactor;
	}

	private void Update() {}
}
