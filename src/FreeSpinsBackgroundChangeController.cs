/*
 * Swaps the scene between the normal background and the free-spins background by fading sprite
 * pieces, toggling effect objects and particle emission, and fading effect material tints. Awake
 * hooks the slot machine events chosen by the behaviour flags, spawns the effect prefabs, picks
 * the widescreen or tablet sprite set and caches each effect mesh's starting tint. OnDestroy
 * unhooks the same events. Every event handler ends in ToggleFreeSpinsBackground, which other code
 * can also call directly when callbacks are off. Switching off runs two independent delayed
 * callbacks: one for effects and reel backgrounds, and one that swaps the object sets back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FreeSpinsBackgroundChangeController : MonoBehaviour
{
    [SerializeField] [Header("Free Spins")] private GameObject _freeSpinsBg;
    [SerializeField] private GameObject _freeSpinsVfxParent;
    [SerializeField] private Transform _freeSpinsVfxPrefab;
    [SerializeField] private ParticleSystem[] _freeSpinsParticles;
    [SerializeField] private MeshRenderer[] _vfxMeshes;
    
    [SerializeField] [Header("Normal Spins")] private SpriteRenderer[] _normalBg;
    [SerializeField] private SpriteRenderer[] _normalBgTablet;
    [SerializeField] private GameObject _normalParent;
    [SerializeField] private Transform _normalVfxParent;
    [SerializeField] private Transform _normalVfxPrefab;

    [SerializeField] [Header("Timings")] private float _inTransitionTime;
    [SerializeField] private float _outTransitionTime;
    [SerializeField] private float _vfxDisableDelay;
    
    /// <summary>
    /// When false, no events are hooked, and the switch happens only through direct calls to
    /// ToggleFreeSpinsBackground.
    /// </summary>
    [SerializeField] [Header("Behaviour")] private bool _useCallbacks;
    [SerializeField] private bool _switchOnFSStart;
    [SerializeField] private bool _switchOffOnFSEnd;
    [SerializeField] private bool _tweenReelBackground;
    /// <summary>
    /// Either _normalBg or _normalBgTablet, fixed once in Awake; both toggle directions fade only
    /// this set.
    /// </summary>
    private SpriteRenderer[] _usednormalBgPieces;
    /// <summary>
    /// Starting _GlobalTint of each entry in _vfxMeshes, at the same index, so the fade-in can
    /// restore it after a fade-out has left alpha at 0.
    /// </summary>
    private Color[] _vfxMeshTints;
    
    private SlotMachine _slotMachine;
    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        // OnDestroy mirrors this choice with the same flags, so the flags must stay unchanged
        // between Awake and OnDestroy for each handler to be removed.
        if (_useCallbacks)
        {
            if (_switchOnFSStart)
            {
                _slotMachine.OnStartFreeSpins += OnStartFreeSpins;
            }
            else
            {
                _slotMachine.OnSpinStart += OnSpinStart;
            }

            if (_switchOffOnFSEnd)
            {
                _slotMachine.OnEndFreeSpins += OnEndFreeSpins;
            }
            else
            {
                _slotMachine.OnAfterFreeSpinsSummary += OnAfterFreeSpinsSummary;
            }
        }
        if (_freeSpinsVfxPrefab != null)
        {
            var instance = FCUtils.InstantiateAsChild(_freeSpinsVfxPrefab, _freeSpinsVfxParent.transform, true);
            // Replaces any inspector-assigned particles with those in the spawned instance,
            // inactive ones included, so emission control acts on the spawned effect.
            _freeSpinsParticles = instance.GetComponentsInChildren<ParticleSystem>(true);
        }

        if (_normalVfxPrefab != null)
        {
            FCUtils.InstantiateAsChild(_normalVfxPrefab, _normalVfxParent, true);
        }

        _usednormalBgPieces = Brain._widescreen ? _normalBg : _normalBgTablet;

        if (_vfxMeshes != null)
        {
            _vfxMeshTints = new Color[_vfxMeshes.Length];
            for (var _i = 0; _i < _vfxMeshes.Length; _i++)
            {
                // Reading .material gives each renderer its own material instance, so the later
                // tint tweens affect only that mesh.
                _vfxMeshTints[_i] = _vfxMeshes[_i].material.GetColor("_GlobalTint");
            }
        }
    }
    
    private void OnDestroy()
    {
        if (_useCallbacks)
        {
            if (_switchOnFSStart)
            {
                _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
            }
            else
            {
                _slotMachine.OnSpinStart -= OnSpinStart;
            }

            if (_switchOffOnFSEnd)
            {
                _slotMachine.OnEndFreeSpins -= OnEndFreeSpins;
            }
            else
            {
                _slotMachine.OnAfterFreeSpinsSummary -= OnAfterFreeSpinsSummary;
            }
        }
    }
    
    private void OnStartFreeSpins(int fsCount)
    {
        OnSpinStart();
    }

    private void OnSpinStart()
    {
        // Ordinary spins outside free-spin mode pass through without changing anything.
        if (_slotMachine._inFreeSpinModeVfx)
        {
            ToggleFreeSpinsBackground(true);
        }
    }

    private void OnAfterFreeSpinsSummary(double winnings)
    {
        OnEndFreeSpins(winnings);
    }

    private void OnEndFreeSpins(double winnings)
    {
        ToggleFreeSpinsBackground(false);
    }

    public void ToggleFreeSpinsBackground(bool active)
    {
        if (active)
        {
            // With no sprite pieces, the whole normal parent is hidden at once instead of faded.
            if (_usednormalBgPieces != null && _usednormalBgPieces.Length > 0)
            {
                foreach (var piece in _usednormalBgPieces)
                {
                    if (piece == null) continue;
                    // Each piece fades out over _inTransitionTime and is disabled only once its
                    // fade completes, so it stays visible during the transition.
                    piece.DOFade(0f, _inTransitionTime).OnComplete(() => { FCUtils.SafeSetStatus(piece, false); });
                }
            }
            else
            {
                FCUtils.SafeSetStatus(_normalParent, false);
            }
            
            FCUtils.SafeSetStatus(_normalVfxParent, false);

            FCUtils.SafeSetStatus(_freeSpinsBg, true);
            FCUtils.SafeSetStatus(_freeSpinsVfxParent, true);
            if (_freeSpinsParticles != null)
            {
                for(int _i = 0, _c = _freeSpinsParticles.Length; _i < _c;_i++) {
                    _freeSpinsParticles[_i].enableEmission = true;
                    _freeSpinsParticles[_i].Play(true);
                }
            }

            for (var _i = 0; _i < _vfxMeshes.Length; _i++)
            {
                var _mat = _vfxMeshes[_i].material;
                // The cached startup tint is written back first, because a previous switch-off
                // tweened the alpha to 0 on this same material.
                var color = _vfxMeshTints[_i];
                _mat.SetColor("_GlobalTint", color);
                var targetColor = new Color(color.r, color.g, color.b, 0f);
                // From() turns this into a fade-in: each tint animates from its original color at
                // alpha 0 up to the value it had at startup.
                _mat.DOColor(targetColor, "_GlobalTint", 0.3f).From();
            }

            if (_tweenReelBackground)
            {
                SetReelsBackground(true);
            }
        }
        else
        {
            if (_usednormalBgPieces != null)
            {
                for(int _i = 0, _c = _usednormalBgPieces.Length; _i < _c; _i++)
                {
                    var _piece = _usednormalBgPieces[_i];
                    if (_piece == null) continue;
                    // Each piece is re-enabled, forced to alpha 0 and faded to full over
                    // _outTransitionTime, so it fades in whether or not it had finished fading
                    // out.
                    FCUtils.SafeSetStatus(_piece, true);
                    var color = _piece.color;
                    color.a = 0f;
                    _piece.color = color;
                    _piece.DOFade(1f, _outTransitionTime);
                }
            }
            
            // The two delayed calls run independently. With _vfxDisableDelay 1 and
            // _outTransitionTime 0.5, the free-spins objects are hidden half a second before
            // emission stops and the tint fade begins.
            HelperMethods.CallAfterDelay(() =>
            {           
                if (_freeSpinsParticles != null)
                {
                    for (int _i = 0, _c = _freeSpinsParticles.Length; _i < _c; _i++) {
                        // Only emission is turned off, so particles already alive are not cleared
                        // here.
                        _freeSpinsParticles[_i].enableEmission = false;
                    }
                }

                if (_vfxMeshes != null)
                {
                    for (var _i = 0; _i < _vfxMeshes.Length; _i++)
                    {
                        var _mat = _vfxMeshes[_i].material;
                        var color = _mat.GetColor("_GlobalTint");
                        var targetColor = new Color(color.r, color.g, color.b, 0f);
                        _mat.DOColor(targetColor, "_GlobalTint", 0.3f);
                    }
                }

                if (_tweenReelBackground)
                {
                    SetReelsBackground(false);
                }
            }, _vfxDisableDelay, true);

            // Once the sprite fade-in has had _outTransitionTime, the free-spins objects are
            // hidden and both normal objects are shown, including _normalParent when it was never
            // hidden.
            HelperMethods.CallAfterDelay(() =>
            {                
                FCUtils.SafeSetStatus(_freeSpinsBg, false);
                FCUtils.SafeSetStatus(_freeSpinsVfxParent, false);                
                FCUtils.SafeSetStatus(_normalVfxParent, true);
                FCUtils.SafeSetStatus(_normalParent, true);
            }, _outTransitionTime, true);
        }
    }

    private void SetReelsBackground(bool val)
    {
        // Only reels that are ReelController2D and have a scrolling background are switched; other
        // reels are skipped. This component's instance ID is passed along with the state.
        for (int i = 0; i < ReelManagerView.instance._NumReels; i++)
        {
            var _reelController = ReelManagerView.instance.GetReel(i);
            var _reelController2D = _reelController as ReelController2D;
            if (_reelController2D != null && _reelController2D._scrollingBg != null)
            {
                _reelController2D._scrollingBg.SetFreeSpins(val, 0.3f, GetInstanceID());
            }
        }
    }    
}
