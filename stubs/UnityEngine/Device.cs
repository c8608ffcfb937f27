// Stand-in for the Unity engine: time, screen and input device state, which the host sets.

#region

using System;
using System.Collections.Generic;

#endregion

namespace UnityEngine
{
  public static class Time
  {
    public static float deltaTime { get; set; }

    public static float time { get; set; }

    public static int frameCount { get; set; }
  }

  /// <summary>
  /// A fixed screen size.
  /// </summary>
  public static class Screen
  {
    public static int width => 1920;

    public static int height => 1080;
  }

  public enum KeyCode
  {
    E,
    Q,
    KeypadMinus,
    KeypadPlus
  }

  /// <summary>
  /// Reads the device state that the host sets; a button counts as gone down in the frame
  /// (Time.frameCount) in which the host pressed it.
  /// </summary>
  public static class Input
  {
    private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
    private static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
    private static readonly bool[] s_buttons = new bool[3];
    private static readonly int[] s_buttonDownFrames = { -1, -1, -1 };

    public static Vector3 mousePosition { get; set; }

    #region reading

    public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out var value) ? value : 0;

    public static bool GetKey(KeyCode key) => s_keys.Contains(key);

    public static bool GetMouseButton(int button) => s_buttons[button];

    public static bool GetMouseButtonDown(int button) => s_buttonDownFrames[button] == Time.frameCount;

    #endregion

    #region device (host)

    public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;

    public static void SetKey(KeyCode key, bool held)
    {
      if (held)
        s_keys.Add(key);
      else
        s_keys.Remove(key);
    }

    public static void SetMouseButton(int button, bool held)
    {
      if (held && !s_buttons[button])
        s_buttonDownFrames[button] = Time.frameCount;
      s_buttons[button] = held;
    }

    /// <summary>
    /// Releases every axis, key and button.
    /// </summary>
    public static void ResetInputAxes()
    {
      s_axes.Clear();
      s_keys.Clear();
      Array.Clear(s_buttons, 0, s_buttons.Length);
      Array.Fill(s_buttonDownFrames, -1);
    }

    #endregion
  }
}
