/*
 * Moves this object to one of nine camera-edge anchor points, chosen by _dockPosition, and adds a
 * world-space offset. Position runs from Start, including in edit mode because of
 * ExecuteInEditMode, and can be called again after the camera or screen changes. It stores the
 * resulting local position and raises optional callbacks when the component is enabled or
 * disabled.
 */
using UnityEngine;
using System;

/////////////////////////////////////////////////
// Dockable Box
/////////////////////////////////////////////////
[ExecuteInEditMode]
public class DockableBox : MonoBehaviour
{
  public DockPosition _dockPosition;
  public Transform _t;
  public Camera _cam;
  public Vector3 _offset;
  public Vector3 _finalPosition;
  public Action _onEnabled;
  public Action _onDisabled;

  /////////////////////////////////////////////////
  // Start()
  /////////////////////////////////////////////////
  public void Start()
  {
    Position();
  } // Start()

  /////////////////////////////////////////////////
  // Position()
  /////////////////////////////////////////////////
  public void Position()
  {
    _t = transform;

    // Without a camera nothing moves, though _t is still cached.
    if (_cam == null)
      return;

    // Viewport coordinates run from 0 at the bottom left to 1 at the top right. TopRight maps to
    // (1, 1), and any position not matched as left/right or top/bottom gets 0.5 on that axis.
    Vector3 viewportLocation = Vector3.zero;

    // Local z stays the same
    viewportLocation.z = _t.position.z;

    // Local x
    if (_dockPosition == DockPosition.TopLeft || _dockPosition == DockPosition.CenterLeft || _dockPosition == DockPosition.BottomLeft)
      viewportLocation.x = 0;
    else if (_dockPosition == DockPosition.TopRight || _dockPosition == DockPosition.CenterRight || _dockPosition == DockPosition.BottomRight)
      viewportLocation.x = 1;
    else
      viewportLocation.x = 0.5f;

    // Local y
    if (_dockPosition == DockPosition.TopLeft || _dockPosition == DockPosition.TopMiddle || _dockPosition == DockPosition.TopRight)
      viewportLocation.y = 1;
    else if (_dockPosition == DockPosition.BottomLeft || _dockPosition == DockPosition.BottomMiddle || _dockPosition == DockPosition.BottomRight)
      viewportLocation.y = 0;
    else
      viewportLocation.y = 0.5f;

    // Calculate target world position
    Vector3 worldLocation = _cam.ViewportToWorldPoint(viewportLocation);
    // Make sure local z stays the same
    worldLocation.z = _t.position.z;
    // The offset is added after z is restored, so a nonzero _offset.z still shifts depth.
    _t.position = worldLocation + _offset;
    // Save the final position
    _finalPosition = _t.localPosition;
  } // Position()
  private void OnDisable()
  {
    if(_onDisabled != null)
    {
      _onDisabled();
    }
  }

  private void OnEnable()
  {
    if(_onEnabled != null)
    {
      _onEnabled();
    }
  }
} // DockableBox
