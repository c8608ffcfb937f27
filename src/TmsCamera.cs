/*
 * Drives a map-style camera rig. This transform pans over the ground plane and rises or falls to
 * zoom. The child Unity camera is pitched according to height and pulled back along local Z, so it
 * looks at the ground beneath the rig. Update polls input and sets targets for height, position
 * and yaw; LateUpdate then eases the height and any custom move. Every position change goes
 * through UpdatePosition, which clamps the position, re-pitches the camera, resamples the altitude
 * and raises events.
 */
#region

using System;
using TileMapSystemCamera.Input;
using TileMapSystemCamera.Parameters;
using UnityEngine;

#endregion

namespace TileMapSystemCamera
{
  using TileMapSystemCamera.Extensions;
  
  public class TmsCamera : MonoBehaviour
  {
    #region public fields
    /// <summary>
    /// These can be swapped, but Awake reads Parameters only once, for the far clip plane, so a
    /// later swap does not change that setting.
    /// </summary>
    public ITmsCameraInput Input = new DefaultTmsInput();
    public ITmsCameraParameters Parameters = new DefaultTmsCameraParameters();
    
    #endregion

    #region private fields
    [SerializeField]
    private Camera unityCamera;

    // components
    private Transform _transform;
    private Transform _followedObject;

    // ground point under the mouse
    private Vector3 _mouseWorldPosition;

    // rotating data
    private bool  _rotatingTowards;
    private float _yAxisRotation;

    // x / y / z targets
    private float _xTarget;
    private float _yTarget;
    private float _zTarget;

    // height approximation
    private float _altitude;

    // pinch to mouse data
    private bool  _pinchToMouse;
    /// <summary>
    /// Zoom velocity. It grows by the clamped delta times ZoomAcceleration on each input frame. It
    /// is cleared when the direction changes, or once it has been non-zero for more than one
    /// second.
    /// </summary>
    private float _currentZoomDelta;
    private float _timeToRestartZoomDelta;

    // drag operations
    private bool    _isDragging;
    /// <summary>
    /// The ground point and the viewport point under the mouse at the press that started the drag.
    /// The viewport copy only tells whether the pointer has moved since then.
    /// </summary>
    private Vector3 _worldDragOrigin;
    private Vector3 _viewportDragOrigin;

    // ground plane
    private static Plane s_plane = new Plane(Vector3.up, 0);

    /// <summary>
    /// World XZ limits, with the rect's y range bounding Z. A value of exactly Rect.zero turns
    /// horizontal clamping off; any other rect clamps, even a zero-sized one.
    /// </summary>
    public Rect Bounds;

    /// <summary>
    /// OnZoomChange and OnCameraMove fire from UpdatePosition only when the height or the X/Z
    /// position changes by at least 0.001.
    /// </summary>
    public event Action<float>   OnZoomChange;
    public event Action<float>   OnCameraRotate;
    public event Action<Vector3> OnCameraMove;
    
    /// <summary>
    /// With only the first flag cleared, middle-button drags still work. Clearing the second flag
    /// blocks both buttons.
    /// </summary>
    private bool _isDraggingEnabled = true;
    private bool _isAllDraggingEnabled = true;
    
    #endregion
    
    #region public Properties
    
    public Camera UnityCamera => unityCamera;

    /// <summary>
    /// This is world height, so it includes the ground altitude. As a result, NormalizedZoom can
    /// fall outside 0..1 over raised or sunken ground.
    /// </summary>
    public float Zoom => _transform.position.y;
    
    public bool IsMovingToCustomZoom { get; private set; }
    
    public bool IsMovingToCustomPosition { get; private set; }
    
    #endregion

    public IAltitudeProvider AltitudeProvider = new RaycastAltitudeProvider();

    #region MonoBehaviour callbacks

    private void Awake()
    {
      _transform = transform;
      unityCamera.transform.SetParent(_transform);
      unityCamera.farClipPlane = Parameters.MaxYDistance * 2;
    }

    /// <summary>
    /// The mouse ground point is refreshed first because zoom-to-mouse, centring and dragging read
    /// it this frame. Movement runs before following, so a pan, which stops following, takes effect
    /// in the same frame.
    /// </summary>
    protected virtual void Update()
    {
      _mouseWorldPosition = GetMousePositionInWorldSpace();
      HandleZoom ();
      HandleMovement ();
      HandleYAxisRotation ();
      HandleObjectFollowing ();
      HandleClicks ();
    }

    protected virtual void OnDrawGizmos()
    {
      Gizmos.DrawLine (UnityCamera.transform.position, UnityCamera.transform.position.SetY(_altitude));
    }

    protected virtual void LateUpdate()
    {
      UpdateZoomPosition ();
      HandleMovingToTarget ();
    }

    #endregion

    #region movement

    private void HandleMovement()
    {
      // Input is rotated by the rig's yaw only, so "forward" follows the view direction across the
      // ground whatever the pitch.
      if (GetMovementDirection () != Vector3.zero)
        Translate(Quaternion.Euler(0, _transform.rotation.eulerAngles.y, 0) * GetMovementDirection() * GetMovementSpeed());
      if (Parameters.MoveByEdge)
        HandleMoveByEdge();
    }

    /// <summary>
    /// Uses 10-pixel margins: on a 1920-wide screen, x above 1910 pans right. A corner gives (±1,
    /// 0, ±1), with length about 1.41, so it pans faster than a single edge.
    /// </summary>
    private void HandleMoveByEdge()
    {
      var mousePosition = Input.GetMousePosition ();
      var moveX = 0f;
      if (mousePosition.x < 10)
        moveX = -1;
      else if (mousePosition.x > Screen.width - 10)
        moveX = 1;

      var moveZ = 0f;
      if (mousePosition.y < 10)
        moveZ = -1;
      else if (mousePosition.y > Screen.height - 10)
        moveZ = 1;

      if (moveX == 0 && moveZ == 0)
        return;
      Translate(Quaternion.Euler(0, _transform.rotation.eulerAngles.y, 0) * new Vector3(moveX, 0, moveZ) * GetMovementSpeed());
    }

    private Vector3 GetMovementDirection()
    {
      var input = Input.GetMovementDirection();
      return new Vector3(input.x, 0, input.y);
    }

    /// <summary>
    /// Mathf.Lerp clamps its factor, so the multiplier runs from MinZoomSpeedModifier at the lowest
    /// height to MaxZoomSpeedModifier at the top. With the defaults, height 1025 gives 0.55 × 1000
    /// = 550 units per second.
    /// </summary>
    private float GetMovementSpeed()
    {
      return Parameters.MovementSpeed * Time.deltaTime * Mathf.Lerp(Parameters.MinZoomSpeedModifier, Parameters.MaxZoomSpeedModifier, NormalizedZoom());
    }

    #endregion

    #region zooming

    /// <summary>
    /// The velocity is dropped one second after it became non-zero, even while input continues, so
    /// acceleration restarts from zero.
    /// </summary>
    private void HandleZoom()
    {
      if (_currentZoomDelta != 0)
      {
        _timeToRestartZoomDelta += Time.deltaTime;
        if (_timeToRestartZoomDelta > 1)
          RestartZoomDelta();
      }
      var zoomDelta = Input.GetZoomDelta ();
      TranslateZoom(zoomDelta, true);
    }

    public void ZoomIn()
    {
      TranslateZoom(-0.1f, false);
    }

    public void ZoomOut()
    {
      TranslateZoom(0.1f, false);
    }

    private void TranslateZoom(float delta, bool pinchToMouse)
    {
      if (delta == 0)
        return;

      delta = Mathf.Clamp(delta, -0.1f, 0.1f); // avoid too big delta
      _pinchToMouse = pinchToMouse;

      // Reversing direction clears the built-up velocity, so the new direction does not first have
      // to cancel it.
      if ((_currentZoomDelta < 0) != (delta < 0))
        RestartZoomDelta();

      _currentZoomDelta += delta * Parameters.ZoomAcceleration;

      var normalizedZoomPlusOne = NormalizedZoom() + 1;
      // The velocity is squared with its sign kept, then multiplied by the height factor. With the
      // defaults at height 1025 (factor 1.5), zooming in at -0.1 gives a velocity of -5, then -10.
      // That makes height steps of -37.5, then -150.
      delta = _currentZoomDelta * Mathf.Abs(_currentZoomDelta) * normalizedZoomPlusOne;

      IsMovingToCustomZoom = false;
      // The target is offset from the current height, not from the previous target. User zoom also
      // overrides a pending MoveToZoom.
      _yTarget = GetClampedY(_transform.position.y + delta);
    }

    private void RestartZoomDelta()
    {
      _timeToRestartZoomDelta = 0;
      _currentZoomDelta   = 0;
    }

    private void UpdateZoomPosition()
    {
      var position = _transform.position;
      var newPosition = position;
      
      newPosition.y = Mathf.MoveTowards(position.y, _yTarget, GetZoomSpeed());

      // For zoom-to-mouse, the horizontal shift is the height change times the normalized
      // rig-minus-cursor direction. Zooming in (a negative change) therefore slides the rig toward
      // the cursor's ground point, by a little less than the height change because the direction
      // also has a vertical part. This is skipped while following, so the followed object stays
      // centred.
      if (_pinchToMouse && !HaveFollowedObject())
      {
        var direction = (position - _mouseWorldPosition).normalized;
        var magnitude = newPosition.y - position.y;
        var alterationVector = direction * magnitude;
        newPosition.x += alterationVector.x;
        newPosition.z += alterationVector.z;
      }

      UpdatePosition(newPosition);

      // Mathf.MoveTowards returns the target exactly once it is within one step, so this exact
      // comparison can end the custom zoom.
      if (Math.Abs(newPosition.y - _yTarget) <= float.Epsilon)
        IsMovingToCustomZoom = false;
    }

    /// <summary>
    /// The factor is squared. With the defaults this gives 500 per second at the lowest height,
    /// 1125 at normalized 0.5 and 2000 at the top.
    /// </summary>
    private float GetZoomSpeed()
    {
      var normalizedZoomPlusOne = NormalizedZoom() + 1; // 0 is bad
      return Parameters.ZoomSpeed * Time.deltaTime * (normalizedZoomPlusOne * normalizedZoomPlusOne);
    }

    #endregion

    #region movement target

    /// <summary>
    /// Only X and Z are targeted unless updateZoom is set. Translate, called by pans, drags and
    /// edge scrolling, cancels the move.
    /// </summary>
    public void MoveTo(Vector3 position, bool updateZoom)
    {
      IsMovingToCustomPosition = true;
      _xTarget = position.x;
      _zTarget = position.z;
      if (updateZoom)
        MoveToZoom(position.y);
    }

    public void MoveToZoom(float zoom)
    {
      IsMovingToCustomZoom = true;
      _yTarget = zoom;
    }

    public void MoveToNormalizedZoom(float normalizedZoom)
    {
      MoveToZoom(GetZoom(normalizedZoom));
    }

    #endregion

    #region following

    /// <summary>
    /// Retargets X and Z at the object every frame and leaves the height alone. Unity's overloaded
    /// null test treats a destroyed transform as absent, which ends following.
    /// </summary>
    private void HandleObjectFollowing()
    {
      if (!HaveFollowedObject())
        return;
      MoveTo(_followedObject.position, false);
    }

    public void FollowObject(Transform objectToFollow)
    {
      _followedObject = objectToFollow;
    }

    public void StopFollowingObject()
    {
      _followedObject = null;
    }

    public bool HaveFollowedObject()
    {
      return _followedObject != null;
    }

    #endregion

    #region input

    private void HandleClicks()
    {
      if (Input.DoubleClicked())
        CenterOnMouse();
      else
        HandleDrag();
    }

    /// <summary>
    /// Keeps the current height. If the cursor's ray missed the ground plane, the stored point is
    /// the world origin.
    /// </summary>
    public void CenterOnMouse()
    {
      StopFollowingObject();
      MoveTo(new Vector3(_mouseWorldPosition.x, Zoom, _mouseWorldPosition.z), false);
    }

    /// <summary>
    /// Each frame the rig moves half the gap between the grabbed world point and the cursor's
    /// current ground point. The grabbed point therefore converges back under the cursor over a few
    /// frames.
    /// </summary>
    private void HandleDrag()
    {
      if (!_isAllDraggingEnabled) return;
      if (!_isDraggingEnabled && !Input.IsHoldingMiddleButton()) return;
      
      var viewportMousePosition = UnityCamera.ScreenToViewportPoint(Input.GetMousePosition());
      if (Input.Clicked())
      {
        _worldDragOrigin = _mouseWorldPosition;
        _viewportDragOrigin = viewportMousePosition;
        _isDragging = true;
      }

      if (!Input.IsHoldingPrimaryInput() && !Input.IsHoldingMiddleButton())
        return;

      if (_isDragging)
      {
        var direction = _worldDragOrigin - _mouseWorldPosition;
        if (_viewportDragOrigin != viewportMousePosition)
          Translate(direction.normalized * (direction.magnitude * 0.5f));
      }
    }

    /// <summary>
    /// Clearing _isDragging means a fresh press is needed after unlocking; BlockAllDragging does
    /// the same.
    /// </summary>
    public void BlockDragging()
    {
      _isDraggingEnabled = false;
      _isDragging = false;
    }

    public void UnlockDragging()
    {
      _isDraggingEnabled = true;
    }
    
    public void BlockAllDragging()
    {
      _isAllDraggingEnabled = false;
      _isDragging = false;
    }

    public void UnlockAllDragging()
    {
      _isAllDraggingEnabled = true;
    }
    #endregion

    #region move to target

    private void HandleMovingToTarget()
    {
      if (!IsMovingToCustomPosition)
        return;

      // compute new position
      var currentPosition = _transform.position;
      // Height is handled by UpdateZoomPosition, which runs just before this. For example, a
      // destination of (1000, 500, 0) has magnitude about 1118, so the default 0.01 moves about
      // 11.2 units per frame, regardless of frame time.
      var destinationPosition = new Vector3(_xTarget, Zoom, _zTarget);
      // The step is the destination's distance from the world origin times the acceleration, not
      // the remaining distance; the destination keeps the current height, so the step is never 0.
      var newPosition = Vector3.MoveTowards(currentPosition, destinationPosition, 
        destinationPosition.magnitude * Parameters.MovingToTargetAcceleration);

      UpdatePosition(newPosition);

      if (Math.Abs(newPosition.x - _xTarget) <= float.Epsilon && Math.Abs(newPosition.z - _zTarget) <= float.Epsilon)
        IsMovingToCustomPosition = false;
    }

    #endregion

    #region rotating

    private void HandleYAxisRotation()
    {
      var originalRotation = _transform.rotation;
      var eulerRotation = originalRotation.eulerAngles;

      var rotateDelta = Input.GetRotationDelta();
      var isRotating = rotateDelta != 0;
      if (isRotating)
      {
        // After RotateYAxisTo, a key turn continues from the current yaw rather than from the
        // pending goal.
        if (_rotatingTowards)
        {
          SetYAxisRotation(eulerRotation.y);
          _rotatingTowards = false;
        }
        SetYAxisRotation(_yAxisRotation + rotateDelta);
      }

      var newRotation = Quaternion.Euler(eulerRotation.x, _yAxisRotation, eulerRotation.z);
      // Compares with the goal, not with the step. Any unfinished turn therefore raises
      // OnCameraRotate and cancels zoom-to-mouse on every frame until it completes.
      var hasRotated = newRotation != originalRotation;
      if (hasRotated)
      {
        _pinchToMouse = false;
        OnCameraRotate?.Invoke(_yAxisRotation);
      }

      _transform.rotation = Quaternion.RotateTowards(originalRotation, newRotation, Parameters.RotationSpeed * Time.deltaTime);
    }

    public void SetYAxisRotation(float yRot)
    {
      _yAxisRotation = yRot;
    }

    private void UpdateXAxisRotation()
    {
      var unityCameraTransform = unityCamera.transform;
      var originalRotation = unityCameraTransform.rotation;
      var eulerRotation = originalRotation.eulerAngles;

      var maxAngle = Mathf.Clamp(Parameters.MaxXAxisAngle, 0, 90);
      var minAngle = Mathf.Clamp(Parameters.MinXAxisAngle, 0, 90);
      // The pitch runs through the curve from MinXAxisAngle at the lowest height to MaxXAxisAngle
      // at the top, with both angles clamped to 0..90. The per-frame step reuses GetZoomSpeed as
      // degrees.
      var currentAngle = Mathf.Lerp(minAngle, maxAngle, Parameters.XAxisAngleCurve.Evaluate(NormalizedZoom()));

      var newRotation = Quaternion.Euler(currentAngle, eulerRotation.y, eulerRotation.z);
      var steppedRotation = Quaternion.RotateTowards(originalRotation, newRotation, GetZoomSpeed());
      unityCameraTransform.rotation = steppedRotation;

      // compensate z-axis
      var newZ = Mathf.Tan((90 - currentAngle) * Mathf.Deg2Rad) * _transform.position.y;
      unityCameraTransform.localPosition = new Vector3(0, 0, -newZ);

      // pinch to mouse if needed
      if (Mathf.Abs(steppedRotation.eulerAngles.x - eulerRotation.x) > 0 && _pinchToMouse)
        transform.position += _mouseWorldPosition - GetMousePositionInWorldSpace();
    }

    public void RotateYAxisTo(float angle)
    {
      _rotatingTowards = true;
      SetYAxisRotation(angle);
    }

    #endregion

    #region translating

    /// <summary>
    /// Every pan, drag and edge scroll ends up here. Each one cancels MoveTo, zoom-to-mouse and
    /// following; only a vertical component also cancels a custom zoom.
    /// </summary>
    private void Translate(Vector3 direction)
    {
      IsMovingToCustomPosition = false;
      _pinchToMouse        = false;
      StopFollowingObject();

      var newPosition = _transform.position + direction;

      if (direction.y != 0)
      {
        IsMovingToCustomZoom = false;
        newPosition.y = GetClampedY(newPosition.y);
      }

      UpdatePosition(newPosition);
    }

    #endregion

    #region custom positioning

    /// <summary>
    /// Linear in height and not clamped. The defaults map 50 to 0 and 2000 to 1, so 1025 gives 0.5.
    /// </summary>
    public float NormalizedZoom()
    {
      return NormalizedZoom(Zoom);
    }

    private float NormalizedZoom(float currentZoom)
    {
      var zoomDistance = Parameters.MaxYDistance - Parameters.MinYDistance;
      return (currentZoom - Parameters.MinYDistance) / zoomDistance;
    }

    private float GetZoom(float normalizedZoom)
    {
      return Mathf.Lerp(Parameters.MinYDistance, Parameters.MaxYDistance, normalizedZoom);
    }

    /// <summary>
    /// Jumps to the position at once and aligns all three targets with it, so the easing in
    /// LateUpdate does not pull it back.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
      StopFollowingObject();
      
      _xTarget = position.x;
      _yTarget = GetClampedY(position.y);
      _zTarget = position.z;
      
      UpdatePosition(position);
    }

    /// <summary>
    /// Clamping uses the altitude from before this move. The altitude is resampled under the child
    /// camera only after a horizontal move, so new ground limits apply from the next update.
    /// </summary>
    private void UpdatePosition(Vector3 position)
    {
      position = GetClampedPosition(position);

      // check zoom
      if (Math.Abs(Zoom - position.y) >= 0.001f)
        OnZoomChange?.Invoke(position.y);

      // check movement
      var transformPosition = _transform.position;
      var hasMovedX = Math.Abs(transformPosition.x - position.x) >= 0.001f;
      var hasMovedZ = Math.Abs(transformPosition.z - position.z) >= 0.001f;

      // update position
      _transform.position = position;

      UpdateXAxisRotation(); // angle is relative to the position

      if (hasMovedX || hasMovedZ)
      {
        _altitude = AltitudeProvider?.GetAltitude(UnityCamera.transform.position) ?? 0F;
        
        OnCameraMove?.Invoke(_transform.position);
      }
    }
    
    #endregion

    #region helpers

    public Vector3 GetScreenCenterInWorldSpace()
    {
      return ScreenToWorldPosition(unityCamera.pixelRect.center);
    }

    public Vector3 GetMousePositionInWorldSpace()
    {
      return ScreenToWorldPosition(Input.GetMousePosition());
    }

    /// <summary>
    /// Intersects the horizontal plane at world height 0, not the terrain. A ray parallel to the
    /// plane or pointing away from it returns Vector3.zero.
    /// </summary>
    public Vector3 ScreenToWorldPosition(Vector3 screenPosition)
    {
      var ray = unityCamera.ScreenPointToRay(screenPosition);
      return s_plane.Raycast(ray, out var enter) ? ray.GetPoint(enter) : Vector3.zero;
    }
    
    public Vector3 ViewportToWorldPosition(Vector3 viewport)
    {
      var ray = unityCamera.ViewportPointToRay(viewport);
      return s_plane.Raycast(ray, out var enter) ? ray.GetPoint(enter) : Vector3.zero;
    }

    private Vector3 GetClampedPosition(Vector3 position)
    {
      var newX = Bounds == Rect.zero ? position.x : Mathf.Clamp(position.x, Bounds.xMin, Bounds.xMax);
      var newY = GetClampedY(position.y);
      var newZ = Bounds == Rect.zero ? position.z : Mathf.Clamp(position.z, Bounds.yMin, Bounds.yMax);
      return new Vector3(newX, newY, newZ);
    }

    private float GetClampedY(float y)
    {
      return Mathf.Clamp(y, GetMinY(), GetMaxY());
    }

    private float GetMinY()
    {
      return _altitude + Parameters.MinYDistance;
    }

    /// <summary>
    /// When the floor (altitude + MinYDistance) reaches MaxYDistance, the ceiling becomes
    /// MaxYDistance plus the floor, so a range remains. For example, altitude 1980 gives a floor of
    /// 2030 and a ceiling of 4030.
    /// </summary>
    private float GetMaxY()
    {
      if (GetMinY() >= Parameters.MaxYDistance)
        return Parameters.MaxYDistance + GetMinY();
      return Parameters.MaxYDistance;
    }

    #endregion
  }
}
