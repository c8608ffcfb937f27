// Stand-in for the Unity engine: components, the transform hierarchy, the camera and gizmos.

#region

using System;
using System.Reflection;

#endregion

namespace UnityEngine
{
  [AttributeUsage(AttributeTargets.Field)]
  public class SerializeField : Attribute
  {
  }

  /// <summary>
  /// World position and rotation; a child follows its parent's position and rotation (no scale).
  /// </summary>
  public class Transform
  {
    private Transform _parent;

    public Vector3 localPosition { get; set; }

    public Quaternion localRotation { get; set; } = Quaternion.identity;

    public Vector3 position
    {
      get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
      set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
    }

    public Quaternion rotation
    {
      get => _parent == null ? localRotation : _parent.rotation * localRotation;
      set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }

    /// <summary>
    /// Keeps the world position and rotation.
    /// </summary>
    public void SetParent(Transform parent)
    {
      var worldPosition = position;
      var worldRotation = rotation;
      _parent = parent;
      position = worldPosition;
      rotation = worldRotation;
    }
  }

  public class Component
  {
    public Transform transform { get; } = new Transform();

    /// <summary>
    /// Calls the instance method of that name, public or not, as the engine calls Awake or Update.
    /// </summary>
    public void SendMessage(string methodName)
    {
      const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
      for (var type = GetType(); type != null; type = type.BaseType)
      {
        var method = type.GetMethod(methodName, flags, null, Type.EmptyTypes, null);
        if (method == null)
          continue;
        method.Invoke(this, null);
        return;
      }
      throw new MissingMethodException(GetType().Name, methodName);
    }
  }

  public class MonoBehaviour : Component
  {
  }

  /// <summary>
  /// A perspective camera looking along its +z, with +y up on the screen, covering the whole screen.
  /// </summary>
  public class Camera : Component
  {
    private const float FIELD_OF_VIEW = 60;

    public float farClipPlane { get; set; } = 1000;

    public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

    public Vector3 ScreenToViewportPoint(Vector3 position) =>
      new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

    public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

    public Ray ViewportPointToRay(Vector3 position)
    {
      var halfHeight = Mathf.Tan(FIELD_OF_VIEW / 2 * Mathf.Deg2Rad);
      var halfWidth = halfHeight * Screen.width / Screen.height;
      var direction = new Vector3((position.x * 2 - 1) * halfWidth, (position.y * 2 - 1) * halfHeight, 1);
      return new Ray(transform.position, transform.rotation * direction);
    }
  }

  /// <summary>
  /// There is no renderer: lines are written to standard output.
  /// </summary>
  public static class Gizmos
  {
    public static void DrawLine(Vector3 from, Vector3 to)
    {
      Console.WriteLine($"Gizmos.DrawLine {from} -> {to}");
    }
  }

  /// <summary>
  /// The straight line between two keys, clamped outside them.
  /// </summary>
  public class AnimationCurve
  {
    private float _timeStart;
    private float _valueStart;
    private float _timeEnd;
    private float _valueEnd;

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
      new AnimationCurve { _timeStart = timeStart, _valueStart = valueStart, _timeEnd = timeEnd, _valueEnd = valueEnd };

    public float Evaluate(float time) => Mathf.Lerp(_valueStart, _valueEnd, (time - _timeStart) / (_timeEnd - _timeStart));
  }
}
