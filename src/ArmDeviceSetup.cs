/*
 * Fits an arm rig to the current screen aspect and exposes the arm's map button controls. Awake
 * stores the singleton, finds the map button, records the starting position of the right device
 * and applies an offset. Update reapplies that offset whenever the screen size changes.
 */
using UnityEngine;
using TelneTro;

public class ArmDeviceSetup : MonoBehaviour
{
    public Transform ArmParentTransform;
    public Transform OffsetParentTransform;
    public Transform DeviceRightTransform;
    public UIButton3D MapButton;
    private GameObject m_armMapButton;

    /// <summary>
    /// Baseline for DeviceRightTransform, so each adjustment sets an absolute position rather than
    /// adding to the last one.
    /// </summary>
    private Vector3 initalDeviceRightPos;
    private ArmDeviceSetup() { }

    private static ArmDeviceSetup sDeviceSetup = null;

    public static ArmDeviceSetup getInstance()
    {
        return sDeviceSetup;
    }
    // Use this for initialization
    void Awake()
    {
        sDeviceSetup = this;

        m_armMapButton = GameObject.Find("Map_Button_Parent/MapButton");
        initalDeviceRightPos = DeviceRightTransform.position;

        screenX = Screen.width;
        screenY = Screen.height;

        adjustArmToAspectRatio();
    }

    private int screenX;
    private int screenY;
    // Update is called once per frame
    void Update()
    {
        if (screenX != Screen.width || screenY != Screen.height)
        {
            // adjustArmToAspectRatio adds to the offset parent's position with +=, so it is zeroed
            // first; without this, shifts would pile up on every resize.
            OffsetParentTransform.localPosition = Vector3.zero;
            screenX = Screen.width;
            screenY = Screen.height;
            adjustArmToAspectRatio();
        }
    }

    private void adjustArmToAspectRatio()
    {
        float lScaleFactor = deriveScaleFactor();

        float lOffset = UIScaleAspect.getInstance().getArmScaleFactor() * lScaleFactor;
        OffsetParentTransform.position += new Vector3(-lOffset / 2, 0.0f, 0.0f);
        // Half the offset moves the parent left and half moves the right device right, so the two
        // spread apart by the full amount.
        DeviceRightTransform.position = initalDeviceRightPos + new Vector3(lOffset / 2, 0, 0);
    }

    private float deriveScaleFactor()
    {
        float lFOV = GetComponent<Camera>().fieldOfView;
        float lZOffset = ArmParentTransform.localPosition.z;

        float lSize = Camera.main.orthographicSize;
        // Example: z of -2 and a 60° field of view give -2 × 0.866 = -1.732; with orthographic
        // size 5 the method returns 0.346.
        float lProjectedOffset = lZOffset * Mathf.Sin(lFOV * Mathf.Deg2Rad);
        return -lProjectedOffset / lSize;
    }

    // Reset function
    public void resetMapButton()
    {
        MapButton.GetComponent<UI3DMapButtonLogic>().DismissMap();
    }

    public void DisableButtons()
    {
        m_armMapButton.GetComponent<BoxCollider>().enabled = false;
    }

    public void RestoreArmButtons()
    {
        m_armMapButton.GetComponent<BoxCollider>().enabled = true;
    }
}
