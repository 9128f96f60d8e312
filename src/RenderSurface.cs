/*
 * Every RenderSurface shares one static render texture and a stack of surfaces where the last
 * entry is active. Attaching pushes this surface, disables the previous top's camera and binds the
 * texture to this material and camera. Detaching pops the top and rebinds the texture to the new
 * top.
 */
using System.Collections.Generic;
using TelneTro;
using UnityEngine;

public class RenderSurface : MonoBehaviour
{
  private static int rtDepth = 24;
  private static RenderTextureFormat rtFormat = RenderTextureFormat.Default;
  private static List<RenderSurface> m_renderSurfaces = new List<RenderSurface>();
  private static RenderTexture m_renderTexture = null;
  public int rtHigh = 1024;
  public int rtLow = 512;
  public Camera renderCamera;

  private void CreateRenderTexture()
  {
    // The texture is square: rtLow on LOW quality, rtHigh otherwise.
    int width = DeviceQualityController.Instance.CrrentQualityLevel == DeviceQualityController.Level.LOW ? this.rtLow : this.rtHigh;
    // Reused while its width matches. Going from HIGH at 1024 to LOW at 512 makes a new texture.
    if (!(RenderSurface.m_renderTexture == null) && RenderSurface.m_renderTexture.width == width)
      return;
    RenderSurface.m_renderTexture = new RenderTexture(width, width, RenderSurface.rtDepth, RenderSurface.rtFormat);
    RenderSurface.m_renderTexture.name = "MyRenderTexture " + DeviceQualityController.Instance.CrrentQualityLevel;
    if (RenderSurface.m_renderTexture.Create())
      return;
    // If Create fails the shared texture becomes null, and callers bind null.
    RenderSurface.m_renderTexture = null;
  }

  public void AttachRenderTexture()
  {
    int count = RenderSurface.m_renderSurfaces.Count;
    // Re-attaching the surface already on top does not push it a second time.
    if (count == 0 || RenderSurface.m_renderSurfaces[count - 1] != this)
    {
      if (count > 0)
        RenderSurface.m_renderSurfaces[count - 1].renderCamera.enabled = false;
      RenderSurface.m_renderSurfaces.Add(this);
    }
    this.CreateRenderTexture();
    this.renderer.material.SetTexture("_Background", RenderSurface.m_renderTexture);
    this.renderer.material.mainTexture = RenderSurface.m_renderTexture;
    // The camera is switched off while its target texture changes and back on after.
    this.renderCamera.enabled = false;
    this.renderCamera.targetTexture = RenderSurface.m_renderTexture;
    this.renderCamera.enabled = true;
  }

  public void DetachRenderTexture()
  {
    this.renderer.material.mainTexture = null;
    this.renderCamera.enabled = false;
    // Pops the last entry whichever surface calls it, so only the top surface should detach.
    RenderSurface.m_renderSurfaces.RemoveAt(RenderSurface.m_renderSurfaces.Count - 1);
    if (RenderSurface.m_renderSurfaces.Count <= 0)
      return;
    RenderSurface renderSurface = RenderSurface.m_renderSurfaces[RenderSurface.m_renderSurfaces.Count - 1];
    renderSurface.CreateRenderTexture();
    renderSurface.renderer.material.mainTexture = RenderSurface.m_renderTexture;
    renderSurface.renderCamera.enabled = false;
    renderSurface.renderCamera.targetTexture = RenderSurface.m_renderTexture;
    renderSurface.renderCamera.enabled = true;
  }
}
