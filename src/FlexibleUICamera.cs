/*
 * Exposes the UI tk2d camera's screen extents and tells subscribers when that camera or its
 * extents change. Start sets the located tk2d cameras, and the off-screen camera prefab if
 * present, to the default native resolution. LateUpdate checks _isCameraChanged every frame and
 * raises _onCameraUpdate only in play mode, although the component also runs in edit mode.
 * ForceUpdateAll raises the event regardless of any change.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FlexibleUICamera : MonoBehaviour
{
  public static tk2dCamera _camera { 
    get {
      if (CameraLocator.instance == null) {
        ZENLANIX.Debug.LogError("FlexibleUICamera: CameraLocator.instance is null. Can't get ui camera, so returning null");
        return null;
      }
      return CameraLocator.instance._uiTk2d;
    }
  }

  public static float width
  {
    get
    {
      // With no camera the size reads as 0 by 0.
      if (_camera == null)
      {
        return 0;
      }

      return _camera.ScreenExtents.width;
    }
  }

  public static float height
  {
    get
    {
      if (_camera == null)
      {
        return 0;
      }

      return _camera.ScreenExtents.height;
    }
  }

  public static Vector2 size
  {
    get
    {
      return new Vector2(width, height);
    }
  }

  public static event System.Action _onCameraUpdate;

  // Use this for initialization
  void Start()
  {
    SetupResolution();
  }
	
  // Update is called once per frame
  private void LateUpdate()
  {
    CheckCamera();
  }

  private void CheckCamera()
  {
    bool changed = _isCameraChanged;

    if (changed && _onCameraUpdate != null && HelperMethods.IsApplicationPlaying())
    {
      _onCameraUpdate();
    }
  }

  private tk2dCamera _prevFrameCamera;
  private Rect _prevFrameCameraSize;
  /// <summary>
  /// Reading this has side effects: each read stores the current camera and extents for the next
  /// comparison, so it should be read once per frame. The first read with a camera returns true,
  /// which gives subscribers an initial update.
  /// </summary>
  private bool _isCameraChanged {
    get {
      if (_camera == null) {
        return false;
      }

      if (_prevFrameCamera == null) {
        _prevFrameCamera = _camera;
        _prevFrameCameraSize = _camera.ScreenExtents;
        return true;
      }

      var cameraSize = _camera.ScreenExtents;

      bool changed = !_camera.Equals(_prevFrameCamera) || !cameraSize.Equals(_prevFrameCameraSize);

      _prevFrameCameraSize = cameraSize;
      _prevFrameCamera = _camera;

      return changed;
    }
  }

  /// <summary>
  /// Resizes all to reuslt. Use it, for example, if pixel perfect overlay of symbols should be resized after main camera screen size is changed
  /// </summary>
  public static void ForceUpdateAll()
  {
    if (_onCameraUpdate != null)
    {
      _onCameraUpdate();
    }
  }

  private static void SetupResolution()
  {
    int width =   FacebookCanvasConstants.defaultWidth;
    int height =  FacebookCanvasConstants.defaultHeight;

    // Both values come from the fixed default game size, 1024 by 768.
    SetResolution(CameraLocator.instance._uiTk2d, width, height);
    SetResolution(CameraLocator.instance._reels, width, height);
    SetResolution(CameraLocator.instance._symbolsTk2d, width, height);
    SetResolution(CameraLocator.instance._reelsOverlay, width, height);

    //offscreen cameras
    if (OffScreenCameras.instance != null)
    {
      SetResolution(OffScreenCameras.instance._cameraPrefab, width, height);
    }
  }

  private static void SetResolution(tk2dCamera camera, int width, int height)
  {
    if (camera == null)
    {
      return;
    }

    camera.nativeResolutionWidth = width;
    camera.nativeResolutionHeight = height;
  }

}
