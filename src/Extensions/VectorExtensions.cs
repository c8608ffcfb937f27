/*
 * Small vector helpers for the camera: placing a Vector2 on the XZ ground plane, rounding every
 * component, and copying a Vector3 with one component replaced.
 */
using System;
using UnityEngine;

namespace TileMapSystemCamera.Extensions
{
  public static class VectorExtensions
  {
    public static Vector3 ToVector3XZ(this Vector2 vector)
    {
      return new Vector3(vector.x, 0, vector.y);
    }

    public static Vector3 Round(this Vector3 vector, int decimals)
    {
      // Each component is rounded as a double and cast back to float. Math.Round's default
      // midpoint rule rounds exact halves to the even digit.
      var x = Math.Round(vector.x, decimals);
      var y = Math.Round(vector.y, decimals);
      var z = Math.Round(vector.z, decimals);
      return new Vector3((float) x, (float) y, (float) z);
    }

    public static Vector3 SetX(this Vector3 vector, float x)
    {
      return new Vector3(x, vector.y, vector.z);
    }

    public static Vector3 SetY(this Vector3 vector, float y)
    {
      return new Vector3(vector.x, y, vector.z);
    }

    public static Vector3 SetZ(this Vector3 vector, float z)
    {
      return new Vector3(vector.x, vector.y, z);
    }
  }
}
