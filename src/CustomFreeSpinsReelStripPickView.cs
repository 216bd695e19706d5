/*
 * Runs the pick-a-symbol presentation when a spin triggers this free spins feature, registered as
 * a blocking reels-stop coroutine only in the old flow. It asks the model for the picked symbol,
 * lays a pick button over each scatter of the first free spins payline, darkens the reels and
 * waits for a click. It then reveals the picked symbol on the clicked button and random other
 * symbols on the rest, and waits until the results window is destroyed. On window close the reels
 * take the picked symbol as a temporary symbol and the free spins background comes on. The
 * background and music are reset at the end of the spin after free spins end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CustomFreeSpinsReelStripPickView : CustomMechanicsView
{

    [Header("Linked Prefabs")]
    public CustomFreeSpinsReelStripPickButton _buttonPrefab;
    public CustomFreeSpinsPickResultsWindow _window;
    [SerializeField] private GameObject _blackCanvasPrefab;

    [Header("Sounds")]
    public FCSoundClip _triggerSound;
    public FCSoundClip _pickSound;
    public FCSoundClip _transitionSound;
    public FCMusicClip _chimeLoop;
    public FCMusicClip _freeSpinsMusic;
    public float _symbolSoundDelay;

    /// <summary>
    /// After one occurrence of the picked symbol is removed, this needs at least as many entries as
    /// there are unpicked buttons, because each unpicked button takes a distinct random entry.
    /// </summary>
    public SymbolValue[] _notPickedSymbols;

    /// <summary>
    /// Holds every spawned button until a click, then only the unpicked ones.
    /// </summary>
    private List<CustomFreeSpinsReelStripPickButton> _activeButtons;
    /// <summary>
    /// Null until a click; the coroutine polls it to wait for the player's pick.
    /// </summary>
    private CustomFreeSpinsReelStripPickButton _clickedButton;
    private SlotMachine _slotMachine;
    private SlotMachineModel _smModel;
    private CustomFreeSpinsReelStripPick _model;
    private SymbolValue _pickedSymbol;
    private DarkSymbolsWhenNotInPaylines _dark;
    /// <summary>
    /// True only after the delayed background switch in OnResultsWindowClose has run, so the
    /// end-of-spin reset is skipped when the free spins background was never shown.
    /// </summary>
    private bool _fsBackgroundOn;
    private bool _useNewFlow;
    /// <summary>
    /// Set when free spins end and cleared at the start of the next blocking check, so the
    /// background is reset only at the end of that spin.
    /// </summary>
    private bool _hideBackgroundThisSpin;

    #region init and base functions

    protected override void Init()
    {
        _slotMachine = SlotMachine.instance;
        _smModel = SlotMachine.instance._model;
        _model = _smModel.GetCustomMechanics<CustomFreeSpinsReelStripPick>();

        if (Core.Exists<SlotMachineFlow>())
        {
            _useNewFlow = true;
        }

        if (!_useNewFlow)
        {
            // The new flow does not register this coroutine, so the pick presentation runs only in
            // the old flow.
            _slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);
        }

        _slotMachine.OnEndOfSpinSequenceDone += OnEndOfSpin;
        _slotMachine.OnEndFreeSpins += OnEndFreeSpins;

        _activeButtons = new List<CustomFreeSpinsReelStripPickButton>();
        _dark = GetComponent<DarkSymbolsWhenNotInPaylines>();
    }

    protected override void Unload()
    {
        if (!_useNewFlow)
        {
            _slotMachine.OnReelsStopBlocking.Remove(OnReelsStopBlocking);
        }
        _slotMachine.OnEndOfSpinSequenceDone -= OnEndOfSpin;
        _slotMachine.OnEndFreeSpins -= OnEndFreeSpins;
    }

    #endregion

    #region logic

    public IEnumerator OnReelsStopBlocking()
    {
        _hideBackgroundThisSpin = false;

        // The model draws the pick here, so the special strip it selects applies from the next
        // board generation onward.
        _pickedSymbol = _model.DeterminePickedSymbol();
        if (_pickedSymbol == SymbolValue.None)
        {
            yield break;
        }

        GameObject blackCanvas = null;
        if (_blackCanvasPrefab != null)
        {
            // The optional dimming canvas lives until the results window has finished showing.
            blackCanvas = Instantiate(_blackCanvasPrefab);
        }
       
        // Only the first free spins payline is used, and it supplies one button per scatter
        // position.
        PaylineResult scatterPayline = _smModel._currentSpinResultSummary._freeSpinsPaylines[0];
        for (int i = 0, n = scatterPayline._reelPositions.Length; i < n; i++)
        {
            SymbolPosition symbolPos = new SymbolPosition(scatterPayline._reelPositions[i], scatterPayline._symbolPositions[i]);
            ReelSymbol symbol = ReelManagerView.instance.GetVisibleSymbol(symbolPos);
            // Parented to the UI canvas and placed at the symbol's world position and lossy scale
            // so the button covers the scatter it replaces.
            Transform button = FCUtils.InstantiateAsChild(_buttonPrefab.transform, UiManager.instance._canvas.transform, true);

            button.position = symbol.GetPosition(false);   
            button.localScale = symbol.transform.lossyScale;
            CustomFreeSpinsReelStripPickButton pickButton = button.GetComponent<CustomFreeSpinsReelStripPickButton>();
            pickButton.OnButtonClicked += OnButtonClicked;
            _activeButtons.Add(pickButton);
            OffScreenCameras.instance.PlayAnimation(symbol, OffScreenCameras.AnimationSource.Special);
            // The reel symbol is hidden so only the button stands at that position.
            symbol.HideSymbol();
        }

        // Every active symbol on every reel is darkened, and OnResultsWindowClose later resets
        // them.
        for (int i = 0; i < ReelManagerView.instance._NumReels; i++)
        {
            ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(i, true);

            for (int s = 0, n = symbols.Length; s < n; s++)
            {
                if (symbols[s]._SymbolRoot.gameObject.activeSelf)
                {
                    _dark.DarkenSymbol(symbols[s]);
                }
            }
        }

        AudioPlayer.instance.PlaySoundEffect(_triggerSound, 0f, 1f, null, null, 0, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
        yield return new WaitForSeconds(0.5f);

        MusicController.instance.Play(_chimeLoop);

        // The prompt waits for the same _animTime the buttons need to become clickable, and it is
        // skipped if a pick has already been made.
        HelperMethods.CallAfterDelay(() =>
        {      
            if (_clickedButton == null)
            {
                InformationMessages.instance.ShowCustomMessage("Pick 1");
            }
        }, _buttonPrefab._animTime);

        while (_clickedButton == null)
        {
            yield return null;
        }

        MusicController.instance.Play(_freeSpinsMusic);
        InformationMessages.instance.ShowCustomMessage("Good Luck!");

        yield return new WaitForSeconds(0.5f);

        // For example, with 3 scatters, _notPickedSymbols {Mid7, Mid6, Mid5, Mid4} and Mid6
        // picked, the two unpicked buttons each get a distinct random choice from {Mid7, Mid5,
        // Mid4}.
        List<SymbolValue> otherSymbols = _notPickedSymbols.ToList();
        otherSymbols.Remove(_pickedSymbol);
        for (int i = 0, n = _activeButtons.Count; i < n; i++)
        {
            int randomIndex = UnityEngine.Random.Range(0, otherSymbols.Count);
            _activeButtons[i].ShowSymbol(otherSymbols[randomIndex]);
            otherSymbols.RemoveAt(randomIndex);
        }

        OffScreenCameras.instance.ResetForSpin();
        
        yield return new WaitForSeconds(1.8f);

        CustomFreeSpinsPickResultsWindow wnd = Instantiate(_window);
        wnd.OnClose += OnResultsWindowClose;
        // The window gets the free spins count and the clicked button's symbol transform.
        wnd.Fill(_smModel._currentSpinResultSummary._freeSpins, _clickedButton._symbol._t);

        AudioPlayer.instance.PlaySoundEffect(_transitionSound, 0f, 1f, null, null, 0, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

        CustomSizedSymbolsView sizedSymbolsView = _slotMachine.GetMechanicsView<CustomSizedSymbolsView>();
        // The machine must have a CustomSizedSymbolsView, because it is used here without a null
        // check.
        sizedSymbolsView.PlayExpandSoundForSymbol(_pickedSymbol, _symbolSoundDelay);

        // Clicking to close the window is enabled only once it has finished showing.
        wnd.Show(() => 
        {
            wnd.AddClickCallback();
            if (blackCanvas != null)
            {
                Destroy(blackCanvas);
            }
        });

        // A destroyed Unity object compares equal to null, so this loop ends once the window
        // object is destroyed.
        while (wnd != null)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        // OnResultsWindowClose still uses _clickedButton, so it is destroyed only after the window
        // is gone; its OnDestroy returns the pooled symbol.
        if (_clickedButton != null)
        {
            Destroy(_clickedButton.gameObject);
            _clickedButton = null;
        }
    }

    #endregion

    #region events

    /// <summary>
    /// Removing the clicked button first leaves _activeButtons holding only the unpicked ones,
    /// which are disabled so no second pick is possible.
    /// </summary>
    private void OnButtonClicked(CustomFreeSpinsReelStripPickButton clickedButton)
    {
        _activeButtons.Remove(clickedButton);
        for (int i = 0, n = _activeButtons.Count; i < n; i++)
        {
            _activeButtons[i].DisableButton();
        }

        AudioPlayer.instance.PlaySoundEffect(_pickSound, 0f, 1f, null, null, 0, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
        clickedButton.ShowSymbol(_pickedSymbol);

        InformationMessages.instance.ShowCustomMessage("Good Luck!");
        _clickedButton = clickedButton;
    }

    /// <summary>
    /// Destroys the unpicked buttons, which returns their pooled symbols. It then builds an
    /// instance of the picked symbol's prefab with its animated child removed and sets it as the
    /// temporary symbol on every reel symbol, after undarkening and clearing each one. Every reel
    /// symbol must be a ReelSymbol2D, because the cast result is used directly. The instance is
    /// destroyed once all reels have been set.
    /// </summary>
    private void OnResultsWindowClose()
    {
        for (int i = 0, n = _activeButtons.Count; i < n; i++)
        {                           
            Destroy(_activeButtons[i].gameObject);
        }

        _activeButtons.Clear();

        SymbolSpriteData d = _slotMachine._model._symbolCollectionManagerModel.GetSpriteIdForSymbolId(_pickedSymbol);
        SymbolAnimation symbol = Instantiate(d._symbolAnimationPrefab);
        DestroyImmediate(symbol._animatedGameObject);
        symbol._animatedGameObject = null;

        for (int i = 0, n = ReelManagerView.instance._NumReels; i < n; i++)
        {
            ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(i, false);

            for (int s = 0, m = symbols.Length; s < m; s++)
            {
                _dark.ResetSymbol(symbols[s]);
                symbols[s].ShowSymbol();
                symbols[s].ClearData();
                ReelSymbol2D sym2D = symbols[s] as ReelSymbol2D;
                sym2D.SetTemporarySymbol(symbol);
            }
        }

        Destroy(symbol.gameObject);
        _clickedButton.HideVfx();

        CustomBackgroundChanger background = _slotMachine.GetMechanicsView<CustomBackgroundChanger>();
        // The free spins background comes on half a second after close, and _fsBackgroundOn
        // records that so it can be switched off later.
        HelperMethods.CallAfterDelay(() => 
        {
            background.ToggleFreeSpinsBackground(true);
            _fsBackgroundOn = true;
        }, 0.5f);
    }
    
    private void OnEndFreeSpins(double winnings)
    {       
        _hideBackgroundThisSpin = true;
    }

    private void OnBigWinEnded()
    {
       
        if (!_slotMachine._inFreeSpinModeVfx)
        {
            if (_fsBackgroundOn)
            {
                CustomBackgroundChanger background = _slotMachine.GetMechanicsView<CustomBackgroundChanger>();
                background.ToggleFreeSpinsBackground(false);
                _fsBackgroundOn = false;

                MusicController.instance.PlayMusic(0f);
            }
        }
    }

    /// <summary>
    /// The background is switched off and normal music resumes only on the first spin end after
    /// free spins ended, and only if the free spins background had been turned on.
    /// </summary>
    private void OnEndOfSpin()
    {
        if (_hideBackgroundThisSpin)
        {
            if (_fsBackgroundOn)
            {
                CustomBackgroundChanger background = _slotMachine.GetMechanicsView<CustomBackgroundChanger>();
                background.ToggleFreeSpinsBackground(false);
                _fsBackgroundOn = false;

                MusicController.instance.PlayMusic(0f);
            }
        }
    }
    #endregion
}
