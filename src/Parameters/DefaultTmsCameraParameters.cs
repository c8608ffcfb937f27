/*
 * Fixed default tuning for the camera, set once in the constructor and exposed read-only.
 */
using UnityEngine;

namespace TileMapSystemCamera.Parameters
{
  public class DefaultTmsCameraParameters : ITmsCameraParameters
  {
    public float MovementSpeed  { get; }

    public float MinZoomSpeedModifier { get; }

    public float MaxZoomSpeedModifier  { get; }

    public float RotationSpeed  { get; }

    public float ZoomSpeed  { get; }

    public float ZoomAcceleration  { get; }

    public float MovingToTargetAcceleration  { get; }

    public float MaxYDistance  { get; }

    public float MinYDistance  { get; }

    public float MaxXAxisAngle  { get; }

    public float MinXAxisAngle  { get; }

    public AnimationCurve XAxisAngleCurve  { get; }

    public bool MoveByEdge  { get; }

    public DefaultTmsCameraParameters()
    {
      // The linear 0-to-1 curve makes the tilt follow normalized zoom proportionally: halfway zoom
      // gives 67.5 degrees, midway between 45 and 90.
      XAxisAngleCurve = AnimationCurve.Linear(0, 0, 1, 1);
      MovementSpeed = 1000;
      MinZoomSpeedModifier = 0.1f;
      MaxZoomSpeedModifier = 1;
      RotationSpeed = 1000;
      ZoomAcceleration = 50;
      ZoomSpeed = 500;
      // The camera's height is clamped between 50 above the ground altitude and 2000, widened only
      // over very high ground.
      MaxYDistance = 2000;
      MinYDistance = 50;
      MaxXAxisAngle = 90;
      MinXAxisAngle = 45;
      MovingToTargetAcceleration = 0.01f;
      MoveByEdge = true;
    }
  }
}
