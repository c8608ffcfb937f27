// Stand-in for the Unity engine: Vector2, Vector3 and Mathf, with the engine's documented math.

#region

using System;
using System.Globalization;

#endregion

namespace UnityEngine
{
  public struct Vector2
  {
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
      this.x = x;
      this.y = y;
    }

    public static implicit operator Vector3(Vector2 vector) => new Vector3(vector.x, vector.y, 0);

    public static implicit operator Vector2(Vector3 vector) => new Vector2(vector.x, vector.y);
  }

  public struct Vector3
  {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    #region constants

    public static Vector3 zero => new Vector3(0, 0, 0);

    public static Vector3 up => new Vector3(0, 1, 0);

    public static Vector3 down => new Vector3(0, -1, 0);

    #endregion

    #region length

    public float magnitude => (float) Math.Sqrt(Dot(this, this));

    public Vector3 normalized
    {
      get
      {
        var length = magnitude;
        return length > 1e-5f ? this * (1 / length) : zero;
      }
    }

    internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
      var difference = target - current;
      var distance = difference.magnitude;
      if (distance == 0 || distance <= maxDistanceDelta)
        return target;
      return current + difference * (maxDistanceDelta / distance);
    }

    #endregion

    #region operators

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    // As in the engine, vectors whose difference is tiny count as equal.
    public static bool operator ==(Vector3 a, Vector3 b)
    {
      var difference = a - b;
      return Dot(difference, difference) < 1e-10f;
    }

    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);

    #endregion
  }

  public static class Mathf
  {
    public const float Deg2Rad = (float) (Math.PI / 180);

    public static float Abs(float f) => Math.Abs(f);

    public static float Tan(float f) => (float) Math.Tan(f);

    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);

    public static float MoveTowards(float current, float target, float maxDelta)
    {
      if (Math.Abs(target - current) <= maxDelta)
        return target;
      // When current equals target and maxDelta is negative, this stub returns current; Unity's
      // Mathf.Sign gives 1 for zero, so Unity returns current plus maxDelta.
      return current + Math.Sign(target - current) * maxDelta;
    }
  }
}
