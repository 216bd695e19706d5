/*
 * Places this object relative to an edge, corner or center of the tk2d camera's screen extents,
 * offset by a fraction of the screen width and height. It can also scale the object for
 * non-widescreen displays. Extents are read once in Awake, and Anchor uses them until _screenSize
 * changes. Start applies Anchor once, and it may be called again.
 */
using ZENLANIX;
using System;
using UnityEngine;


////////////////////////////////////////////////
// The tk2dCameraAnchorEx component allows you
// to specify a percent offset for positioning,
// as well as re-adjusting for non-widescreen
// devices
////////////////////////////////////////////////
[ExecuteInEditMode]
public class tk2dCameraAnchorEx : MonoBehaviour
{
  public tk2dBaseSprite.Anchor _anchor;

  [Range(-0.6f, 0.6f)]
  public float _percentX;
  
  [Range(-0.6f, 0.6f)]
  public float _percentY;

  public bool _resizeForNonWidescreenDevices;

  public Rect _screenSize;


  //==========================================================================
  private void Awake()
  {
    // Needs tk2dCamera.Instance to exist when this object wakes.
    _screenSize = tk2dCamera.Instance.ScreenExtents;
  } // Awake()

  //==========================================================================
  void Start()
  {
    Anchor();
  } // Start()

  //==========================================================================
  public void Anchor()
  {
    if (_resizeForNonWidescreenDevices && !Brain._widescreen)
    { // Resize
      // Scales x and y uniformly by Brain's multiplier and keeps z at 1.
      transform.localScale = new Vector3(Brain._aspectRatioMultiplierToWidescreen, Brain._aspectRatioMultiplierToWidescreen, 1);
    }

    // Right and top anchors subtract, so positive percents move inward from every edge. A right
    // anchor with _percentX 0.1 on extents xMin -480, width 960 gives x = 480 - 96 = 384. Z stays
    // unchanged.
    Vector3 position = transform.position;

    // Apply x offset
    if (_anchor == tk2dBaseSprite.Anchor.LowerLeft || _anchor == tk2dBaseSprite.Anchor.MiddleLeft || _anchor == tk2dBaseSprite.Anchor.UpperLeft)
      position.x = _screenSize.xMin + (_percentX * _screenSize.width);
    else if (_anchor == tk2dBaseSprite.Anchor.LowerRight || _anchor == tk2dBaseSprite.Anchor.MiddleRight || _anchor == tk2dBaseSprite.Anchor.UpperRight)
      position.x = _screenSize.xMax - (_percentX * _screenSize.width);
    else
      position.x = _screenSize.center.x + (_percentX * _screenSize.width);
    // Snaps x to a whole world unit; y is rounded the same way below.
    position.x = Mathf.Round(position.x);

    // Apply y offset
    if (_anchor == tk2dBaseSprite.Anchor.LowerLeft || _anchor == tk2dBaseSprite.Anchor.LowerCenter || _anchor == tk2dBaseSprite.Anchor.LowerRight)
      position.y = _screenSize.yMin + (_percentY * _screenSize.height);
    else if (_anchor == tk2dBaseSprite.Anchor.UpperLeft || _anchor == tk2dBaseSprite.Anchor.UpperCenter || _anchor == tk2dBaseSprite.Anchor.UpperRight)
      position.y = _screenSize.yMax - (_percentY * _screenSize.height);
    else
      position.y = _screenSize.center.y + (_percentY * _screenSize.height);
    position.y = Mathf.Round(position.y);

    transform.position = position;
  } // Anchor()
} // tk2dCameraAnchorEx
