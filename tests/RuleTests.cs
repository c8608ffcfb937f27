/*
 * Four tests drive a Rig frame by frame with scroll-wheel or left-button input and check only what
 * the camera exposes: Zoom, position, OnZoomChange and IsMovingToCustomPosition. Each test builds
 * its own Rig, which resets time and input first.
 */
#region

using System;
using TileMapSystemCamera.Parameters;
using UnityEngine;
using Xunit;
using Device = UnityEngine.Input;

#endregion

namespace TileMapSystemCameraTests
{
  /// <summary>
  /// The rules that the zoom and the double-click rest on.
  /// </summary>
  public class RuleTests
  {
    /// <summary>
    /// Tap leaves the wheel value in for one frame, sets it back to 0, then runs 20 idle frames.
    /// </summary>
    private static void Scroll(Rig rig, float wheel) => rig.Tap(held => Device.SetAxis("Mouse ScrollWheel", held ? wheel : 0), 20);

    [Fact]
    public void ZoomStepRestartsOnReversalAndAfterASecond()
    {
      var rig = new Rig().At(0, 1025, 0);
      Scroll(rig, 0.1f);
      Assert.Equal(987.5f, rig.Tms.Zoom, 2);

      // Reversed: the built-up -5 is dropped, so the step is +(0.1 * 50)^2 * (normalized + 1).
      Scroll(rig, -0.1f);
      Assert.Equal(987.5f + 25 * (937.5f / 1950 + 1), rig.Tms.Zoom, 2);

      // More than a second later the same direction starts again from +5.
      var zoom = rig.Tms.Zoom;
      // 70 frames at 1/60 s is about 1.17 s, past the one-second limit.
      rig.Frames(70);
      Scroll(rig, -0.1f);
      Assert.Equal(zoom + 25 * ((zoom - 50) / 1950 + 1), rig.Tms.Zoom, 2);
    }

    private class FixedTilt : DefaultTmsCameraParameters, ITmsCameraParameters
    {
      /// <summary>
      /// Because FixedTilt lists ITmsCameraParameters again, this hiding member is the one that
      /// calls through the interface get.
      /// </summary>
      public new float MinXAxisAngle => 90;
    }

    [Fact]
    public void WheelDriftsTowardCursorAtFixedTilt()
    {
      // No tilt change holds the cursor's ground point here: the zoom itself drifts toward it.
      var rig = new Rig(tms => tms.Parameters = new FixedTilt()).At(0, 1025, 0);
      rig.Frames(10);
      Device.mousePosition = new Vector3(1500, 540, 0);
      Scroll(rig, 0.1f);
      Assert.True(rig.Position.x > 1);
      Assert.Equal(0, rig.Position.z, 2);
    }

    [Fact]
    public void HeightStaysWithinLimitsOverRaisedGround()
    {
      var ground = new BoxCollider(new Vector3(0, 50, 0), new Vector3(4000, 100, 4000));
      try
      {
        var rig = new Rig();
        float lowest = float.MaxValue, highest = 0;
        rig.Tms.OnZoomChange += zoom =>
        {
          lowest = Math.Min(lowest, zoom);
          highest = Math.Max(highest, zoom);
        };
        rig.At(10, 1025, 10).Frames(10);

        // Unlike Scroll, the axis stays set for all 120 frames, so the zoom should pin at 150.
        Device.SetAxis("Mouse ScrollWheel", 0.1f);
        rig.Frames(120);
        Assert.Equal(150, rig.Tms.Zoom);
        Device.SetAxis("Mouse ScrollWheel", -0.1f);
        rig.Frames(120);
        Assert.Equal(2000, rig.Tms.Zoom);
        Assert.Equal(150, lowest);
        Assert.Equal(2000, highest);
      }
      finally
      {
        // BoxCollider keeps every instance in a static list with no removal, so disabling it stops
        // later tests' raycasts from hitting this box.
        ground.enabled = false;
      }
    }

    [Fact]
    public void LateSecondClickDoesNotCentre()
    {
      var rig = new Rig().At(0, 1025, 0);
      Device.mousePosition = new Vector3(1500, 700, 0);

      // 0.4 s between the presses.
      void Click(bool down) => Device.SetMouseButton(0, down);
      rig.Tap(Click, 23);
      rig.Tap(Click, 60);

      Assert.Equal(new Vector3(0, 1025, 0), rig.Position);
      Assert.False(rig.Tms.IsMovingToCustomPosition);
    }
  }
}
