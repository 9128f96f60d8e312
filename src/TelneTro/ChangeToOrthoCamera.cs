/*
 * Waits until device quality settings are loaded, then switches this object's camera to
 * orthographic projection with the clip planes the quality controller supplies, but only on
 * devices it flags. It then removes itself.
 */
using UnityEngine;
using BrimeVo;

namespace TelneTro
{
  public class ChangeToOrthoCamera : MonoBehaviour
  {
    void Start()
    {
      DeviceQualityController.Instance.RegisterForDeviceQuailityLoadedCallback(deviceQualityLoaded);
    }

    void deviceQualityLoaded()
    {
      float nearClipPlane;
      float farClipPlane;
      if (DeviceQualityController.Instance.IsOrthoCameraOnlyDevice(out nearClipPlane, out farClipPlane))
      {
        Camera camera = base.gameObject.GetComponent<Camera>();
        camera.orthographic = true;
        camera.nearClipPlane = nearClipPlane;
        camera.farClipPlane = farClipPlane;
      }

      // Only the component is destroyed, not the camera's game object, so the changed camera
      // settings stay in place.
      Destroy(this);
    }
  }
}
