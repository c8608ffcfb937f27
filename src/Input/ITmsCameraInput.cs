/*
 * The camera polls this input each frame for the pointer position, panning, zoom, yaw and click
 * state.
 */
#region

using UnityEngine;

#endregion

namespace TileMapSystemCamera.Input
{
  public interface ITmsCameraInput
  {
    Vector2 GetMousePosition();

    Vector2 GetMovementDirection();

    float GetZoomDelta();

    float GetRotationDelta();

    bool DoubleClicked();

    bool IsHoldingPrimaryInput();

    bool IsHoldingMiddleButton();

    bool Clicked();
  }
}
