/*
 * Runs the transition from the lobby's theme selector into a slot machine, and defines the lobby
 * card data and card views it uses. MobiusLoadingAnimation lifts the chosen tile's animation root
 * onto its own card root and fades in. When told the machine has loaded, it waits for pending
 * unloads, fades out and hands the animation root back in Cleanup. ParticlesLoadingAnimation
 * instead waits for a sprite tween before running the unload callback. SlotMachineLobbyConfig
 * resolves a theme's tags from tuning data, then lobby overrides, then serialized values, while
 * ThemeSelectorCard loads and places a jackpot counter asynchronously. ThemeSelectorCardBorder and
 * ThemeSelectorCardObs switch a card between normal, faded or grayed, and unlock looks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MobiusLoadingAnimation : ThemeSelectorAnimation
{
    public RectTransform _loadingBar;

    public TextMeshProUGUI _loadingPercent;

    public TextMeshProUGUI _infoText;

    public Transform _lobbyCardRoot;

    public TextBoxProxy _loadingText;

    public CanvasGroup _canvasGroup;

    /// <summary>
    /// Tile whose animation root is borrowed in PlayAnimation and returned in Cleanup; its theme
    /// also supplies the loading-time lookups.
    /// </summary>
    private UITileNew _tile;

    /// <summary>
    /// Download percentage written by UpdateDownloadStatus; ProgressBarCor treats any value below
    /// 100 as a download still running.
    /// </summary>
    private int _downloadStatus;

    private bool _needToDownloadTheme;

    /// <summary>
    /// Bar width at full progress; the bar's sizeDelta.x is this value times the progress fraction.
    /// </summary>
    private float _progressBarFillMax;

    /// <summary>
    /// Seconds elapsed in the timed phase of ProgressBarCor; OnMachineLoad passes it to
    /// StoreLoadingTime.
    /// </summary>
    private float _currentLoadingTime;

    private void Awake()
    {
        // Stores this object in the base class's static _runningInstance, so a newer instance
        // replaces an older one there.
        ThemeSelectorAnimation._runningInstance = this;
    }

    /// <summary>
    /// Animates the bar in two phases. While a theme download runs, the status maps onto the first
    /// half: status 60 gives 60 / 200 = 0.3, shown as 30%. The timed phase then moves toward the
    /// GetLoadingTime estimate, capped at 0.9 of it; with a download it is remapped into 0.5–1, so
    /// it tops out at Lerp(0.5, 1, 0.9) = 0.95 (95%), and at 90% without one. The loop ends once
    /// elapsed time passes the estimate.
    /// </summary>
    private IEnumerator ProgressBarCor()
    {
        if (this._needToDownloadTheme)
        {
            while (this._downloadStatus < 100)
            {
                // Dividing by a float literal avoids integer division, which would give 0 for
                // every status below 200.
                float progress = this._downloadStatus / 200f;
                float width = progress * this._progressBarFillMax;
                this._loadingBar.sizeDelta = new Vector2(width, this._loadingBar.sizeDelta.y);
                // The ratio is scaled to 0–100 and formatted as a whole-number percentage.
                this._loadingPercent.text = (progress * 100f).ToString("N0") + "%";
                yield return null;
            }
        }
        float timeEstimate = this.GetLoadingTime(this._tile._theme);
        this._currentLoadingTime = 0f;
        while (this._currentLoadingTime <= timeEstimate)
        {
            float progress = Mathf.Min(0.9f, this._currentLoadingTime / timeEstimate);
            float width = 0f;
            if (this._needToDownloadTheme)
            {
                progress = Mathf.Lerp(0.5f, 1f, progress);
            }
            width = progress * this._progressBarFillMax;
            this._loadingBar.sizeDelta = new Vector2(width, this._loadingBar.sizeDelta.y);
            this._loadingPercent.text = (progress * 100f).ToString("N0") + "%";
            this._currentLoadingTime += Time.deltaTime;
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Cycles hint strings with no exit: each pass swaps in a new hint, fades it in over 0.2 s,
    /// holds for 2 s and starts a 0.2 s fade-out before looping. It runs until stopped, for example
    /// by StopAllCoroutines in OnMachineLoad.
    /// </summary>
    private IEnumerator LoadingTextCor()
    {
        for (; ; )
        {
            this._loadingText.text = UiManager.instance._hintManager.GetHintString();
            DG.Tweening.FCShortcutExtensions.DOFade(this._loadingText, 1f, 0.2f);
            yield return new WaitForSeconds(2f);
            DG.Tweening.FCShortcutExtensions.DOFade(this._loadingText, 0f, 0.2f);
        }
    }

    /// <summary>
    /// Moves the selected tile's card art into the loading screen. Each null check only logs an
    /// error and does not return, so the following lines still run. After a 0.2 s delay the canvas
    /// group fades in over 0.15 s and then hides the lobby bottom bar. The animation root is
    /// reparented with its world position kept, then slides to local (0, 40, 0) over 0.2 s.
    /// </summary>
    public override void PlayAnimation(Transform newCard, SlotMachineLobbyConfig config)
    {
        base.PlayAnimation(newCard, config);
        this._tile = newCard.GetComponent<UITileNew>();
        if (this._tile == null)
        {
            FC.Debug.LogError("MobiusLoadingAnimation.PlayAnimation: _tile is null", null);
        }
        if (this._canvasGroup == null)
        {
            FC.Debug.LogError("MobiusLoadingAnimation.PlayAnimation: _canvasGroup is null", null);
        }
        if (UiManager.instance == null)
        {
            FC.Debug.LogError("MobiusLoadingAnimation.PlayAnimation: UiManager.instance is null", null);
        }
        DG.Tweening.TweenSettingsExtensions.OnComplete<Tweener>(DG.Tweening.TweenSettingsExtensions.SetDelay<Tweener>(DG.Tweening.ShortcutExtensions46.DOFade(this._canvasGroup, 1f, 0.15f), 0.2f), delegate
        {
            UiManager.instance.HideLobbyBottomBar(true);
        });
        if (this._lobbyCardRoot == null)
        {
            FC.Debug.LogError("MobiusLoadingAnimation.PlayAnimation: _lobbyCardRoot is null", null);
        }
        this._lobbyCardRoot.localScale = this._tile._t.localScale;
        if (this._tile._lobbyCard == null)
        {
            FC.Debug.LogError("MobiusLoadingAnimation.PlayAnimation: _tile._lobbyCard is null", null);
        }
        // Marks the lobby card as shown in the loading screen; Cleanup clears the flag again.
        this._tile._lobbyCard._inLoadingScreen = true;
        if (this._tile._animationRoot == null)
        {
            FC.Debug.LogError("MobiusLoadingAnimation.PlayAnimation: _tile._animationRoot is null", null);
        }
        this._tile._animationRoot.SetParent(this._lobbyCardRoot, true);
        DG.Tweening.ShortcutExtensions.DOLocalMove(this._tile._animationRoot, new Vector3(0f, 40f, 0f), 0.2f, false);
        if (this._loadingText == null)
        {
            FC.Debug.LogError("MobiusLoadingAnimation.PlayAnimation: _loadingText is null", null);
        }
        if (UiManager.instance._hintManager == null)
        {
            FC.Debug.LogError("MobiusLoadingAnimation.PlayAnimation: UiManager.instance._hintManager is null", null);
        }
        this._loadingText.text = UiManager.instance._hintManager.GetHintString();
    }

    /// <summary>
    /// Stops every coroutine on this object, the progress and hint loops included. It then records
    /// the elapsed loading time keyed by the theme's _DlSlot flag, runs the lobby-unload callback
    /// and passes the same callback to the base handler.
    /// </summary>
    public override void OnMachineLoad(Action unloadLobbyCb)
    {
        base.StopAllCoroutines();
        this.StoreLoadingTime(this._tile._theme._DlSlot, this._currentLoadingTime);
        if (unloadLobbyCb != null)
        {
            unloadLobbyCb();
        }
        base.OnMachineLoad(unloadLobbyCb);
    }

    public override void StopAnimation()
    {
        base.StopAnimation();
    }

    /// <summary>
    /// Clears the inherited _loaded flag after the base call and defers the fade-out until pending
    /// unloads finish.
    /// </summary>
    public override void OnMachineAfterDoneLoading(Action onDoneCb)
    {
        base.OnMachineAfterDoneLoading(onDoneCb);
        this._loaded = false;
        base.StartCoroutine(this.OnMachineAfterDoneLoadingCor(onDoneCb));
    }

    /// <summary>
    /// Polls one frame at a time until DownloadRequest._unloadRefCount drops to 0, logging the
    /// count on every 60th frame; a count of 0 or less on entry skips the wait. It then fades the
    /// slot machine loading screen and this canvas group out over 0.5 s, and runs Cleanup when the
    /// canvas fade completes.
    /// </summary>
    private IEnumerator OnMachineAfterDoneLoadingCor(Action onDoneCb)
    {
        while (DownloadRequest._unloadRefCount > 0)
        {
            // Yielding an integer just resumes on the next frame.
            yield return 1;
            if (Time.frameCount % 60 == 0)
            {
                FC.Debug.Log("MobiusLoadingAnimation.OnMachineAfterDoneLoadingCor: waiting for DownloadRequest._unloadRefCount: " + DownloadRequest._unloadRefCount);
            }
        }
        FC.Debug.Log("MobiusLoadingAnimation.OnMachineAfterDoneLoadingCor: dropping loading screen");
        UiManager.instance.OnFadeSlotMachineLoadingScreen(0.5f);
        DG.Tweening.TweenSettingsExtensions.OnComplete<Tweener>(DG.Tweening.ShortcutExtensions46.DOFade(this._canvasGroup, 0f, 0.5f), delegate
        {
            this.Cleanup(onDoneCb);
        });
    }

    /// <summary>
    /// Returns the borrowed animation root to the tile at zero anchored position, clears the
    /// loading flag and the tile, destroys this loading screen, unloads assets and finally calls
    /// cb. The Unity null check on this skips all of it, callback included, if the object is
    /// already destroyed. Destroy takes effect at the end of the frame, so the lines after it still
    /// run.
    /// </summary>
    public void Cleanup(Action cb)
    {
        if (this != null && base.gameObject != null)
        {
            if (this._tile != null)
            {
                this._tile._animationRoot.SetParent(this._tile._t);
                this._tile._animationRoot.anchoredPosition = Vector2.zero;
                this._tile._lobbyCard._inLoadingScreen = false;
                this._tile.ClearTile(false, true);
            }
            UnityEngine.Object.Destroy(base.gameObject);
            UiManager.instance.UnloadAssets(0f, true);
            if (cb != null)
            {
                cb();
            }
        }
    }

    /// <summary>
    /// Sets the percentage read by ProgressBarCor; a value of 100 or more ends its download phase.
    /// </summary>
    private void UpdateDownloadStatus(int status)
    {
        this._downloadStatus = status;
    }
}

public class ParticlesLoadingAnimation : ThemeSelectorAnimation
{
    public ParticleSystem _particles;

    public SpriteRenderer _sprite;

    private bool _animationComplete;

    /// <summary>
    /// Places the effect at a fixed world position. When a sprite is assigned, it fades the sprite
    /// to white over 1.3 s after a 0.5 s delay and sets _animationComplete when done. The tween
    /// carries the id "pla" so StopAnimation can kill it.
    /// </summary>
    public override void PlayAnimation(Transform newCard, SlotMachineLobbyConfig config)
    {
        base.transform.position = new Vector3(512f, 386f, -100f);
        this._animationComplete = false;
        if (this._sprite != null)
        {
            DG.Tweening.TweenSettingsExtensions.OnComplete<Tweener>(DG.Tweening.TweenSettingsExtensions.SetId<Tweener>(DG.Tweening.TweenSettingsExtensions.SetDelay<Tweener>(DG.Tweening.ShortcutExtensions43.DOColor(this._sprite, Color.white, 1.3f), 0.5f), "pla"), delegate
            {
                this._animationComplete = true;
            });
        }
    }

    /// <summary>
    /// Kills the "pla" tween without completing it, so its OnComplete does not set
    /// _animationComplete. The sprite is detached first, so destroying this GameObject does not
    /// take the sprite with it, and the sprite is destroyed 0.1 s later instead.
    /// </summary>
    public override void StopAnimation()
    {
        DG.Tweening.DOTween.Kill("pla", false);
        this._sprite.transform.parent = null;
        HelperMethods.CallAfterDelay(delegate
        {
            if (this._sprite != null)
            {
                UnityEngine.Object.Destroy(this._sprite.gameObject);
            }
        }, 0.1f, false);
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// Does not call the base handler; the unload callback runs only after the sprite tween has
    /// finished.
    /// </summary>
    public override void OnMachineLoad(Action unloadLobbyCb)
    {
        base.StartCoroutine(this.OnMachineLoadCor(unloadLobbyCb));
    }

    /// <summary>
    /// Checks once per frame; if the tween never completes, the callback is never called.
    /// </summary>
    private IEnumerator OnMachineLoadCor(Action unloadLobbyCb)
    {
        while (!this._animationComplete)
        {
            yield return 1;
        }
        if (unloadLobbyCb != null)
        {
            unloadLobbyCb();
        }
        yield break;
    }
}

/// <summary>
/// Per-theme lobby settings whose tag properties let runtime data override the tags set in the
/// inspector.
/// </summary>
public class SlotMachineLobbyConfig : MonoBehaviour
{
    public string _shortName = string.Empty;

    public int _sortOrder;

    public string _id;

    public string _name;

    [Multiline]
    public string _infoText;

    [SerializeField]
    private ThemeSelectorTags.TagType _tagType;

    [SerializeField]
    private ThemeSelectorTags.TagType _secondaryTagType;

    /// <summary>
    /// Runtime-only tag that, when not None, takes precedence over every other secondary tag
    /// source; NonSerialized keeps it out of saved data.
    /// </summary>
    [NonSerialized]
    public ThemeSelectorTags.TagType _priorityTag;

    [SerializeField]
    private bool _dlSlot;

    [SerializeField]
    private bool _dlLobby;

    public bool _forceNoJackpot;

    public bool _dontShowInLobby;

    public string _overrideThemeId;

    public bool _supportsSuperWidescreen;

    /// <summary>
    /// Exposes the serialized _dlSlot; MobiusLoadingAnimation uses it as the key for
    /// StoreLoadingTime.
    /// </summary>
    public bool _DlSlot
    {
        get
        {
            return this._dlSlot;
        }
        set
        {
            this._dlSlot = value;
        }
    }

    public bool _DlLobby
    {
        get
        {
            return this._dlLobby;
        }
        set
        {
            this._dlLobby = value;
        }
    }

    /// <summary>
    /// Resolves the primary tag in this order: the tuning-data override (only once tuning data is
    /// downloaded), the lobby override, then the serialized value. Outside play mode only the
    /// serialized value is used. Overrides are looked up by _id; TryGetValue leaves the entry null
    /// for a missing id, which falls through to the next source.
    /// </summary>
    public ThemeSelectorTags.TagType _TagType
    {
        get
        {
            if (Application.isPlaying)
            {
                if (TuningDataManager.instance._tuningDataDownloaded && TuningDataManager._data._overrideThemeTags != null)
                {
                    ThemeTagData themeTagData;
                    TuningDataManager._data._overrideThemeTags.TryGetValue(this._id, out themeTagData);
                    if (themeTagData != null)
                    {
                        return (ThemeSelectorTags.TagType)themeTagData._primaryTag;
                    }
                }
                if (UILobby.instance._themeTagOverrides != null)
                {
                    ThemeTagData themeTagData2;
                    UILobby.instance._themeTagOverrides.TryGetValue(this._id, out themeTagData2);
                    if (themeTagData2 != null)
                    {
                        return (ThemeSelectorTags.TagType)themeTagData2._primaryTag;
                    }
                }
                return this._tagType;
            }
            return this._tagType;
        }
    }

    /// <summary>
    /// Uses the same order for the secondary tag, with _priorityTag checked first when it is not
    /// None, and has no Application.isPlaying check. Example: with _priorityTag None and a tuning
    /// entry for _id, that entry's _secondaryTag is returned.
    /// </summary>
    public ThemeSelectorTags.TagType _SecondaryTagType
    {
        get
        {
            if (this._priorityTag != ThemeSelectorTags.TagType.None)
            {
                return this._priorityTag;
            }
            if (TuningDataManager.instance._tuningDataDownloaded && TuningDataManager._data._overrideThemeTags != null)
            {
                ThemeTagData themeTagData;
                TuningDataManager._data._overrideThemeTags.TryGetValue(this._id, out themeTagData);
                if (themeTagData != null)
                {
                    return (ThemeSelectorTags.TagType)themeTagData._secondaryTag;
                }
            }
            if (UILobby.instance._themeTagOverrides != null)
            {
                ThemeTagData themeTagData2;
                UILobby.instance._themeTagOverrides.TryGetValue(this._id, out themeTagData2);
                if (themeTagData2 != null)
                {
                    return (ThemeSelectorTags.TagType)themeTagData2._secondaryTag;
                }
            }
            return this._secondaryTagType;
        }
    }
}

public class ThemeSelectorArt : MonoBehaviour
{
    public Transform _borderPrefab;

    public Transform _lockedBorderPrefab;

    public Transform _cardPrefab;
}

[ExecuteInEditMode]
public class ThemeSelectorCard : MonoBehaviour
{
    public GameObject _unlockPrefab;

    public FCSymbolMask _mask;

    public Transform _animationRoot;

    public Image _lobbyCardSprite;

    public Transform _border;

    public SkeletonAnimation _progressiveDisplay;

    public bool _useCustomTagPos;

    public float _counterSpawnY;

    public Transform _topSign;

    public float _topSignY;

    public float _topSignProgressiveY;

    public GameObject _normalDisplay;

    public string _tagLine;

    public GameObject _nameText;

    public Transform _tradeMark;

    /// <summary>
    /// Set by MobiusLoadingAnimation while the card's art is in the loading screen, and cleared in
    /// its Cleanup.
    /// </summary>
    public bool _inLoadingScreen;

    /// <summary>
    /// Jackpot counter created by SetupCounter; this card destroys its GameObject in OnDestroy.
    /// </summary>
    private JackpotCounter _counter;

    /// <summary>
    /// Pending counter load; while non-null it blocks a second SetupCounter request.
    /// </summary>
    private GameObjectLoadingRequest _progressiveCounterLoadingRq;

    private void OnDestroy()
    {
        if (this._counter != null && this._counter.gameObject != null)
        {
            UnityEngine.Object.Destroy(this._counter.gameObject);
        }
    }

    /// <summary>
    /// Switches the card between normal and progressive display. A non-empty keyOverride or a
    /// progressive tournament makes the card progressive and loads a counter, while
    /// showCounterOverride only shows the progressive display. Example: with pt null, keyOverride
    /// empty and showCounterOverride true, the progressive display and top-sign height are shown
    /// but no counter is loaded.
    /// </summary>
    public void SetProgressive(UITileNew tile, Tournament pt, bool showCounterOverride = false, Action<JackpotCounter> cb = null, string keyOverride = "", double amountOverride = -1.0)
    {
        bool isProgressive = !string.IsNullOrEmpty(keyOverride) || (pt != null && pt.IsProgressiveTournament());
        bool showCounter = showCounterOverride || isProgressive;
        if (this._progressiveDisplay != null)
        {
            if (this._normalDisplay != null)
            {
                this._normalDisplay.SetActive(!showCounter);
            }
            this._progressiveDisplay.gameObject.SetActive(showCounter);
            this._progressiveDisplay.enabled = showCounter;
        }
        if (this._topSign != null)
        {
            Vector3 localPosition = this._topSign.localPosition;
            localPosition.y = ((!showCounter) ? this._topSignY : this._topSignProgressiveY);
            this._topSign.localPosition = localPosition;
        }
        if (isProgressive)
        {
            // keyOverride wins over the tournament's key; pt.key is read only when keyOverride is
            // empty, and then isProgressive implies pt is non-null.
            this.SetupCounter(tile, (!string.IsNullOrEmpty(keyOverride)) ? keyOverride : pt.key, cb, amountOverride);
        }
    }

    /// <summary>
    /// Requests the counter prefab named by the footprint setting at most once per card. It returns
    /// if a counter exists, a load is pending or the prefab name is empty. The load callback
    /// parents and positions the counter, registers it with JackpotCounterManager under key and
    /// passes it to cb.
    /// </summary>
    private void SetupCounter(UITileNew tile, string key, Action<JackpotCounter> cb = null, double amountOverride = -1.0)
    {
        if (this._counter != null || this._progressiveCounterLoadingRq != null)
        {
            return;
        }
        if (string.IsNullOrEmpty(GameSettings.instance._footprint.lobbyProggressiveCounter))
        {
            return;
        }
        // The final lambda passed to the loader returns false once this card, its transform or its
        // GameObject has been destroyed.
        this._progressiveCounterLoadingRq = AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.lobbyProggressiveCounter, true, delegate(GameObject go)
        {
            this._progressiveCounterLoadingRq = null;
            // A failed load leaves both fields null, so a later call can request the counter
            // again.
            if (go == null)
            {
                return;
            }
            this._counter = go.GetComponent<JackpotCounter>();
            // Under the progressive display the counter sits at _counterSpawnY with z -10.
            // Otherwise it uses the global tag position unless _useCustomTagPos is set, and the
            // Vector2 assignment leaves z at 0.
            if (this._progressiveDisplay != null)
            {
                this._counter.transform.SetParent(this._progressiveDisplay.transform, false);
                this._counter.transform.localPosition = new Vector3(0f, this._counterSpawnY, -10f);
            }
            else
            {
                this._counter.transform.SetParent(base.transform, false);
                this._counter.transform.localPosition = ((!this._useCustomTagPos) ? GameSettings.instance._lobby._tagPos : new Vector2(0f, this._counterSpawnY));
            }
            if (tile != null)
            {
                Vector3 offset = Vector3.zero;
                LobbyCardSettings lobbyCardSettings = GameSettings.instance.GetLobbyCardSettings(tile._theme._id);
                // Tall-style cards move the counter down by 268 units on top of whichever position
                // was set above.
                if (lobbyCardSettings != null && lobbyCardSettings._style == ThemeSelectorCardViewSwitcher.Style.Tall)
                {
                    offset.y = -268f;
                }
                this._counter.transform.localPosition += offset;
            }
            // A counter with no parent is destroyed and never registered or handed to cb.
            if (this._counter.transform.parent == null)
            {
                UnityEngine.Object.Destroy(this._counter.gameObject);
                return;
            }
            JackpotCounterManager.instance.SetCounter(key, this._counter, amountOverride);
            if (cb != null)
            {
                cb(this._counter);
            }
        }, (UnityEngine.Object asset) => !(this == null) && !(base.transform == null) && !(base.gameObject == null), true);
    }
}

/// <summary>
/// Greys out or restores a card border made of sprite parts. Awake records each renderer's starting
/// color. Fade disables the animators and applies _fadedColor, and Restore puts back the recorded
/// colors and re-enables the animators. Restore leaves any part with no renderer or no stored color
/// unchanged.
/// </summary>
[ExecuteInEditMode]
public class ThemeSelectorCardBorder : MonoBehaviour
{
    [Serializable]
    public class BorderPart
    {
        public SpriteRenderer _renderer;

        public Animator _animator;

        [HideInInspector]
        public Color _color;

        /// <summary>
        /// True once Awake has captured _color, so Restore never applies a color that was never
        /// recorded.
        /// </summary>
        [HideInInspector]
        public bool _hasColorStored;
    }

    public ThemeSelectorCardBorder.BorderPart[] _parts;

    public Color _fadedColor = new Color(0.38431373f, 0.38431373f, 0.38431373f, 0.53333336f);

    private void Awake()
    {
        ThemeSelectorCardBorder.BorderPart[] parts = this._parts;
        for (int i = 0; i < parts.Length; i++)
        {
            ThemeSelectorCardBorder.BorderPart borderPart = parts[i];
            if (borderPart._renderer != null)
            {
                borderPart._color = borderPart._renderer.color;
                borderPart._hasColorStored = true;
            }
        }
    }

    public void Fade()
    {
        ThemeSelectorCardBorder.BorderPart[] parts = this._parts;
        for (int i = 0; i < parts.Length; i++)
        {
            ThemeSelectorCardBorder.BorderPart borderPart = parts[i];
            if (borderPart._animator != null)
            {
                borderPart._animator.enabled = false;
            }
            if (borderPart._renderer != null)
            {
                borderPart._renderer.color = this._fadedColor;
            }
        }
    }

    public void Restore()
    {
        ThemeSelectorCardBorder.BorderPart[] parts = this._parts;
        for (int i = 0; i < parts.Length; i++)
        {
            ThemeSelectorCardBorder.BorderPart borderPart = parts[i];
            if (borderPart._renderer != null && borderPart._hasColorStored)
            {
                borderPart._renderer.color = borderPart._color;
            }
            if (borderPart._animator != null)
            {
                borderPart._animator.enabled = true;
            }
        }
    }
}

public class ThemeSelectorCardExtraData : MonoBehaviour
{
    public Sprite _title;

    public bool _titleRotatedInAtlas;

    public Sprite _icon;

    public bool _iconRotatedInAtlas;

    public string _description;

    public Sprite _icon2;

    public bool _icon2RotatedInAtlas;

    public string _description2;

    public Color _borderColor;

    public Sprite _bgCorner;

    public Sprite _bgFade;

    public Sprite _bg;

    public Transform _themeSpecificObject;

    public Vector3 _customScale = Vector3.one;
}

/// <summary>
/// Keeps three alternative visuals for one card (live animation, grayed copy and unlock animation)
/// and shows at most one of them through DisableAllExcept.
/// </summary>
[ExecuteInEditMode]
public class ThemeSelectorCardObs : MonoBehaviour
{
    public Transform _unlockAnimationPrefab;

    public Transform _animationPrefab;

    public Transform _borderPrefab;

    public int _rotatorIndex;

    public int _rotatorTotal;

    public Transform _animation;

    private Transform _grayedAnimation;

    private Transform _unlockAnimation;

    /// <summary>
    /// Holds the grayed, live and unlock transforms in that order; entries can be null and are
    /// skipped.
    /// </summary>
    private List<Transform> _allAnimations;

    public bool _isAnimating;

    private ThemeSelectorCardRotator _rotator;

    public FCSymbolMask _mask { get; private set; }

    /// <summary>
    /// In play mode, builds whatever is missing. It instantiates the live animation from its prefab
    /// and adds a rotator to the card's animation root, instantiates the unlock animation hidden
    /// and clones the live animation into a grayed copy. The list is filled in edit mode too, from
    /// whatever fields are set.
    /// </summary>
    private void Awake()
    {
        this._allAnimations = new List<Transform>();
        if (Application.isPlaying)
        {
            if (this._animation == null && this._animationPrefab != null)
            {
                this._animation = FCUtils.InstantiateAsChild(this._animationPrefab, base.transform, true);
                ThemeSelectorCard card = this._animation.GetComponent<ThemeSelectorCard>();
                if (card != null)
                {
                    this._mask = card._mask;
                    // The rotator starts at _rotatorIndex, and ResetRotator puts it back there.
                    this._rotator = card._animationRoot.gameObject.AddComponent<ThemeSelectorCardRotator>();
                    this._rotator._index = this._rotatorIndex;
                    this._rotator.FillArrays(card.gameObject);
                }
            }
            if (this._unlockAnimation == null && this._unlockAnimationPrefab != null)
            {
                this._unlockAnimation = FCUtils.InstantiateAsChild(this._unlockAnimationPrefab, base.transform, true);
                this._unlockAnimation.gameObject.SetActive(false);
            }
            if (this._grayedAnimation == null)
            {
                // Comes after the live-animation setup because CreateGrayed clones _animation and
                // does nothing when it is null.
                this.CreateGrayed();
            }
        }
        this._allAnimations.Add(this._grayedAnimation);
        this._allAnimations.Add(this._animation);
        this._allAnimations.Add(this._unlockAnimation);
    }

    public void ResetRotator()
    {
        if (this._rotator != null)
        {
            this._rotator._index = this._rotatorIndex;
        }
    }

    /// <summary>
    /// Shows the grayed copy, marks the card as not animating and resets the rotator's state.
    /// </summary>
    public void MakeGrayed()
    {
        this._isAnimating = false;
        this.DisableAllExcept(this._grayedAnimation);
        if (this._rotator != null)
        {
            this._rotator.ResetState();
        }
    }

    public void MakeAnimated()
    {
        this._isAnimating = true;
        this.DisableAllExcept(this._animation);
    }

    /// <summary>
    /// Hides the mask, shows the unlock animation and gives the first symbol mask under it the
    /// unique id (3, 3).
    /// </summary>
    public void MakeUnlock()
    {
        if (this._mask != null)
        {
            this._mask.gameObject.SetActive(false);
        }
        this.DisableAllExcept(this._unlockAnimation);
        FCSymbolMask componentInChildren = this._unlockAnimation.GetComponentInChildren<FCSymbolMask>();
        if (componentInChildren != null)
        {
            componentInChildren.SetUniqueId(3, 3);
        }
    }

    /// <summary>
    /// Activates anim first, then deactivates every other non-null entry; passing null hides all of
    /// them.
    /// </summary>
    private void DisableAllExcept(Transform anim)
    {
        if (anim != null)
        {
            anim.gameObject.SetActive(true);
        }
        for (int i = 0; i < this._allAnimations.Count; i++)
        {
            if (!(this._allAnimations[i] == anim) && this._allAnimations[i] != null)
            {
                this._allAnimations[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds a frozen copy of the live animation. The clone loses its rotator, its delayed
    /// activation, every particle GameObject and every sprite-mask GameObject, and its Spine
    /// skeletons are stopped with timeScale 0 and tinted through a vertex color override. It is
    /// placed at the local origin and left inactive.
    /// </summary>
    private void CreateGrayed()
    {
        UITools.SetLayer(base.gameObject, LayerMask.NameToLayer(Layers.ui));
        if (this._animation != null)
        {
            // Instantiate copies the whole hierarchy, so each removal below affects only the
            // clone.
            Transform transform = UnityEngine.Object.Instantiate<Transform>(this._animation);
            if (transform != null)
            {
                transform.name = "grayed";
                transform.SetParent(base.transform, false);
                transform.localPosition = Vector3.zero;
                UnityEngine.Object.Destroy(transform.GetComponentInChildren<ThemeSelectorCardRotator>());
                UnityEngine.Object.Destroy(transform.GetComponentInChildren<DelayedActivation>());
                ParticleSystem[] componentsInChildren = transform.GetComponentsInChildren<ParticleSystem>(true);
                foreach (ParticleSystem particleSystem in componentsInChildren)
                {
                    if (particleSystem != null)
                    {
                        // DestroyImmediate removes the particle objects at once, whereas the
                        // Destroy calls take effect only at the end of the frame.
                        UnityEngine.Object.DestroyImmediate(particleSystem.gameObject);
                    }
                }
                SkeletonAnimation[] componentsInChildren2 = transform.GetComponentsInChildren<SkeletonAnimation>(true);
                foreach (SkeletonAnimation skeletonAnimation in componentsInChildren2)
                {
                    skeletonAnimation.timeScale = 0f;
                    skeletonAnimation.overrideVertexColor = true;
                    skeletonAnimation.vertexColor = new Color(0.3f, 0.3f, 0.3f, 0.7f);
                }
                SpriteMask[] componentsInChildren3 = transform.GetComponentsInChildren<SpriteMask>(true);
                foreach (SpriteMask spriteMask in componentsInChildren3)
                {
                    if (spriteMask != null)
                    {
                        UnityEngine.Object.Destroy(spriteMask.gameObject);
                    }
                }
                this._grayedAnimation = transform;
                this._grayedAnimation.gameObject.SetActive(false);
            }
        }
    }
}
