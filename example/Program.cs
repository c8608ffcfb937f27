// The start: does the engine's part for the rig (scene, Awake, frames, input) and prints what
// TmsCamera computed after each step.

#region

using System;
using System.Reflection;
using TileMapSystemCamera;
using UnityEngine;

#endregion

#region scene

// The stub Screen is a fixed 1920 by 1080, so screenCenter is (960, 540). Resting the mouse there
// keeps it away from the screen edges, where edge panning would move the rig on its own.
var rig = new TmsCamera();
var camera = new Camera();
// The engine fills serialized fields before Awake.
typeof(TmsCamera).GetField("unityCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(rig, camera);
// A raised piece of ground, 200 high, for the default RaycastAltitudeProvider to find.
new BoxCollider(new Vector3(1500, 100, 1500), new Vector3(1000, 200, 1000));
var screenCenter = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
Input.mousePosition = screenCenter;
// At 60 frames a second, Run(step, 30) lasts half a second, which is what the "0.5 s" labels mean.
Time.deltaTime = 1f / 60;

// Awake is sent once, after the camera field is filled and before any other call on the rig, as
// the engine would do.
rig.SendMessage("Awake");
rig.SetPosition(new Vector3(0, 1000, 0));
Run("SetPosition (0, 1000, 0)", 30);

#endregion

#region player input

Input.SetAxis("Horizontal", 1);
Run("hold Horizontal 0.5 s", 30);
Input.SetAxis("Horizontal", 0);

Input.SetAxis("Mouse ScrollWheel", 0.1f);
Run("scroll the wheel forward", 3);
Input.SetAxis("Mouse ScrollWheel", 0);
Run("let the zoom settle", 30);

Input.SetKey(KeyCode.Q, true);
Run("hold Q 0.5 s", 30);
Input.SetKey(KeyCode.Q, false);

Input.mousePosition = new Vector3(1400, 800, 0);
Console.WriteLine($"mouse at (1400, 800) is over ground point {rig.GetMousePositionInWorldSpace()}");
// Each press and each release gets its own frame, so Update sees down, up, down, up across four
// frames. TmsCamera can then read the pair as a double-click.
for (var click = 0; click < 2; click++)
{
  Input.SetMouseButton(0, true);
  Run(null, 1);
  Input.SetMouseButton(0, false);
  Run(null, 1);
}
Run("double-click, then 1 s", 60);

Input.mousePosition = screenCenter;
// This is read before the button goes down, so the final line can show whether the same ground
// point is still under the cursor after the drag.
var grabbed = rig.GetMousePositionInWorldSpace();
Input.SetMouseButton(0, true);
Run(null, 1);
Input.mousePosition = screenCenter + new Vector3(300, 0, 0);
Run("drag 300 pixels right", 40);
Input.SetMouseButton(0, false);
Console.WriteLine($"grabbed ground point {grabbed}, now under the mouse {rig.GetMousePositionInWorldSpace()}");

#endregion

#region scripted moves

Input.mousePosition = screenCenter;
rig.MoveTo(new Vector3(1500, 100, 1500), true);
Run("MoveTo (1500, 100, 1500)", 240);
Console.WriteLine($"IsMovingToCustomPosition {rig.IsMovingToCustomPosition}, IsMovingToCustomZoom {rig.IsMovingToCustomZoom}");
rig.SendMessage("OnDrawGizmos");

var target = new Transform { position = new Vector3(1000, 0, 1000) };
rig.FollowObject(target);
for (var i = 0; i < 120; i++)
{
  target.position += new Vector3(5, 0, 0);
  Run(null, 1);
}
// With zero frames, Run only prints the state left by the 120 single-frame steps above.
Run("follow an object for 2 s", 0);
Console.WriteLine($"followed object at {target.position}, HaveFollowedObject {rig.HaveFollowedObject()}");

#endregion

// Runs frames in the engine's order, then prints the rig's state.
void Run(string step, int frames)
{
  for (var i = 0; i < frames; i++)
  {
    // Time.time advances before Update runs, and frameCount rises only after LateUpdate. A button
    // pressed between two Run calls stores the current frameCount, so both Update and LateUpdate
    // of the next frame see it as gone down.
    Time.time += Time.deltaTime;
    rig.SendMessage("Update");
    rig.SendMessage("LateUpdate");
    Time.frameCount++;
  }
  if (step != null)
    Console.WriteLine($"{step,-45} position {rig.transform.position}  zoom {rig.Zoom:F2}  normalized {rig.NormalizedZoom():F3}"
                      + $"  yaw {rig.transform.rotation.eulerAngles.y:F2}  pitch {camera.transform.rotation.eulerAngles.x:F2}");
}
