// Stand-in for the Unity engine: Quaternion, leaning on System.Numerics for the algebra.

#region

using System;
using Numeric = System.Numerics;

#endregion

namespace UnityEngine
{
  public struct Quaternion
  {
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w)
    {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    #region conversions

    private Numeric.Quaternion ToNumeric() => new Numeric.Quaternion(x, y, z, w);

    private static Quaternion FromNumeric(Numeric.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);

    private static Numeric.Quaternion AxisAngle(Numeric.Vector3 axis, float degrees) =>
      Numeric.Quaternion.CreateFromAxisAngle(axis, degrees * Mathf.Deg2Rad);

    /// <summary>
    /// Degrees about z first, then x, then y (roll, pitch down, yaw).
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) =>
      FromNumeric(AxisAngle(Numeric.Vector3.UnitY, y) * AxisAngle(Numeric.Vector3.UnitX, x) * AxisAngle(Numeric.Vector3.UnitZ, z));

    /// <summary>
    /// Degrees in 0..360; looking straight up or down, the roll is taken as 0 and the yaw keeps the
    /// whole turn.
    /// </summary>
    public Vector3 eulerAngles
    {
      get
      {
        // Rotation matrix terms of the rotation y * x * z.
        double qx = x, qy = y, qz = z, qw = w;
        var m12 = 2 * (qy * qz - qx * qw);
        var m10 = 2 * (qx * qy + qz * qw);
        var m11 = 1 - 2 * (qx * qx + qz * qz);
        var pitch = Math.Atan2(-m12, Math.Sqrt(m10 * m10 + m11 * m11));
        double yaw, roll;
        if (Math.Abs(m12) < 0.99999)
        {
          yaw = Math.Atan2(2 * (qx * qz + qy * qw), 1 - 2 * (qx * qx + qy * qy));
          roll = Math.Atan2(m10, m11);
        }
        else
        {
          yaw = Math.Atan2(-2 * (qx * qz - qy * qw), 1 - 2 * (qy * qy + qz * qz));
          roll = 0;
        }
        return new Vector3(ToDegrees(pitch), ToDegrees(yaw), ToDegrees(roll));
      }
    }

    private static float ToDegrees(double radians)
    {
      var degrees = (float) (radians * 180 / Math.PI) % 360;
      return degrees < 0 ? degrees + 360 : degrees;
    }

    #endregion

    #region operations

    public static Quaternion Inverse(Quaternion rotation) => FromNumeric(Numeric.Quaternion.Inverse(rotation.ToNumeric()));

    private static float Dot(Quaternion a, Quaternion b) => Numeric.Quaternion.Dot(a.ToNumeric(), b.ToNumeric());

    private static float Angle(Quaternion a, Quaternion b)
    {
      var dot = Math.Min(Math.Abs(Dot(a, b)), 1);
      return a == b ? 0 : (float) (Math.Acos(dot) * 2 * 180 / Math.PI);
    }

    /// <summary>
    /// Turns at most maxDegreesDelta along the shortest arc, landing on to when within reach.
    /// </summary>
    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
      var angle = Angle(from, to);
      if (angle <= maxDegreesDelta)
        return to;
      return FromNumeric(Numeric.Quaternion.Slerp(from.ToNumeric(), to.ToNumeric(), maxDegreesDelta / angle));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => FromNumeric(a.ToNumeric() * b.ToNumeric());

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
      var rotated = Numeric.Vector3.Transform(new Numeric.Vector3(point.x, point.y, point.z), rotation.ToNumeric());
      return new Vector3(rotated.X, rotated.Y, rotated.Z);
    }

    // As in the engine, rotations that are nearly the same count as equal.
    public static bool operator ==(Quaternion a, Quaternion b) => Math.Abs(Dot(a, b)) > 1 - 1e-6f;

    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

    #endregion
  }
}
