/*
 * Scales transforms so they span the main camera's view at world depth depthZ. The viewport
 * corners (0,0) and (1,1) are projected to the world, and their x and y extents become the local
 * scale, with z scale set to 0. scaleX or scaleY false keeps that axis unchanged.
 */
using UnityEngine;

namespace BrimeVo
{
  public class ScaleToFitFullScreen
  {
    public static void ScaleTransforms(float depthZ, params Transform[] transformsToSetScale)
    {
      ScaleToFitFullScreen.ScaleTransforms(depthZ, transformsToSetScale, true, true);
    }

    public static void ScaleTransforms(float depthZ, Transform[] transformsToSetScale, bool scaleX, bool scaleY)
    {
      // Distance along z from the camera, for example depthZ 0 with the camera at z -10 gives 10.
      float distance = depthZ - Camera.main.transform.position.z;
      Vector3 position = new Vector3(0.0f, 0.0f, distance);
      Vector3 bottomLeft = Camera.main.ViewportToWorldPoint(position);
      position.x = 1f;
      position.y = 1f;
      Vector3 topRight = Camera.main.ViewportToWorldPoint(position);
      foreach (Transform transformToScale in transformsToSetScale)
      {
        Vector3 newScale = new Vector3(scaleX ? topRight.x - bottomLeft.x : transformToScale.localScale.x, scaleY ? topRight.y - bottomLeft.y : transformToScale.localScale.y, 0.0f);
        transformToScale.localScale = newScale;
      }
    }
  }
}
