/*
 * Acts as a scene-wide registry of the slot machine's cameras, reachable through the static
 * instance that Awake sets. Start resets the zoom factor and reels offset. Callers can swap which
 * camera counts as the active reels camera and switch the slot machine camera objects on or off
 * together.
 */
using UnityEngine;

[ExecuteInEditMode] // for reinit
public class CameraLocator : MonoBehaviour
{
    public const float TABLET_AR = 0.75f;
    public const float PHONE_AR = 0.5625f;

    public Transform _root;

    //single cam for "offwires" elements
    public Camera _bigText;
    public Camera _ui;
    public Camera _symbols;

    public tk2dCamera _reels;
    public tk2dCamera _reelsUnderlay;
    public tk2dCamera _reelsOverlay;
    public tk2dCamera _symbolsTk2d;
    public tk2dCamera _uiTk2d;

    public Transform _3DAspectRatioAdjustment;

    public GameObject[] _slotMachineCameras;

    public float _zoomFactor;
    public Vector3 _reelsOffset;

    private Camera _reelsOverride = null;

    public static CameraLocator instance = null;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Any value set in the Inspector is replaced here, so the zoom read later by
        // OffScreenCameras starts at 1 unless code changes it after Start.
        _zoomFactor = 1;
        _reelsOffset = Vector3.zero;
    }

    public Camera _activeReelsCamera
    {
        get
        {
            // An override set through SetActiveReelsCamera takes priority; passing null to it
            // falls back to the tk2d reels camera's ScreenCamera.
            if (_reelsOverride != null) return _reelsOverride;
            return _reels.ScreenCamera;
        }
    }


    public void SetSlotMachineCameraStatus(bool active)
    {
        for (int i = 0; i < _slotMachineCameras.Length; i++)
        {
            _slotMachineCameras[i].SetActive(active);
        }

        // The two clear flags are set as opposites: while the slot machine cameras are active the
        // symbols camera clears to color and the UI camera draws over it, and when they are
        // inactive it is the other way round.
        _symbols.clearFlags = active ? CameraClearFlags.Color : CameraClearFlags.Nothing;
        _ui.clearFlags = active ? CameraClearFlags.Nothing : CameraClearFlags.Color;
    }

    public void SetActiveReelsCamera(Camera cam)
    {
        _reelsOverride = cam;
    }
}
