/*
 * These Xunit facts drive TmsCamera through the Rig helper. Each test places the rig with At,
 * advances frames with Frames or Tap, and sets device state through the stub Input class, aliased
 * as Device. The expected positions, zooms and angles are worked out from the rates and limits the
 * assertions imply: heights from 50 to 2000, for example, and a pitch that runs linearly from 45
 * to 90 degrees. Device state, Time and the list of box colliders are static, so anything one test
 * leaves behind carries into the frames of the tests that run after it.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using TileMapSystemCamera;
using TileMapSystemCamera.Extensions;
using TileMapSystemCamera.Input;
using TileMapSystemCamera.Parameters;
using UnityEngine;
using Xunit;
using Device = UnityEngine.Input;

#endregion

namespace TileMapSystemCameraTests
{
  /// <summary>
  /// One test for each job of JOBS.md, in its order.
  /// </summary>
  public class JobTests
  {
    /// <summary>
    /// Compares by distance rather than exactly, because positions built up over many frames carry
    /// float error. The default tolerance is 0.01 units.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
      Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");
    }

    /// <summary>
    /// Reads the x Euler angle of the camera's world rotation, which is its downward tilt in
    /// degrees.
    /// </summary>
    private static float Pitch(Rig rig) => rig.Camera.transform.rotation.eulerAngles.x;

    [Fact]
    public void SetUpAndPlacement()
    {
      var rig = new Rig();
      var moves = new List<Vector3>();
      var zooms = new List<float>();
      rig.Tms.OnCameraMove += moves.Add;
      rig.Tms.OnZoomChange += zooms.Add;

      rig.At(100, 1025, 200).Frames(10);

      Assert.Equal(4000, rig.Camera.farClipPlane);
      // Pitch rises linearly from 45 at height 50 to 90 at 2000. For 1025: (1025 - 50) / 1950 =
      // 0.5, so 45 + 0.5 * 45 = 67.5.
      Assert.Equal(67.5f, Pitch(rig), 2);
      // The ray through the screen centre lands on the ground straight below the rig, not below
      // the camera.
      Near(new Vector3(100, 0, 200), rig.Tms.GetScreenCenterInWorldSpace());
      Assert.Equal(new Vector3(100, 1025, 200), moves[0]);
      Assert.Equal(1025, zooms[0]);

      // A height of 5000 is clamped to the maximum of 2000, and the clamped value is what
      // OnZoomChange reports.
      rig.At(100, 5000, 200);
      Assert.Equal(2000, rig.Tms.Zoom);
      Assert.Equal(2000, zooms[1]);
    }

    [Fact]
    public void KeyboardPanFollowsYawAndZoom()
    {
      var rig = new Rig().At(0, 50, 0);
      rig.Tms.SetYAxisRotation(90);
      rig.Frames(10);

      // Zoomed in: 1000 * 0.1 units a second along the rig's forward, which is world +x at yaw 90.
      Device.SetAxis("Vertical", 1);
      // Thirty frames is 0.5 s, so 100 units a second moves the rig 50 along x.
      rig.Frames(30);
      Near(new Vector3(50, 50, 0), rig.Position);

      // Zoomed out: 1000 units a second along the rig's right, which is world -z.
      Device.SetAxis("Vertical", 0);
      Device.SetAxis("Horizontal", 1);
      // At the maximum height the speed is the full 1000 a second, so 0.5 s gives 500 along -z.
      rig.At(50, 2000, 0).Frames(30);
      Near(new Vector3(50, 2000, -500), rig.Position);
    }

    [Fact]
    public void EdgePan()
    {
      var rig = new Rig().At(0, 50, 0);

      Device.mousePosition = new Vector3(5, 540, 0);
      // The cursor is 5 pixels from the left edge. At height 50 the rig pans left at 100 a second,
      // which is 50 in 0.5 s. The next step, 5 pixels from the top edge, pans it forward along +z
      // in the same way.
      rig.Frames(30);
      Near(new Vector3(-50, 50, 0), rig.Position);

      Device.mousePosition = new Vector3(960, Screen.height - 5, 0);
      rig.Frames(30);
      Near(new Vector3(-50, 50, 50), rig.Position);
    }

    [Fact]
    public void Zoom()
    {
      var rig = new Rig().At(0, 1025, 0);
      rig.Frames(10);

      // One wheel notch forward: (0.1 * 50)^2 * (normalized zoom 0.5 + 1) = 37.5 down, keeping the
      // ground point under the cursor, right of the centre, where it was.
      Device.mousePosition = new Vector3(1500, 540, 0);
      var grabbed = rig.Tms.GetMousePositionInWorldSpace();
      void Wheel(bool forward) => Device.SetAxis("Mouse ScrollWheel", forward ? 0.1f : 0);
      rig.Tap(Wheel, 20);
      // 1025 - 37.5 = 987.5.
      Assert.Equal(987.5f, rig.Tms.Zoom, 2);
      Assert.True(rig.Position.x > 1);
      Near(grabbed, rig.Tms.GetMousePositionInWorldSpace(), 0.1f);

      // The next notch within the second steps (0.2 * 50)^2 * (937.5 / 1950 + 1) down.
      rig.Tap(Wheel, 20);
      // 937.5 is 987.5 - 50, the height above the minimum. The step is 100 * (0.4808 + 1) ≈
      // 148.08, leaving about 839.42.
      Assert.Equal(987.5f - 100 * (937.5f / 1950 + 1), rig.Tms.Zoom, 2);

      // Keypad plus raises, minus lowers.
      var zoom = rig.Tms.Zoom;
      rig.Tap(held => Device.SetKey(KeyCode.KeypadPlus, held), 20);
      Assert.True(rig.Tms.Zoom > zoom);
      zoom = rig.Tms.Zoom;
      rig.Tap(held => Device.SetKey(KeyCode.KeypadMinus, held), 20);
      Assert.True(rig.Tms.Zoom < zoom);

      // ZoomIn and ZoomOut move only the height.
      var position = rig.Position;
      rig.Tms.ZoomIn();
      rig.Frames(20);
      Assert.True(rig.Tms.Zoom < position.y);
      zoom = rig.Tms.Zoom;
      rig.Tms.ZoomOut();
      rig.Frames(20);
      Assert.True(rig.Tms.Zoom > zoom);
      // ZoomIn and ZoomOut change only the height, so x must come back exactly as it was.
      Assert.Equal(position.x, rig.Position.x);
    }

    [Fact]
    public void TiltFollowsZoom()
    {
      var rig = new Rig();
      rig.At(0, 50, 0).Frames(20);
      Assert.Equal(45, Pitch(rig), 2);
      rig.At(0, 537.5f, 0).Frames(20);
      // 537.5 is a quarter of the way from 50 to 2000, so the pitch is 45 + 0.25 * 45 = 56.25.
      Assert.Equal(56.25f, Pitch(rig), 2);
      rig.At(0, 2000, 0).Frames(20);
      Assert.Equal(90, Pitch(rig), 2);
    }

    [Fact]
    public void Rotation()
    {
      var rig = new Rig().At(0, 1025, 0);
      var reported = new List<float>();
      rig.Tms.OnCameraRotate += reported.Add;
      float Yaw() => rig.Tms.transform.rotation.eulerAngles.y;

      Device.SetKey(KeyCode.Q, true);
      rig.Frames(10);
      Device.SetKey(KeyCode.Q, false);
      // Q turns 1 degree a frame, that is 60 a second, so 10 frames give 10. E turns the other
      // way: 4 frames of E bring the yaw back to 6.
      Assert.Equal(10, Yaw(), 2);
      Device.SetKey(KeyCode.E, true);
      rig.Frames(4);
      Device.SetKey(KeyCode.E, false);
      Assert.Equal(6, Yaw(), 2);

      // At most 1000 degrees a second: 16.67 in a frame.
      rig.Tms.RotateYAxisTo(90);
      rig.Frames(1);
      // After one frame the turn toward 90 has gone 16.67 degrees. The remaining 84 degrees need
      // about five frames, so the next 10 frames are enough to land on it.
      Assert.Equal(6 + 1000f / 60, Yaw(), 2);
      rig.Frames(10);
      Assert.Equal(90, Yaw(), 2);
      // The last OnCameraRotate value must be exactly 90, not a value close to it.
      Assert.Equal(90, reported[reported.Count - 1]);

      rig.Tms.SetYAxisRotation(180);
      rig.Frames(10);
      Assert.Equal(180, Yaw(), 2);
    }

    [Fact]
    public void GlideToTarget()
    {
      var rig = new Rig().At(0, 1025, 0);

      rig.Tms.MoveTo(new Vector3(300, 600, 400), true);
      // Both flags are checked after one frame, while the glide is still under way. Passing true
      // to MoveTo also drives the height toward y = 600.
      rig.Frames(1);
      Assert.True(rig.Tms.IsMovingToCustomPosition);
      Assert.True(rig.Tms.IsMovingToCustomZoom);
      rig.Frames(120);
      Assert.Equal(new Vector3(300, 600, 400), rig.Position);
      Assert.False(rig.Tms.IsMovingToCustomPosition);
      Assert.False(rig.Tms.IsMovingToCustomZoom);

      rig.Tms.MoveToNormalizedZoom(0.5f);
      rig.Frames(120);
      // Normalized 0.5 maps to 50 + 0.5 * 1950 = 1025.
      Assert.Equal(1025, rig.Tms.Zoom);

      // Manual input cancels both.
      rig.Tms.MoveTo(new Vector3(0, 300, 0), true);
      Device.SetAxis("Horizontal", 1);
      Device.SetAxis("Mouse ScrollWheel", 0.1f);
      // Holding Horizontal and scrolling in the same frame cancels both the position glide and the
      // zoom glide.
      rig.Frames(1);
      Assert.False(rig.Tms.IsMovingToCustomPosition);
      Assert.False(rig.Tms.IsMovingToCustomZoom);
    }

    [Fact]
    public void FollowObject()
    {
      var rig = new Rig().At(0, 1025, 0);
      var target = new Transform { position = new Vector3(100, 0, 50) };

      rig.Tms.FollowObject(target);
      // The target moves 1 unit a frame for 120 frames. The tolerance of 12 leaves room for the
      // rig trailing behind a moving target.
      for (var i = 0; i < 120; i++)
      {
        target.position += new Vector3(1, 0, 0);
        rig.Frames(1);
      }
      Assert.True(rig.Tms.HaveFollowedObject());
      Near(new Vector3(target.position.x, 1025, 50), rig.Position, 12);

      rig.Tms.StopFollowingObject();
      Assert.False(rig.Tms.HaveFollowedObject());

      rig.Tms.FollowObject(target);
      Device.SetAxis("Horizontal", 1);
      rig.Frames(1);
      // Manual movement input also ends following.
      Assert.False(rig.Tms.HaveFollowedObject());
    }

    [Fact]
    public void DoubleClickCentresOnMouse()
    {
      var rig = new Rig().At(0, 1025, 0);
      rig.Frames(10);
      Device.mousePosition = new Vector3(1500, 700, 0);
      var point = rig.Tms.GetMousePositionInWorldSpace();

      void Click(bool down) => Device.SetMouseButton(0, down);
      rig.Tap(Click, 1);
      // The two taps form a double-click. The 200 frames that follow let the rig finish centring
      // on the clicked ground point while keeping height 1025.
      rig.Tap(Click, 200);

      Near(new Vector3(point.x, 1025, point.z), rig.Position);
    }

    [Fact]
    public void DragPan()
    {
      var rig = new Rig().At(0, 1025, 0);
      rig.Frames(10);

      // Drags right by 200 pixels with a button and returns how far the rig moved along x.
      float Drag(int button)
      {
        var start = rig.Position.x;
        Device.mousePosition = Rig.ScreenCenter;
        var grabbed = rig.Tms.GetMousePositionInWorldSpace();
        Device.SetMouseButton(button, true);
        rig.Frames(1);
        Device.mousePosition = Rig.ScreenCenter + new Vector3(200, 0, 0);
        rig.Frames(40);
        Device.SetMouseButton(button, false);
        rig.Frames(40);
        // The grabbed ground point stays under the cursor unless nothing moved.
        if (rig.Position.x != start)
          Near(grabbed, rig.Tms.GetMousePositionInWorldSpace(), 0.1f);
        return rig.Position.x - start;
      }

      // Button 0 (left) and button 2 (middle) both drag.
      Assert.True(Drag(0) < -100);
      Assert.True(Drag(2) < -100);

      // BlockDragging leaves the middle button.
      rig.Tms.BlockDragging();
      // BlockDragging stops only button 0. BlockAllDragging stops both buttons.
      Assert.Equal(0, Drag(0));
      Assert.True(Drag(2) < -100);
      rig.Tms.UnlockDragging();
      Assert.True(Drag(0) < -100);

      rig.Tms.BlockAllDragging();
      Assert.Equal(0, Drag(0));
      Assert.Equal(0, Drag(2));
      rig.Tms.UnlockAllDragging();
      Assert.True(Drag(2) < -100);
    }

    [Fact]
    public void Bounds()
    {
      var rig = new Rig();
      // The rect covers x from -100 to 100, and its y and height become the z range from -50 to
      // 50. At(500, 1025, -500) is therefore clamped to (100, 1025, -50).
      rig.Tms.Bounds = new Rect(-100, -50, 200, 100);
      rig.At(500, 1025, -500);
      Assert.Equal(new Vector3(100, 1025, -50), rig.Position);
      Device.SetAxis("Horizontal", 1);
      rig.Frames(10);
      Assert.Equal(100, rig.Position.x);

      // Rect.zero turns the bounds off, so the same position is kept unclamped.
      rig.Tms.Bounds = Rect.zero;
      rig.At(500, 1025, -500);
      Assert.Equal(new Vector3(500, 1025, -500), rig.Position);
    }

    /// <summary>
    /// Reports ground at height 300 at every point.
    /// </summary>
    private class FixedAltitude : IAltitudeProvider
    {
      public float GetAltitude(Vector3 position) => 300;
    }

    [Fact]
    public void GroundAltitude()
    {
      // The box is 100 high and centred at 50, so its top is at 100. The minimum height is kept 50
      // above the ground, giving 150 here and 300 + 50 = 350 with FixedAltitude. With no provider
      // there is no ground floor, and 60 is kept.
      var ground = new BoxCollider(new Vector3(0, 50, 0), new Vector3(4000, 100, 4000));
      try
      {
        // The ground's top is at 100: the lowest height is 150.
        var rig = new Rig().At(10, 60, 10);
        rig.Frames(10);
        Assert.Equal(150, rig.Tms.Zoom);

        rig.Tms.AltitudeProvider = new FixedAltitude();
        rig.At(20, 60, 20).Frames(10);
        Assert.Equal(350, rig.Tms.Zoom);

        rig = new Rig(tms => tms.AltitudeProvider = null).At(10, 60, 10);
        rig.Frames(10);
        Assert.Equal(60, rig.Tms.Zoom);
      }
      finally
      {
        // The collider list is static and never drops an entry. Disabling the box in finally stops
        // it from being hit by raycasts in later tests, even when an assertion here fails.
        ground.enabled = false;
      }
    }

    [Fact]
    public void ScreenToGround()
    {
      var rig = new Rig().At(0, 1025, 0);
      rig.Frames(10);

      // The camera sits at height 1025, pitched 67.5 down; the screen's top edge looks 30 degrees
      // higher, meeting the ground 1025 / tan(37.5) ahead of the camera.
      var back = 1025 * Math.Tan(22.5 * Math.PI / 180);
      var top = new Vector3(0, 0, (float) (1025 / Math.Tan(37.5 * Math.PI / 180) - back));
      Near(top, rig.Tms.ScreenToWorldPosition(new Vector3(960, 1080, 0)), 0.1f);
      Near(top, rig.Tms.ViewportToWorldPosition(new Vector3(0.5f, 1, 0)), 0.1f);
      Near(Vector3.zero, rig.Tms.GetScreenCenterInWorldSpace());
      Device.mousePosition = new Vector3(960, 1080, 0);
      Near(top, rig.Tms.GetMousePositionInWorldSpace(), 0.1f);

      // Above the horizon the ray misses the ground.
      rig.At(100, 50, 100).Frames(10);
      // At height 50 the pitch is 45. A pixel far above the screen's top gives a ray that never
      // meets the ground, and the result is Vector3.zero.
      Assert.Equal(Vector3.zero, rig.Tms.ScreenToWorldPosition(new Vector3(960, 5000, 0)));
      Assert.Equal(Vector3.zero, rig.Tms.ViewportToWorldPosition(new Vector3(0.5f, 5, 0)));
    }

    /// <summary>
    /// The new method hides the base one. Listing ITmsCameraInput again maps the interface to this
    /// method, so the rig always receives forward input.
    /// </summary>
    private class ForwardInput : DefaultTmsInput, ITmsCameraInput
    {
      public new Vector2 GetMovementDirection() => new Vector2(0, 1);
    }

    /// <summary>
    /// Uses the same re-implementation, so MaxYDistance reads 500 through the interface.
    /// </summary>
    private class LowParameters : DefaultTmsCameraParameters, ITmsCameraParameters
    {
      public new float MaxYDistance => 500;
    }

    [Fact]
    public void OwnInputAndParameters()
    {
      var rig = new Rig(tms =>
      {
        tms.Input = new ForwardInput();
        tms.Parameters = new LowParameters();
      });

      rig.At(0, 5000, 0);
      // The far clip plane comes out as twice the maximum height: 1000 here, and 4000 with the
      // default of 2000.
      Assert.Equal(1000, rig.Camera.farClipPlane);
      Assert.Equal(500, rig.Tms.Zoom);
      rig.Frames(30);
      // At the maximum height the speed is the full 1000 a second, so 30 frames move the rig 500
      // along z.
      Near(new Vector3(0, 500, 500), rig.Position);
    }

    [Fact]
    public void GizmoLineToGround()
    {
      var rig = new Rig(tms => tms.AltitudeProvider = new FixedAltitude()).At(10, 2000, 20);
      rig.Frames(10);
      var output = new StringWriter();
      var standardOutput = Console.Out;
      // Gizmos.DrawLine writes to standard output, so the output is captured here and restored
      // before the assertion. The line runs from the rig down to the provider's altitude of 300.
      Console.SetOut(output);
      rig.Tms.SendMessage("OnDrawGizmos");
      Console.SetOut(standardOutput);
      Assert.Equal("Gizmos.DrawLine (10.00, 2000.00, 20.00) -> (10.00, 300.00, 20.00)", output.ToString().Trim());
    }

    [Fact]
    public void VectorHelpers()
    {
      // The vector's y becomes z, and the new y is 0.
      Assert.Equal(new Vector3(1, 0, 2), new Vector2(1, 2).ToVector3XZ());
      // Round(1) rounds each component to one decimal place.
      Assert.Equal(new Vector3(1.3f, -2.7f, 3), new Vector3(1.26f, -2.74f, 3.01f).Round(1));
      var vector = new Vector3(1, 2, 3);
      Assert.Equal(new Vector3(9, 2, 3), vector.SetX(9));
      Assert.Equal(new Vector3(1, 9, 3), vector.SetY(9));
      Assert.Equal(new Vector3(1, 2, 9), vector.SetZ(9));
    }
  }
}
