/*
 * Fits a UI laid out for the nativeRatio aspect (4:3 by default) to the device screen, measuring
 * widths in world units from the main orthographic camera. Tagged objects are moved outward by a
 * snap offset, stretched, or have their x position or scale multiplied by a fill factor. Start
 * gathers the tagged objects across the whole scene and applies the changes once, and
 * Apply(GameObject) does the same for a single subtree. Every change builds on the object's
 * current position or scale, so applying twice to the same objects doubles the effect.
 */
using System.Collections.Generic;
using UnityEngine;
using TelneTro;

public class UIScaleAspect : MonoBehaviour
{
	private static UIScaleAspect sUIScaleAspect = null;

	public float nativeRatio = 1.333333f;
	private float m_offset;
	private float m_scaleFactor;

	private UIScaleAspect()
	{
	}

	public static UIScaleAspect getInstance()
	{
		return sUIScaleAspect;
	}

	private void Awake()
	{
		sUIScaleAspect = this;

		GameObject[] scrollListList = GameObject.FindGameObjectsWithTag("UIEZScrollListWidth");
		foreach (GameObject scrollListObj in scrollListList)
		{
			// Widens each tagged scroll list by the offset on both sides. For a narrower screen
			// the offset is negative and the list shrinks instead.
			scrollListObj.GetComponent<UIScrollList>().viewableArea.x += getSnapScaleFactor() * 2;
		}
	}

	private void Start()
	{
		// Apply reads these two cached values, so they must be set before any Apply call. Example:
		// orthographicSize 5 on a 16:9 screen gives a native width of 13.333 and a device width of
		// 17.778, so the offset is 2.222 and the scale factor is 1.333.
		m_offset = getSnapScaleFactor();
		m_scaleFactor = getFillScaleFactor();

		// Grab and cache references to all the tags we're going to Apply()
	 	GameObject[] snapLeftList = GameObject.FindGameObjectsWithTag("UISnapLeft");
		GameObject[] snapRightList = GameObject.FindGameObjectsWithTag("UISnapRight");
		GameObject[] scaleEZWidthList = GameObject.FindGameObjectsWithTag("UIEZScale");
		GameObject[] dynamicPositionList = GameObject.FindGameObjectsWithTag("UIDynamicPosition");
		GameObject[] backgroundSizeFixList = GameObject.FindGameObjectsWithTag("BackgroundSizeFix");
		GameObject[] scaleWidthList = GameObject.FindGameObjectsWithTag("UIScaleWidth");
		Apply(snapLeftList, snapRightList, scaleEZWidthList, dynamicPositionList, backgroundSizeFixList, scaleWidthList);
	}

	public void Apply(GameObject parentGO)
	{
		List<GameObject> snapLeftList = new List<GameObject>();
		List<GameObject> snapRightList = new List<GameObject>();
		List<GameObject> scaleEZWidthList= new List<GameObject>();
		List<GameObject> dynamicPositionList = new List<GameObject>();
		List<GameObject> backgroundSizeFixList= new List<GameObject>();
		List<GameObject> scaleWidthList = new List<GameObject>();
		// This also returns the parent's own Transform, so the parent is adjusted too when it
		// carries one of the tags.
		Transform[] children = parentGO.GetComponentsInChildren<Transform>();
		foreach (Transform child in children)
		{
			GameObject go = child.gameObject;
			if (go.CompareTag("UISnapLeft"))
			{
				snapLeftList.Add(go);
			}
			if (go.CompareTag("UISnapRight"))
			{
				snapRightList.Add(go);
			}
			if (go.CompareTag("UIEZScale"))
			{
				scaleEZWidthList.Add(go);
			}
			if (go.CompareTag("UIDynamicPosition"))
			{
				dynamicPositionList.Add(go);
			}
			if (go.CompareTag("BackgroundSizeFix"))
			{
				backgroundSizeFixList.Add(go);
			}
			if (go.CompareTag("UIScaleWidth"))
			{
				scaleWidthList.Add(go);
			}
		}
		Apply(snapLeftList.ToArray(), snapRightList.ToArray(), scaleEZWidthList.ToArray(), dynamicPositionList.ToArray(), backgroundSizeFixList.ToArray(), scaleWidthList.ToArray());
	}

	public void Apply(GameObject[] snapLeftList, GameObject[] snapRightList, GameObject[] scaleEZWidthList, GameObject[] dynamicPositionList, GameObject[] backgroundSizeFixList, GameObject[] scaleWidthList)
	{
		// move UI items to fit screen ratio
		foreach (GameObject go in snapLeftList)
		{
			// Translate works in the object's local space by default, so this moves it left along
			// its own x axis.
			go.transform.Translate(-m_offset, 0, 0);
		}
		foreach (GameObject go in snapRightList)
		{
			go.transform.Translate(m_offset, 0, 0);
		}
		
		// scale UI items to fit screen ratio
		foreach (GameObject go in scaleEZWidthList)
		{
			// The object must have a UIStateToggleBtn. With width 4 and offset 2.222, the x scale
			// becomes 8.444 / 4 = 2.11, and y and z are reset to 1.
			float width = go.GetComponent<UIStateToggleBtn>().width;
			float newWidth = width + m_offset * 2;
			go.transform.localScale = new Vector3(newWidth / width, 1, 1);
		}
		
		// move item to new local position to fit screen ratio
		foreach (GameObject go in dynamicPositionList)
		{
			// A local x of 3 becomes 4 when the factor is 1.333.
			go.transform.localPosition = new Vector3(m_scaleFactor * go.transform.localPosition.x, go.transform.localPosition.y, go.transform.localPosition.z);
		}
		
		// scale UI items to fit screen ratio
		foreach (GameObject go in scaleWidthList)
		{
			// This overwrites the x scale and forces y and z to 1.
			go.transform.localScale = new Vector3(m_scaleFactor, 1, 1);
		}
		
		// Scale up background images if the view is too wide.
		checkBackgroundSize(backgroundSizeFixList);
	}

	public float getSnapScaleFactor()
	{
		float nativeHeight = Camera.main.orthographicSize * 2;
		float nativeWidth = nativeHeight * nativeRatio;
		float deviceRatio = ((float)Screen.width / (float)Screen.height);
		float deviceWidth = nativeHeight * deviceRatio;
		return (deviceWidth - nativeWidth) / 2;
	}

	public float getArmScaleFactor()
	{
		// This local constant hides the nativeRatio field, so the result ignores any value set in
		// the inspector.
		float nativeRatio = 1.33333f;
		float nativeHeight = Camera.main.orthographicSize * 2;
		float nativeWidth = nativeHeight * nativeRatio;
		float deviceRatio = ((float)Screen.width / (float)Screen.height);
		float deviceWidth = nativeHeight * deviceRatio;

		SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.DEBUG, "Device Width: " + deviceWidth + " Native Width: " + nativeWidth);
		return (deviceWidth - nativeWidth) / 2;
	}

	public float getFillScaleFactor()
	{
		float nativeHeight = Camera.main.orthographicSize * 2;
		float nativeWidth = nativeHeight * nativeRatio;
		float deviceRatio = ((float)Screen.width / (float)Screen.height);
		SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.DEBUG, "Device Ratio: " + deviceRatio + " Native Ratio: " + nativeRatio);
		float deviceWidth = nativeHeight * deviceRatio;
		return deviceWidth / nativeWidth;
	}

	private void checkBackgroundSize(GameObject[] backgroundSizeFixList)
	{
		// this is a very simple calculation that assumes our game will be in a 720p+ environment
		// where max ratio is 1280:720, or about 1.77778
		float screenRatio = (float)Screen.width / (float)Screen.height;
		float maxBackgroundRatio = 1.77778f;
		float ratioFactor = screenRatio / maxBackgroundRatio;
		
		// Only screens wider than 16:9 are enlarged. A ratio of 2.0 gives a factor of 1.125,
		// applied to all three axes.
		if (ratioFactor > 1)
		{
			foreach (GameObject go in backgroundSizeFixList)
			{
				go.transform.localScale *= ratioFactor;
			}
		}
	}
}
