/*
 * Renders animated reel symbols away from the reels by placing each animation instance at one of
 * 60 far-off slots and aiming a per-position tk2d camera at it. InitForTheme must run first: it
 * sizes the camera array and builds the (reel, visible row) to camera index table that
 * PlayAnimation, UpdateReelSymbol and PauseAnimation use. PlayAnimation reuses a cached
 * SymbolEntry when one matches, or else instantiates the animation, an optional frame overlay and
 * a slot, then sets the camera's depth and position. ResetForSpin, PauseAnimation and
 * DisableSpecificAnimation only deactivate objects so they can be reused.
 * CleanAnimationsAndCameras destroys everything and frees the slots, after which InitForTheme has
 * to be called again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

//////////////////////////////////////////////////
// This script instantiates a camera per symbol,
// based on the position of the symbol.
// 
// It will also play the animation prefab linked
// to this symbol value.
//
// this allows us to have fully independant symbols
//////////////////////////////////////////////////
public class OffScreenCameras : MonoBehaviour
{
    /// <summary>
    /// Offscreen camera depths: reel-layer animations get 3.5 plus offsets, and symbol-layer ones
    /// get 3 plus offsets, capped at 3.099 so they stay below 3.1.
    /// </summary>
    private const float _REELS_CAMERA_DEPTH = 3.5f;
    private const float _SYMBOLS_CAMERA_DEPTH = 3f;
    private const float _SYMBOLS_CAMERA_DEPTH_MAX = 3.099f;

    public enum AnimationSource
    {
        Normal,
        Expanding,
        Special,
        Small,
		Special2
    }

    /// <summary>
    /// One per visible reel position, created on the first PlayAnimation for that position and then
    /// reused; it is disabled rather than destroyed between uses.
    /// </summary>
    [System.Serializable]
    public class CameraEntry
    {
        //the tk2d camera
        public tk2dCamera _camera;
        public Camera _unityCamera; //the Unity Camera for the tk2d camera above
        public Transform _t;
        public SymbolPosition _symbolPos;
        public ReelSymbol _reelSymbol; //the symbol this camera is linked to

        public bool _disableOnSpinStart;

        [HideInInspector]
        public GameObject _secondaryCamera;
    }

    /// <summary>
    /// A cached animation instance. GetExistingOffscreenSymbol matches it on value, source,
    /// secondary camera flag, tall height and custom size id.
    /// </summary>
    [System.Serializable]
    public class SymbolEntry
    {
        public SymbolValue _symbolValue;
        public SymbolAnimation _animation;
        public FrameAnimation _frameAnimation;
        public AnimationSource _source;
        public int _tallSymbolHeight; // for expanding symbols
        public bool _disableOnSpinStart;
        public string _customSizedSymbolId;
        /// <summary>
        /// Set by MarkDirty so the entry is no longer matched for reuse; it stays in the list and
        /// keeps its slot.
        /// </summary>
        public bool _isDirty;
        public bool _useSecondaryCamera;
    }

    /// <summary>
    /// One of the 60 offscreen slots. _busy is set when an animation is placed in it and cleared
    /// only by CleanAnimationsAndCameras.
    /// </summary>
    [System.Serializable]
    public class SymbolPos
    {
        public Transform _pos;
        public Transform _reelsHolderT;
        public bool _busy; // is this position currently being used?
    }

    public tk2dCamera _cameraPrefab;
	public tk2dCamera _secondaryCameraPrefab;
    public Transform _camerasRoot;
    public Transform _animationsRoot;
    public static OffScreenCameras instance;

    // the positions from which the symbols will animate from
    // this is needed because there may be multiple symbols animating
    // at the same time, without overlapping each others
    public List<SymbolPos> _positions;

    public CameraEntry[] _cameras; // array of cameras, one per possible symbol
    // first index: reel id
    // second index: visibleSymbolID
    public int[,] _symbolPositionToCameraId;

    protected float _defaultDepth;

    [HideInInspector]
    public Vector3 _camOffset = Vector3.zero;

    /// <summary>
    /// Every SymbolEntry created since the last CleanAnimationsAndCameras, active or not; disabled
    /// entries are reactivated instead of being instantiated again.
    /// </summary>
    List<SymbolEntry> _animations = new List<SymbolEntry>();

    SlotMachine _slotMachine;

    /// <summary>
    /// Copied from the theme by InitForTheme and used by GetVisibleId to clamp indices.
    /// </summary>
    private int _numReels;
    private int _maxSymbolsPerReel;
    private int[] _visibleSymbolsPerReel;

    /// <summary>
    /// Colour applied to frame overlays: the theme's custom payline colour when enabled, otherwise
    /// white.
    /// </summary>
    Color _paylineColor
    {
        get
        {
            if (_slotMachine._themeConfig._useCustomPaylinesColor)
            {
                return _slotMachine._themeConfig._customPaylinesColor;
            }

            // fallback
            return Color.white;
        }
    }

    void Awake()
    {
        instance = this;

        _positions = new List<SymbolPos>();

        // Slots are spread along X at 2000 units apart: slot 0 sits at (-65000, 5000) and slot 59
        // at (53000, 5000), local to _animationsRoot.
        float offsetX = -65000f;
        // build X positions
        for (int i = 0; i < 60; i++)
        {
            GameObject go = new GameObject();
            Transform t = go.transform;
            t.parent = _animationsRoot;
			t.localPosition = new Vector3(offsetX + i * 2000, 5000f, 0);

            SymbolPos sp = new SymbolPos();
            sp._pos = t;

            _positions.Add(sp);
        }
    }

    void Start()
    {
        // add offset to make sure symbol in top left corner is not cut
        _camOffset = new Vector3(512, 384, 0);
    }

    /// <summary>
    /// Marks matching entries dirty so that the next PlayAnimation for such a symbol builds a fresh
    /// instance.
    /// </summary>
    public void MarkDirty(Predicate<SymbolEntry> condition)
    {
        foreach (var item in _animations)
        {
            if (condition(item))
            {
                item._isDirty = true;
            }
        }
    }

    /// <summary>
    /// Looks up which offscreen camera is cam and returns the unique mask id and mask of its linked
    /// reel symbol; if nothing matches, both are -2.
    /// </summary>
    public int GetOffscreenCameraId(Camera cam, out int mask)
    {
        for (int i = 0, count = _cameras.Length; i < count; i++)
        {
			var cc = _cameras[i];
            if (cc != null && cc._unityCamera == cam)
            {
                if (cc._reelSymbol != null)
                {
                    mask = cc._reelSymbol._UniqueMaskMask;
                    return cc._reelSymbol._UniqueMaskId;
                }
                else
                {
                    // A matching camera with no linked symbol is logged and the loop goes on, so
                    // the method can still end with -2.
                    ZENLANIX.Debug.LogError("GetOffscreenCameraId: not supported", cam);
                }
            }
        }

        // base game UI there
        mask = -2;
        return -2;
    }

    /// <summary>
    /// Relinks the camera at the symbol's clamped position to reelSymbol. An empty slot, meaning no
    /// animation has played there yet, is only logged when allowNullCamera is false.
    /// </summary>
    public void UpdateReelSymbol(ReelSymbol reelSymbol, bool allowNullCamera = false)
    {
		int visibleId = GetVisibleId(reelSymbol._ReelId, reelSymbol._SymbolVisibleId);
        int cameraIndex = _symbolPositionToCameraId[reelSymbol._ReelId, visibleId];
		CameraEntry cc = _cameras[cameraIndex];
        if (cc != null)
        {
            cc._reelSymbol = reelSymbol;
        }
        else if (!allowNullCamera)
        {
            ZENLANIX.Debug.LogWarning("OffscreenCameras.UpdateReelSymbol: out of range! symbol=" + reelSymbol._ReelId + "," + visibleId + ", maskId=" + reelSymbol._UniqueMaskId, reelSymbol);
        }
    }

    /// <summary>
    /// Clamps to 0..._maxSymbolsPerReel-1; for example, with a max of 5, -1 becomes 0 and 7 becomes
    /// 4.
    /// </summary>
    int GetVisibleId(int visibleId)
    {
        if (visibleId < 0) visibleId = 0;
        else if (visibleId >= _maxSymbolsPerReel) visibleId = _maxSymbolsPerReel - 1;
        return visibleId;
    }

    /// <summary>
    /// Clamps further to the reel's visible count when that is positive: with a max of 5 and 3
    /// visible, 4 first stays 4 and then becomes 2.
    /// </summary>
    int GetVisibleId(int reelId, int visibleId)
    {
        visibleId = GetVisibleId(visibleId);
        int count = _visibleSymbolsPerReel[reelId];
        if (count > 0 && visibleId >= count) visibleId = count - 1;
        return visibleId;
    }

    /// <summary>
    /// Returns the first non-dirty entry with the same symbol value, source, secondary flag and
    /// custom size id, or null. Heights match when both are 1 or less, which covers entries left at
    /// the default 0, or when both are equal and above 1.
    /// </summary>
    public SymbolEntry GetExistingOffscreenSymbol(ReelSymbol reelSymbol, AnimationSource source, bool useSecondaryCamera = false)
    {
        SymbolEntry se = null;
        foreach (SymbolEntry s in _animations)
        {
            if (s._symbolValue == reelSymbol._SymbolValue && s._source == source && 
                s._useSecondaryCamera == useSecondaryCamera)
            {
                if (reelSymbol._TallSymbolHeight <= 1 && s._tallSymbolHeight <= 1 ||
                    reelSymbol._TallSymbolHeight > 1 && s._tallSymbolHeight == reelSymbol._TallSymbolHeight)
                {
                    if (reelSymbol._CustomSizedSymbolId == s._customSizedSymbolId && !s._isDirty)
                    {
                        se = s;
                        break;
                    }
                }
            }
        }

        return se;
    }

    /// <summary>
    /// Shows reelSymbol's animation through the camera of its clamped reel position. The steps are:
    /// get or create that camera, attach the optional secondary camera, reuse or build the
    /// SymbolEntry, choose the reels or symbols layer, set the depth, and position the camera over
    /// the animation. _slotMachine is filled lazily here because the other members depend on it
    /// being set by this call.
    /// </summary>
    public void PlayAnimation(ReelSymbol reelSymbol, AnimationSource source = AnimationSource.Normal, PaylineController.PaylineAnimationState state = null, SymbolAnimation customAnim = null, 
        bool disableOnSpinStart = true, bool useSecondaryCamera = false)
    {
        if (_slotMachine == null)
        {
            _slotMachine = SlotMachine.instance;
        }

        CameraEntry cam = null;
        int visibleSymbolId = GetVisibleId(reelSymbol._ReelId, reelSymbol._SymbolVisibleId);
        int index = _symbolPositionToCameraId[reelSymbol._ReelId, visibleSymbolId];
        cam = _cameras[index];
        // An entry whose transform is gone is discarded so that a new camera is built in its
        // place.
        if (cam != null && (cam._t == null))
        {
            ZENLANIX.Debug.LogWarning("OffscreenCameras.PlayAnimation: camera " + index + " is messed up! null transform!");
            cam = null;
            _cameras[index] = null;
        }

        if (cam == null)
        {
            tk2dCamera tk2dcam = Instantiate(_cameraPrefab);
            cam = new CameraEntry();
            _cameras[index] = cam;
            cam._camera = tk2dcam;
            cam._unityCamera = tk2dcam.GetComponent<Camera>();
            // _defaultDepth records the prefab's depth at each new instantiation.
            _defaultDepth = cam._unityCamera.depth;

            cam._symbolPos = reelSymbol._VisibleSymbolPosition;
            cam._t = tk2dcam.transform; // default anim
            cam._t.parent = _camerasRoot;


            cam._camera.ZoomFactor = CameraLocator.instance._zoomFactor;
        }
        else
        {
            EnableCamera(cam);
        }

        cam._reelSymbol = reelSymbol;
        cam._disableOnSpinStart = disableOnSpinStart;

        // The secondary camera is parented to the main camera without keeping its world position,
        // so it follows the main camera. It is deactivated by PauseAnimation and ResetForSpin.
        if (useSecondaryCamera && _secondaryCameraPrefab != null)
        {
            if (cam._secondaryCamera == null)
            {
                var secondary = Instantiate(_secondaryCameraPrefab);
                secondary.transform.SetParent(cam._t, false);
                secondary.ZoomFactor = CameraLocator.instance._zoomFactor;
                cam._secondaryCamera = secondary.gameObject;   
            }
            else
            {
                cam._secondaryCamera.SetActive(true);
            }
        }

        // A cache hit skips all instantiation and slot use and only reactivates or restarts the
        // existing animation further down.
        SymbolEntry symbolEntry = GetExistingOffscreenSymbol(reelSymbol, source, useSecondaryCamera);
        SymbolSpriteData data = reelSymbol._SpriteData;
        if (symbolEntry == null)
        {
            // create a new animation if needed
            SymbolAnimation symbolAnimPrefab = null;
            if (customAnim == null)
            {
                switch (source)
                {
                    case AnimationSource.Normal:
                    case AnimationSource.Special:
				    case AnimationSource.Small:
				    case AnimationSource.Special2:
                        // Every source except Expanding uses the sprite data's default prefab; a
                        // custom animation overrides both choices.
                        symbolAnimPrefab = data.GetAnimationPrefab(-1);
                        break;

                    case AnimationSource.Expanding:
                        symbolAnimPrefab = data._expandingSymbolAnimation;
                        break;
                }
            }
            else
            {
                symbolAnimPrefab = customAnim;
            }

            if (symbolAnimPrefab == null)
            {
                ZENLANIX.Debug.LogError("No animation associated with symbol: " + reelSymbol._SymbolValue);
                return;
            }

            // Tall symbols can swap in a height-specific prefab at index height-1; for example,
            // height 3 uses element 2. When no element exists for that height, the earlier choice
            // stays. This also replaces a customAnim.
            if (reelSymbol._TallSymbolHeight > 0)
            {
                if (data._dynamicHeightTallSymbols != null && data._dynamicHeightTallSymbols.Length > 0)
                {
                    int index2 = reelSymbol._TallSymbolHeight - 1;
                    if (index2 < data._dynamicHeightTallSymbols.Length)
                    {
                        symbolAnimPrefab = data._dynamicHeightTallSymbols[index2];
                    }
                }
            }

            // create symbol
            SymbolAnimation symbolAnim = Instantiate(symbolAnimPrefab);
            symbolAnim._t.parent = _animationsRoot;

            // The layer fix only applies when the prefab is still the custom one; objects from
            // sprite data keep their own layers.
            if (symbolAnimPrefab == customAnim)
            {
                symbolAnim.gameObject.layer = LayerMask.NameToLayer(Layers.offScreenSymbols);
                foreach (var t in symbolAnim.gameObject.GetComponentsInChildren<Transform>(true))
                    t.gameObject.layer = symbolAnim.gameObject.layer;
            }

            // Turns on the masked-render callback on each Spine renderer that uses a mask
            // material.
            var skeletonRenderer = symbolAnim.GetComponentsInChildren<Spine.Unity.SkeletonRenderer>(true);
            foreach (var sk in skeletonRenderer)
            {
                if (sk.useMaskMaterial)
                {
                    sk.runOnRenderMaskedObjectCallback = true;
                }
            }

            // create overlay
            FrameAnimation frameAnimation = null;
            // Single symbols (_TallPos -1) take the plain frame prefab and tall symbols the tall
            // one. Expanding always uses the tall one, theme-handled frames remove it, and
            // scatters get no frame.
            FrameAnimation validPrefab = (reelSymbol._TallPos == -1) ? _slotMachine._themeConfig._fxSymbolFramePrefab : _slotMachine._themeConfig._fxTallSymbolFramePrefab;

            // expanding symbols use the tall symbol fx
            if (source == AnimationSource.Expanding)
            {
                validPrefab = _slotMachine._themeConfig._fxTallSymbolFramePrefab;
            }

            if (_slotMachine._themeConfig._handleFrameOnSymbol)
                validPrefab = null; // set to null is config enables the frame on symbol (see SlotMachineThemeConfig for details)

            // we don't want stuff on scatters
            if (validPrefab != null && reelSymbol._SymbolValue != SymbolValue.Hi_Scatter)
            {
                frameAnimation = Instantiate(validPrefab);
                frameAnimation.transform.parent = symbolAnim._t;
                frameAnimation.transform.localPosition = new Vector3(0, 0, -150);
                frameAnimation.transform.localScale = Vector3.one;

                ColorableObject cobject = frameAnimation.GetComponent<ColorableObject>();
                if (cobject != null) cobject._color = _paylineColor;
            }

            // look for position available
            SymbolPos emptyPos = null;
            // Takes the first free slot and marks it busy. Slots are released only by
            // CleanAnimationsAndCameras, so after 60 new entries between cleans the next new entry
            // throws. The holder copies the reels holder scale so the animation renders at reel
            // scale.
            foreach (SymbolPos pos in _positions)
            {
                if (!pos._busy)
                {
                    pos._busy = true;
                    emptyPos = pos;

                    if (pos._reelsHolderT == null)
                    {
                        GameObject go = new GameObject();
                        pos._reelsHolderT = go.transform;
                    }

                    pos._reelsHolderT.parent = _animationsRoot;
                    pos._reelsHolderT.localScale = _slotMachine._reelsHolder.localScale;
                    pos._reelsHolderT.localPosition = pos._pos.localPosition;
                    break;
                }
            }

            if (emptyPos == null)
                throw new Exception("Error: out of _positions!");
            
            symbolAnim._t.parent = emptyPos._reelsHolderT;
            symbolAnim._t.localPosition = Vector3.zero;
            symbolAnim._t.localScale = Vector3.one;

            // Small plays only the small animation, Special and Special2 their special variants,
            // and Normal and Expanding the regular Play.
            switch (source)
            {
                case AnimationSource.Special:
                    symbolAnim.PlaySpecialAnimation1(reelSymbol, state);
                    break;
			case AnimationSource.Special2:
				symbolAnim.PlaySpecialAnimation2(reelSymbol, state, reelSymbol._ReelId);
				break;
			case AnimationSource.Small:
				ZENLANIX.Debug.LogError("small", reelSymbol);
				symbolAnim.PlaySmallAnim();
				break;
                default:
                    symbolAnim.Play(reelSymbol, state);
                    break;
            }

            symbolEntry = new SymbolEntry();
            symbolEntry._symbolValue = reelSymbol._SymbolValue;
            symbolEntry._animation = symbolAnim;
            symbolEntry._frameAnimation = frameAnimation;
            symbolEntry._source = source;
            symbolEntry._customSizedSymbolId = reelSymbol._CustomSizedSymbolId;
            symbolEntry._useSecondaryCamera = useSecondaryCamera;
            if (reelSymbol._TallSymbolHeight > 0)
                symbolEntry._tallSymbolHeight = reelSymbol._TallSymbolHeight;
            _animations.Add(symbolEntry);
        }
        else
        {
            symbolEntry._animation.gameObject.SetActive(true);
            // A cached animation restarts unless it does not rewind on each pulse and a state is
            // given with a pulse number other than 0; for example, pulse 0 restarts and pulse 2
            // keeps running. Special sources are never restarted here, but the frame overlay is
            // still restarted.
            bool shouldRestart = true;
            if (!symbolEntry._animation._rewindOnEachPulse && state != null)
            {
                if (state._pulseNumber == 0)
                {
                    shouldRestart = true;
                }
                else
                {
                    shouldRestart = false;
                }
            }
            if (shouldRestart && source != AnimationSource.Special && source != AnimationSource.Special2)
            {
                symbolEntry._animation.Rewind();
                symbolEntry._animation.Play(reelSymbol, state);
            }
            if (symbolEntry._frameAnimation != null)
            {
                symbolEntry._frameAnimation.Restart();
            }
        }
        // Overwritten on every call, including cache hits, so the most recent caller decides
        // whether ResetForSpin hides this entry.
        symbolEntry._disableOnSpinStart = disableOnSpinStart;

        // Layer choice: a theme-forced camera wins. Otherwise a tall symbol goes to the reels
        // layer only when both computed ends are visible.
        ReelsConfig.Reel reel = _slotMachine._model._reelsConfig._Reels[reelSymbol._ReelId];
        if (_slotMachine._themeConfig._forceOffscreenCamera != SymbolAnimation.UsedCamera.None)
        {
            symbolEntry._animation._usedCamera = _slotMachine._themeConfig._forceOffscreenCamera;
        }
        else if (reelSymbol._AttachedTallSymbol != null)
        {
            // handle camera depth for tall symbols
            int firstVisibleSymbolId = reelSymbol._SymbolVisibleId - (reelSymbol._TallSymbolHeight - 1) + reelSymbol._TallPos;
            int secondSymbolId = reelSymbol._SymbolVisibleId + reelSymbol._TallPos;
            // For example, with visible id 2, height 3, _TallPos 0 and 3 visible rows, first is
            // 2-2+0=0 and second is 2, both in range, so Reels is used. With visible id 1, first
            // is -1, so Symbols is used.
            if (firstVisibleSymbolId >= 0 && secondSymbolId < reel._NumSymbolsVisible) // if both are visible
            {
                symbolEntry._animation._usedCamera = SymbolAnimation.UsedCamera.Reels;
            }
            else
            {
                symbolEntry._animation._usedCamera = SymbolAnimation.UsedCamera.Symbols;
            }
        }
        else
        {
            symbolEntry._animation._usedCamera = SymbolAnimation.UsedCamera.Reels;
        }

        // Add the symbol ID to the depth to make sure that symbols can overlap correctly with
        // PLines in front of the reel.
        float symbolDepthOffset = 0.01f * reelSymbol._SymbolId;

        // The symbol id adds 0.01 per id. For example, id 5 on the reels layer gives
        // 3.5+offset+0.05, and id 12 on the symbols layer with no offset gives 3.12, which is
        // capped at 3.099.
        if (symbolEntry._animation._usedCamera == SymbolAnimation.UsedCamera.Reels)
        {
            cam._unityCamera.depth = _REELS_CAMERA_DEPTH + data._offscreenCameraDepthOffset + symbolDepthOffset;
        }
        else
        {
            cam._unityCamera.depth = Mathf.Min(_SYMBOLS_CAMERA_DEPTH_MAX, _SYMBOLS_CAMERA_DEPTH + data._offscreenCameraDepthOffset + symbolDepthOffset);
        }

        Vector3 posOffset;
        Transform symbolRoot;
        // The camera is shifted by the negated world XY of the symbol root, or of the attached
        // tall symbol unless the source is Small.
        if (reelSymbol._AttachedTallSymbol == null || source == AnimationSource.Small)
        {
            symbolRoot = reelSymbol._SymbolRoot;
        }
        else
        {
            symbolRoot = reelSymbol._AttachedTallSymbol.transform;
        }
        // Note that the camera is always the position of the top symbol for
        // a tall symbol - special care must be taken in the camera code itself
        // to take this into account.
        posOffset = new Vector3(-symbolRoot.position.x, -symbolRoot.position.y, 0);
        Transform midSymbol = null;
        // Expanding symbols use the reel's middle visible symbol for Y, at index visible/2 (for
        // example, index 2 of 5), while keeping this symbol's X.
        if (source == AnimationSource.Expanding)
        {
            midSymbol = ReelManagerView.instance.GetSymbols(reelSymbol._ReelId, false)[reel._NumSymbolsVisible / 2]._SymbolRoot;
            posOffset = new Vector3(-reelSymbol._SymbolRoot.position.x, -midSymbol.position.y, 0);
        }

        // The camera sits 1750 units in front of the animation, shifted by the symbol offset and
        // by _camOffset, which Start sets to (512, 384, 0).
        cam._t.position = symbolEntry._animation.transform.position + new Vector3(0, 0, -1750f) + posOffset + _camOffset;

        var offScreenPos = cam._t.GetComponent<OffScreenCameraUpdatePosition>();
        // When the reels holder animates, the same formula is repeated every frame by
        // OffScreenCameraUpdatePosition so the camera follows the moving symbol. Otherwise any
        // such component left from an earlier call is removed.
        if (SlotMachine.instance._themeConfig._reelsHolderAnimates && disableOnSpinStart)
        {
            if (offScreenPos == null)
            {
                offScreenPos = cam._t.gameObject.AddComponent<OffScreenCameraUpdatePosition>();
            }
            offScreenPos._offScreenSymbol = symbolEntry._animation.transform.position;
            offScreenPos._cameraOffset = _camOffset;
            offScreenPos._midSymbol = midSymbol;
            offScreenPos._symbol = symbolRoot;
        }
        else if (offScreenPos != null)
        {
            // otherwise remove it
            Destroy(offScreenPos);
        }
    }

    /// <summary>
    /// Collects the transforms of entries whose animation GameObject is active itself, ignoring
    /// parent state.
    /// </summary>
    public List<Transform> GetActiveAnimationTransforms()
    {
        var activeAnimationTransforms = new List<Transform>();
        for (int i = 0, count = _animations.Count; i < count; i++)
        {
            if (_animations[i]._animation.gameObject.activeSelf)
            {
                activeAnimationTransforms.Add(_animations[i]._animation._t);
            }
        }
        return activeAnimationTransforms;
    }

    /// <summary>
    /// Hides the camera at this position without touching its animation, and by default marks it to
    /// be hidden again on the next spin.
    /// </summary>
    public void PauseAnimation(SymbolPosition symbolPos, bool resetDisableOnSpinStart = true)
    {
        int visibleSymbolId = GetVisibleId(symbolPos._reel, symbolPos._position);
        int index = _symbolPositionToCameraId[symbolPos._reel, visibleSymbolId];
		CameraEntry cam = _cameras[index];
        if (cam != null)
        {
            DisableCamera(cam);

            if (resetDisableOnSpinStart)
            {
                cam._disableOnSpinStart = true;
            }

            FCUtils.SafeSetStatus(cam._secondaryCamera, false);
        }
    }

    /// <summary>
    /// Hides every camera and animation flagged _disableOnSpinStart but keeps all of them in place,
    /// so the next PlayAnimation reuses them; slots stay busy.
    /// </summary>
    public void ResetForSpin()
    {
        for (int i = 0, count = _cameras.Length; i < count; i++)      //	Go through the 2D _cameras
        {
			var cc = _cameras[i];
            if (cc != null && cc._disableOnSpinStart && cc._camera != null && cc._camera.gameObject != null)
            {
                DisableCamera(cc);
                FCUtils.SafeSetStatus(cc._secondaryCamera, false);
            }
        }

        for (int i = 0, count = _animations.Count; i < count; i++)                    //	Go through the animations
        {
            SymbolEntry se = _animations[i];
            if (se._disableOnSpinStart)
            {
                if (se._frameAnimation != null)
                {
                    se._frameAnimation.Stop();
                }
                FCUtils.SafeSetStatus(se._animation, false);
            }
        }
    }

    /// <summary>
    /// Without a predicate, hides every entry with this symbol value. With one, the predicate alone
    /// decides and value is ignored. Hidden entries are also flagged so that ResetForSpin treats
    /// them the same.
    /// </summary>
    public void DisableSpecificAnimation(SymbolValue value, System.Func<SymbolEntry, bool> pred = null)
    {
        foreach (SymbolEntry s in _animations)
        {
            bool disable = false;
            if (pred != null)
            {
                disable = pred(s);
            }
            else
            {
                disable = s._symbolValue == value;
            }
            if (disable)
            {
                s._disableOnSpinStart = true;
                FCUtils.SafeSetStatus(s._animation, false);
            }
        }
    }

    /// <summary>
    /// Destroys all animation instances and camera objects, frees every slot and nulls both camera
    /// tables; InitForTheme must run again before positions can be played.
    /// </summary>
    public void CleanAnimationsAndCameras()
    {
        for (int i = 0, count = _animations.Count; i < count; i++)            //	Go through the animations
        {
            var go = _animations[i]._animation.gameObject;
            Destroy(go);
        }
        _animations.Clear();

        // Slot holder transforms are kept and reused; only the busy flag is reset.
        for (int i = 0, count = _positions.Count; i < count; i++)
        {
            var pos = _positions[i];
            pos._busy = false;
        }

        if (_cameras != null)
        {
            for (int i = 0, count = _cameras.Length; i < count; i++)          //	Go through the 2D _cameras
            {
                var cc = _cameras[i];

                if (cc != null && cc._camera != null)
                {
                    Destroy(cc._camera.gameObject);
				}
            }
        }

        _cameras = null;
        _symbolPositionToCameraId = null;
    }

    /// <summary>
    /// Assigns camera indices row by row across reels: for example, visible counts of 3, 3 and 4
    /// map reel 0 to 0-2, reel 1 to 3-5 and reel 2 to 6-9, giving 10 cameras. Rows past a reel's
    /// visible count stay 0, which GetVisibleId's clamping avoids.
    /// </summary>
    public void InitForTheme(SlotMachineThemeConfig config)
    {
        ReelsConfig.Reel[] _reels = config._reelsConfig._Reels;
        _numReels = config._reelsConfig._NumReels;
        _maxSymbolsPerReel = config._reelsConfig._MaxSymbolsPerReel;
        int numCameras = 0;

        _symbolPositionToCameraId = new int[_numReels, _maxSymbolsPerReel];
        _visibleSymbolsPerReel = new int[_numReels];

        for (int i = 0; i < _numReels; i++)
        {
            ReelsConfig.Reel reel = _reels[i];
            int numSymbols = reel._NumSymbolsVisible;
            _visibleSymbolsPerReel[i] = numSymbols;
            for (int j = 0; j < numSymbols; j++)
            {
                _symbolPositionToCameraId[i, j] = numCameras;
                numCameras++;
            }
        }

        _cameras = new CameraEntry[numCameras];
    }

    public List<SymbolEntry> GetAnimations()
    {
        return _animations;
    }

    /// <summary>
    /// Null-guarded activation of the camera's GameObject, used when a position is reused.
    /// </summary>
    void EnableCamera(CameraEntry cam)
    {
        if (cam != null && cam._camera != null)
        {
            cam._camera.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Null-guarded deactivation; the entry stays in _cameras for later reuse.
    /// </summary>
    void DisableCamera(CameraEntry cam)
    {
        if (cam != null && cam._camera != null)
        {
            cam._camera.gameObject.SetActive(false);
        }
    }
}
