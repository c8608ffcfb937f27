/*
 * Tuning that the camera reads for pan, yaw and zoom speeds, the height limits, the tilt range
 * against zoom, and whether the screen edge scrolls the view.
 */
using UnityEngine;

namespace TileMapSystemCamera.Parameters
{
  public interface ITmsCameraParameters
  {
    float MovementSpeed { get; }

    float MinZoomSpeedModifier { get; }

    float MaxZoomSpeedModifier { get; }

    float RotationSpeed { get; }

    float ZoomSpeed { get; }

    float ZoomAcceleration { get; }

    float MovingToTargetAcceleration { get; }

    float MaxYDistance { get; }

    float MinYDistance { get; }

    float MaxXAxisAngle { get; }

    float MinXAxisAngle { get; }

    AnimationCurve XAxisAngleCurve { get; }

    bool MoveByEdge { get; }
  }
}
