#region

using System;
using System.Reflection;
using TileMapSystemCamera;
using UnityEngine;
using Xunit;

#endregion

// The stand-in's Time and Input are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TileMapSystemCameraTests
{
  /// <summary>
  /// Does the engine's part as the example does: a rig with its camera in the serialized field,
  /// Awake, then frames at 60 per second with Update before LateUpdate.
  /// </summary>
  internal sealed class Rig
  {
    public static readonly Vector3 ScreenCenter = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

    public readonly TmsCamera Tms = new TmsCamera();
    public readonly Camera Camera = new Camera();

    public Rig(Action<TmsCamera> beforeAwake = null)
    {
      Time.deltaTime = 1f / 60;
      Time.time = 0;
      Time.frameCount = 0;
      UnityEngine.Input.ResetInputAxes();
      UnityEngine.Input.mousePosition = ScreenCenter;
      typeof(TmsCamera).GetField("unityCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Tms, Camera);
      beforeAwake?.Invoke(Tms);
      Tms.SendMessage("Awake");
    }

    public Vector3 Position => Tms.transform.position;

    public Rig At(float x, float y, float z)
    {
      Tms.SetPosition(new Vector3(x, y, z));
      return this;
    }

    /// <summary>
    /// Holds an input for one frame, lets it go, then runs the frames after.
    /// </summary>
    public void Tap(Action<bool> hold, int framesAfter)
    {
      hold(true);
      Frames(1);
      hold(false);
      Frames(framesAfter);
    }

    public void Frames(int count)
    {
      for (var i = 0; i < count; i++)
      {
        Time.time += Time.deltaTime;
        Tms.SendMessage("Update");
        Tms.SendMessage("LateUpdate");
        Time.frameCount++;
      }
    }
  }
}
