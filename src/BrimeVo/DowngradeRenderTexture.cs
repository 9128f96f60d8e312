/*
 * Waits for the device quality level to load, then acts once. On LOW it builds a texture shrunk by
 * m_factor from the first camera's target and points every listed camera and the material at it.
 * On any other level the material gets the existing target texture.
 */
using System.Collections.Generic;
using TelneTro;
using UnityEngine;

namespace BrimeVo
{
  public class DowngradeRenderTexture : MonoBehaviour
  {
    public List<Camera> m_cameraDoingRendering;
    public Material m_renderTextureMaterial;
    public int m_factor = 2;

    private void Start()
    {
      DeviceQualityController.Instance.RegisterForDeviceQuailityLoadedCallback(new DeviceQualityController.DeviceQuailityLoadedCallbackDelegate(this.DeviceQualityLoaded));
    }

    private void DeviceQualityLoaded()
    {
      RenderTexture targetTexture = this.m_cameraDoingRendering[0].targetTexture;
      switch (DeviceQualityController.Instance.CrrentQualityLevel)
      {
        case DeviceQualityController.Level.LOW:
          // Integer division with the default factor of 2: a 1024x768 target becomes 512x384,
          // keeping the original depth and format.
          RenderTexture renderTexture = new RenderTexture(targetTexture.width / this.m_factor, targetTexture.height / this.m_factor, targetTexture.depth, targetTexture.format);
          renderTexture.name = targetTexture.name + "_LOW";
          foreach (Camera camera in this.m_cameraDoingRendering)
            camera.targetTexture = renderTexture;
          this.m_renderTextureMaterial.mainTexture = renderTexture;
          break;
        default:
          if (DeviceQualityController.Instance.CrrentQualityLevel != DeviceQualityController.Level.HIGH)
            Debug.LogError("Unhandled DeviceQualityController.Level");
          this.m_renderTextureMaterial.mainTexture = targetTexture;
          break;
      }
      // Removes only this component, not its GameObject, so the switch is never redone.
      Object.Destroy(this);
    }
  }
}
