/*
 * Keyboard-and-mouse input for the camera, read from Unity's legacy Input class on each call. Only
 * double-click detection keeps state across frames. DoubleClicked should therefore run at most
 * once per frame, because a second call in the same frame counts the same press again.
 */
#region

using UnityEngine;

#endregion

namespace TileMapSystemCamera.Input
{
  public class DefaultTmsInput : ITmsCameraInput
  {
    private const float CLICK_DELAY = 0.3f;
    private       int   _clicked;
    private       float _clickTime;

    public Vector2 GetMousePosition()
    {
      return UnityEngine.Input.mousePosition;
    }

    public Vector2 GetMovementDirection()
    {
      return new Vector2(UnityEngine.Input.GetAxis("Horizontal"), UnityEngine.Input.GetAxis("Vertical"));
    }

    /// <summary>
    /// The keypad keys come first and give ±1 each frame. Otherwise the scroll axis is negated and
    /// scaled by 10, so scrolling up gives a negative delta, which the camera uses to lower its
    /// height.
    /// </summary>
    public float GetZoomDelta()
    {
      if (UnityEngine.Input.GetKey(KeyCode.KeypadPlus))
        return 1;

      if (UnityEngine.Input.GetKey(KeyCode.KeypadMinus))
        return -1;

      return -UnityEngine.Input.GetAxis("Mouse ScrollWheel") * 10;
    }

    /// <summary>
    /// Holding E and Q together gives 0.
    /// </summary>
    public float GetRotationDelta()
    {
      var rotation = 0f;
      if (UnityEngine.Input.GetKey(KeyCode.E))
        rotation--;

      if (UnityEngine.Input.GetKey(KeyCode.Q))
        rotation++;

      return rotation;
    }

    public bool DoubleClicked()
    {
      // The count is dropped once 0.6 seconds have passed since the first press, so a stale single
      // click cannot pair with a much later one.
      if (Time.time - _clickTime > CLICK_DELAY * 2)
        _clicked = 0;

      if (UnityEngine.Input.GetMouseButtonDown(0))
      {
        _clicked++;
        if (_clicked == 1) _clickTime = Time.time;
      }

      // True once, on the second press within 0.3 seconds of the first: centring again on later
      // frames would chase the ground point under the cursor as the camera moves.
      if (_clicked > 1 && Time.time - _clickTime < CLICK_DELAY)
      {
        _clicked = 0;
        return true;
      }

      return false;
    }

    public bool IsHoldingPrimaryInput()
    {
      return UnityEngine.Input.GetMouseButton(0);
    }

    public bool IsHoldingMiddleButton()
    {
      return UnityEngine.Input.GetMouseButton(2);
    }

    public bool Clicked()
    {
      return UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButtonDown(2);
    }
  }
}
