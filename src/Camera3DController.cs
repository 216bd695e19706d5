/*
 * Fits the 3D slot cameras and reel layers to the screen's aspect ratio, and undoes the fit when
 * the component is destroyed. Awake derives one blend amount from how far the height-to-width
 * ratio is above CameraLocator.PHONE_AR. That amount drives the reel zoom, the reel offset, the
 * field-of-view range, the adjustment transforms and the camera offset target. It writes into the
 * shared CameraLocator and OffScreenCameras singletons, so both must exist before Awake runs.
 * Update then applies later changes to _Fov and _camOffsetLerp, but only on the frames where they
 * change.
 */
using UnityEngine;

public class Camera3DController : MonoBehaviour {
	
	public bool _hasClearFlag;
	public Transform _cameraRoot;

	public Camera _3DSceneBelow, _3DSceneAbove, _3DSceneAboveEverything, _3DSceneMid, _3DSceneOrthographic;
	public Transform[] _3DAspectRatioAdjustment;
	
	/// <summary>
	/// x is used at blend amount 0 (phone ratio) and y at blend amount 1 (tablet ratio). The high
	/// range works the same way.
	/// </summary>
	public Vector2 _lowFovRange = new Vector2(32f,40f);
	public Vector2 _highFovRange = new Vector2(60f,68f);
	/// <summary>
	/// Blend between the low and high field of view. 0 gives the low value and 1 gives the high
	/// value.
	/// </summary>
	public float _Fov;
	public bool _ignoreTabletLogic;

	CameraLocator _cameraLocator;
	
	/// <summary>
	/// These hold the locator's values from before Awake changed them, so that OnDestroy can put
	/// them back.
	/// </summary>
	float _previousZoomFactor;
	Vector3 _previousReelOffset;

	public float _camOffsetY;
	public float _camOffsetLerp;
	public Transform _camOffsetT;
	float _camOffsetOriginalY;
	float _camOffsetTarget;
	
	float _lastFov;
	float _lastOffsetLerp;

	float _targetFovLow;
	float _targetFovHigh;

	float _aspectRatio;

	public static Camera3DController instance;
	
	void Awake()
	{
		instance = this;

		_cameraLocator = CameraLocator.instance;

		if(_hasClearFlag)
		{
			_cameraLocator._symbols.clearFlags = CameraClearFlags.Depth; 
		}
		
		_aspectRatio = (float)Screen.height / (float)Screen.width;
		
		_previousZoomFactor = _cameraLocator._zoomFactor;
		_previousReelOffset = _cameraLocator._reelsOffset;
		
		// Tablet lerp amount
		const float _tabletAspectSize = 0.1875f; // iPad, Nexus
		// Unity's Lerp clamps t to 0..1, so ratios at or below PHONE_AR act as 0 and ratios 0.1875
		// or more above it act as 1. For example, a difference of 0.09375 gives 0.5, which makes
		// zoom 0.92, low FOV 36 and high FOV 64 with the default ranges.
		float difference = _aspectRatio - CameraLocator.PHONE_AR;
		float lerpAmount = _ignoreTabletLogic ? 0f : difference / _tabletAspectSize;
		
		_cameraLocator._zoomFactor = Mathf.Lerp(1f, 0.84f, lerpAmount);
		_cameraLocator._reels.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._reelsUnderlay.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._reelsOverlay.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._symbolsTk2d.ZoomFactor = _cameraLocator._zoomFactor;
		
		_targetFovLow = Mathf.Lerp(_lowFovRange.x, _lowFovRange.y, lerpAmount);
		_targetFovHigh = Mathf.Lerp(_highFovRange.x, _highFovRange.y, lerpAmount);

		if(_3DSceneAbove != null)
		{
			_3DSceneAbove.fieldOfView = _targetFovLow;
		}

		if(_3DSceneAboveEverything != null)
		{
			_3DSceneAboveEverything.fieldOfView = _targetFovLow;
		}

		if(_3DSceneBelow != null)
		{
			_3DSceneBelow.fieldOfView = _targetFovLow;
		}

		if(_3DSceneMid != null)
		{
			_3DSceneMid.fieldOfView = _targetFovLow;
		}
		
		foreach(Transform mat in _3DAspectRatioAdjustment)
		{
			mat.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(0f, 0.76f, 0f), lerpAmount);
			mat.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(358.31f, 0f, 0f), lerpAmount);
		}

		_cameraLocator._reelsOffset = new Vector3(Mathf.Lerp(0f, -33f, lerpAmount), Mathf.Lerp(0f, -43f, lerpAmount), 0f);
		// The offset is added to the current positions, not assigned. OnDestroy subtracts the same
		// vector to undo it.
		_cameraLocator._reels.transform.localPosition += _cameraLocator._reelsOffset;
		_cameraLocator._reelsUnderlay.transform.localPosition += _cameraLocator._reelsOffset;
		_cameraLocator._reelsOverlay.transform.localPosition += _cameraLocator._reelsOffset;
		_cameraLocator._symbolsTk2d.transform.localPosition += _cameraLocator._reelsOffset;
		OffScreenCameras.instance._camOffset += _cameraLocator._reelsOffset;

		// This is an absolute local Y that Update blends toward from the starting Y. It is 0 at
		// phone ratio.
		_camOffsetTarget = Mathf.Lerp(0f, _camOffsetY, lerpAmount);
		
		FC.Debug.Log("Camera: AR=" + _aspectRatio.ToString("N2") + " zoom=" + _cameraLocator._zoomFactor.ToString("N2") + " fov=" + _targetFovLow.ToString("N2"));
	}

	void Start()
	{
		// The starting Y is read in Start, so it is the value before Update first moves this
		// transform.
		_camOffsetOriginalY = _camOffsetT.localPosition.y;
	}
	
	void OnDestroy()
	{
		_cameraLocator._zoomFactor = _previousZoomFactor;
		_cameraLocator._reels.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._reelsUnderlay.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._reelsOverlay.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._symbolsTk2d.ZoomFactor = _cameraLocator._zoomFactor;

		// The current offset must be subtracted before _reelsOffset is set back. If the order were
		// reversed, the wrong vector would be removed from the positions.
		_cameraLocator._reels.transform.localPosition -= _cameraLocator._reelsOffset;
		_cameraLocator._reelsUnderlay.transform.localPosition -= _cameraLocator._reelsOffset;
		_cameraLocator._reelsOverlay.transform.localPosition -= _cameraLocator._reelsOffset;
		_cameraLocator._symbolsTk2d.transform.localPosition -= _cameraLocator._reelsOffset;
		OffScreenCameras.instance._camOffset -= _cameraLocator._reelsOffset;
		_cameraLocator._reelsOffset = _previousReelOffset;
	}

	void Update()
	{
		// Update the fov if it changes
		if(_Fov != _lastFov)
		{
			_lastFov = _Fov;
			float fov = Mathf.Lerp(_targetFovLow, _targetFovHigh, _Fov);
			
			if(_3DSceneAbove != null) _3DSceneAbove.fieldOfView = fov;
			if(_3DSceneBelow != null) _3DSceneBelow.fieldOfView = fov;
			if(_3DSceneMid != null) _3DSceneMid.fieldOfView = fov;
			if(_3DSceneAboveEverything != null) _3DSceneAboveEverything.fieldOfView = fov;
		}

		if(_camOffsetLerp != _lastOffsetLerp)
		{
			_lastOffsetLerp = _camOffsetLerp;
			float y = Mathf.Lerp(_camOffsetOriginalY, _camOffsetTarget, _camOffsetLerp);
			// Only Y is blended. X and Z are always reset to 0.
			_camOffsetT.localPosition = new Vector3(0f, y, 0f);
		}
	}
}
