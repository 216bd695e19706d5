/*
 * Hosts the pinball table scene and signals through _initialized when it is ready. Awake hooks a
 * debug button and picks the close camera. The Start coroutine borrows the slot machine's reels,
 * reparents them under _reelsRoot, waits half a second, spawns the table prefab and aims the
 * cameras. OnDestroy puts the reels back under their saved parent with their saved local
 * transform, unhooks the debug button, destroys the shared dimmed light materials and clears the
 * reels camera. ShowReels and HideReels tween the reels root between its captured position and a
 * fixed height.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PinballEnvironment : MonoBehaviour
{
    [SerializeField] private Transform _pinballPrefab;
    [SerializeField] private Transform _pinballRoot;
    [SerializeField] private Light _light;
    [SerializeField] private PinballCameraController _cam;
    [SerializeField] private Transform _reelsRoot;
    [SerializeField] private PinballDebugUI _debugUIPrefab;

    private Vector3 _reelsDefaultPosition;
    private SlotMachine _slotMachine;

    /// <summary>
    /// Holds the reels' original parent and local transform so that ResetReels can restore them
    /// exactly.
    /// </summary>
    private TransformSetup _transformSetup = new TransformSetup();
    private class TransformSetup
    {
        public Transform _parent;
        public Vector3 _localPosition;
        public Quaternion _localRotation;
        public Vector3 _localScale;
    }

    public Transform _pinball {get; private set;}
    public PinballCameraController _cameras {get{return _cam;}}

    public PinballObjects _obj {get; private set;}

    /// <summary>
    /// Stays false until Start finishes after its half-second wait, so other scripts poll it before
    /// touching _obj.
    /// </summary>
    public bool _initialized {get; private set;}


    private void Awake()
    {
        _initialized = false;
        _slotMachine = SlotMachine.instance;
        // This is a static event. The handler is removed in OnDestroy so that a destroyed
        // environment does not stay subscribed.
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
        if(_slotMachine != null) 
        {
            _cam.LookClose(true);
        }
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, 
        DebugButtonsHandler h, 
        List<DebugButton> buttons)
    {
        buttons.Add(debug.AddButton("Bonus", h.ForceScatters, true, OptionsScreenDebugButtons.Visiblity.Both));
    }

    private IEnumerator Start()
    {
        InitReels();
        // _initialized is still false across this wait, and the table objects do not exist yet.
        yield return new WaitForSeconds(0.5f);
        InitPinball();
        if(_slotMachine != null) 
        {
            _cam.LookClose(true);
            if(CameraLocator.instance != null)
            {
                CameraLocator.instance.SetActiveReelsCamera(_cam._reelsCamera);
            }
        }
        else
        {
            _cam.LookOverall(true);
        }
        _initialized = true;
    }

    private void OnDestroy()
    {
        ResetReels();
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
        PinballLight.ClearMaterialCache();
        if(CameraLocator.instance != null)
        {
            CameraLocator.instance.SetActiveReelsCamera(null);
        }
    }

    public void ShowReels()
    {
        _reelsRoot.DOMove(_reelsDefaultPosition, 0.5f);
    }

    public void HideReels()
    {
        // Moves the reels root to world Y of -30, keeping X and Z. ShowReels returns it to the
        // position captured in InitReels.
        _reelsRoot.DOMoveY(-30, 0.5f);
    }

    private void InitPinball()
    {
        if(_pinballPrefab != null)
        {
            _pinball = Instantiate(_pinballPrefab);
            _pinball.SetParent(_pinballRoot, false);
            // The table sits at the root's origin with identity rotation and unit scale, whatever
            // the prefab carried.
            _pinball.localPosition = Vector3.zero;
            _pinball.localRotation = Quaternion.identity;
            _pinball.localScale = Vector3.one;

            // _obj is the table's parts registry that PinballGame reads once _initialized is set.
            _obj = _pinball.GetComponent<PinballObjects>();
        }
    }

    private void InitReels()
    {
        if(_slotMachine == null)
        {
            ZENLANIX.Debug.LogError("Slot machine is null");
            return;
        }
        var reels = _slotMachine._reelsHolder;
        _transformSetup._parent = reels.parent;
        _transformSetup._localPosition = reels.localPosition;
        _transformSetup._localRotation = reels.localRotation;
        _transformSetup._localScale = reels.localScale;

        // SetParent keeps the world position here, but the next lines zero the local transform so
        // the reels sit exactly at the root.
        reels.SetParent(_reelsRoot);
        reels.localPosition = Vector3.zero;
        reels.localRotation = Quaternion.identity;
        reels.localScale = Vector3.one;
        // Captured once, so ShowReels always returns the root to where it stood when the reels
        // were attached.
        _reelsDefaultPosition = _reelsRoot.position;
    }

    private void ResetReels()
    {
        if(_slotMachine == null)
        {
            return;
        }

        var reels = _slotMachine._reelsHolder;
        // With worldPositionStays false, the saved local values that follow put the reels back
        // exactly as they were before InitReels.
        reels.SetParent(_transformSetup._parent, false);
        reels.localPosition = _transformSetup._localPosition;
        reels.localRotation = _transformSetup._localRotation;
        reels.localScale = _transformSetup._localScale;
    }

    private void InitDebugUI()
    {
        var ui = Instantiate(_debugUIPrefab);
        ui.transform.SetParent(transform, false);
        ui.Init(this);
    }
}
