// Stand-in for the Unity engine: rectangles, rays, planes and raycasts against box colliders.

#region

using System;
using System.Collections.Generic;

#endregion

namespace UnityEngine
{
  public struct Rect
  {
    public float x;
    public float y;
    public float width;
    public float height;

    public Rect(float x, float y, float width, float height)
    {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }

    public static Rect zero => new Rect(0, 0, 0, 0);

    public float xMin => x;

    public float xMax => x + width;

    public float yMin => y;

    public float yMax => y + height;

    public Vector2 center => new Vector2(x + width / 2, y + height / 2);

    public static bool operator ==(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;

    public static bool operator !=(Rect a, Rect b) => !(a == b);
  }

  public struct Ray
  {
    public Vector3 origin;
    public Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
      this.origin = origin;
      this.direction = direction.normalized;
    }

    public Vector3 GetPoint(float distance) => origin + direction * distance;
  }

  /// <summary>
  /// The points p where Dot(normal, p) + distance = 0.
  /// </summary>
  public struct Plane
  {
    public Vector3 normal;
    public float distance;

    public Plane(Vector3 inNormal, float d)
    {
      normal = inNormal.normalized;
      distance = d;
    }

    /// <summary>
    /// True only when the ray meets the plane in front of its origin.
    /// </summary>
    public bool Raycast(Ray ray, out float enter)
    {
      var along = Vector3.Dot(ray.direction, normal);
      if (Math.Abs(along) < 1e-6f)
      {
        enter = 0;
        return false;
      }
      enter = (-Vector3.Dot(ray.origin, normal) - distance) / along;
      return enter > 0;
    }
  }

  public struct RaycastHit
  {
    public Vector3 point;
  }

  /// <summary>
  /// An axis-aligned box in world space that the scene creates; Physics.Raycast hits it while it is
  /// enabled.
  /// </summary>
  public class BoxCollider
  {
    internal static readonly List<BoxCollider> s_colliders = new List<BoxCollider>();

    public Vector3 center;
    public Vector3 size;
    public bool enabled = true;

    public BoxCollider(Vector3 center, Vector3 size)
    {
      this.center = center;
      this.size = size;
      s_colliders.Add(this);
    }
  }

  public static class Physics
  {
    /// <summary>
    /// The nearest hit among the enabled box colliders; false and a default hit when there is none.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
    {
      hitInfo = default;
      direction = direction.normalized;
      var nearest = float.PositiveInfinity;
      foreach (var box in BoxCollider.s_colliders)
      {
        if (!box.enabled)
          continue;
        var min = box.center - box.size * 0.5f;
        var max = box.center + box.size * 0.5f;
        var near = 0f;
        var far = float.PositiveInfinity;
        if (Slab(origin.x, direction.x, min.x, max.x, ref near, ref far)
            && Slab(origin.y, direction.y, min.y, max.y, ref near, ref far)
            && Slab(origin.z, direction.z, min.z, max.z, ref near, ref far)
            && near < nearest)
          nearest = near;
      }
      if (float.IsPositiveInfinity(nearest))
        return false;
      hitInfo.point = origin + direction * nearest;
      return true;
    }

    // Narrows near..far to where the ray is within min..max on one axis.
    private static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
    {
      if (Math.Abs(direction) < 1e-8f)
        return origin >= min && origin <= max;
      var t1 = (min - origin) / direction;
      var t2 = (max - origin) / direction;
      near = Math.Max(near, Math.Min(t1, t2));
      far = Math.Min(far, Math.Max(t1, t2));
      return near <= far;
    }
  }
}
