#region

using System.Collections.Generic;
using UnityEngine;
using Xunit;

#endregion

namespace TileMapSystemCameraTests
{
  /// <summary>
  /// One test for each job of JOBS.md, in its order.
  /// </summary>
  public class JobTests
  {
    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
      Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");
    }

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
      Assert.Equal(67.5f, Pitch(rig), 2);
      Near(new Vector3(100, 0, 200), rig.Tms.GetScreenCenterInWorldSpace());
      Assert.Equal(new Vector3(100, 1025, 200), moves[0]);
      Assert.Equal(1025, zooms[0]);

      rig.At(100, 5000, 200);
      Assert.Equal(2000, rig.Tms.Zoom);
      Assert.Equal(2000, zooms[1]);
    }
  }
}
