/*
 * Plays the single-symbol reel jackpot respin feature on top of the slot board. Each board cell
 * gets its own single-symbol reel controller and landing effect, built once when machine setup
 * completes. When the mechanic has triggered, RunView replays the mechanic's precomputed respin
 * results: it spins every non-jackpot cell, locks cells where jackpot symbols land, and resets the
 * visual respin counter to three on each hit. After the last respin it plays the grand jackpot
 * banner if flagged, then sends a trail from each jackpot symbol to the win display, adding its
 * prize to the last-win balance as each trail arrives. Reel stop callbacks share the
 * oversized-symbol list with the spin loop between respins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class CustomSingleSymbolReelJackpotRespinsView : CustomMechanicsView {

    /// <summary>
    /// Respin count shown when the feature starts, and restored whenever a respin lands at least
    /// one jackpot symbol.
    /// </summary>
    private const int RESPIN_START_COUNT = 3;

    public FCSoundClip _respinStartSound;
    public FCSoundClip _jpSymbolLand;
    public FCSoundClip _jpTrail;
    public FCSoundClip _respinRecharge;
    public float _afterRespinStartSoundDelay;

    public ReelsConfigAsset _reelConfig;
    public ReelSymbol _symbolPrefab;

    /// <summary>
    /// Base number of symbols per spin. Together with _spinTime it sets the per-symbol speed, and
    /// each later reel in a respin spins _spinAddSymbols more symbols at that speed, so reels stop
    /// one after another.
    /// </summary>
    public int _numSymbolsToSpin;
    public float _spinTime;
    public float _spinDelay;
    public AnimationCurve _spinCurve;
    public int _spinAddSymbols;

    public float _timeBetweenJpCollects;

    public RespinJpLandVfx _jackpotSymbolVfx;
    public GameObject _trailStartVfx;
    public GameObject _trailVfx;
    /// <summary>
    /// Indexed by reel id when a trail launches, so it needs an entry for each reel; each entry
    /// bounds the random curve power of that reel's trails.
    /// </summary>
    public FloatRange[] _trailPowerRange;
    public SkeletonAnimation _messageBarVfxPrefab;
    public GameObject _messageBarVfxPrefabGo;
    public GameObject _messageBarVfxPrefabGoTablet;
    public Image _messageBarImage;
    public CustomSingleSymbolReelJackpotBanner _grandJackpot;
    /// <summary>
    /// Symbol values whose reels are kept hidden and darkened after stopping rather than cleared,
    /// until the next respin starts.
    /// </summary>
    public SymbolValue[] _oversizedSymbols;

    public System.Action OnRespinsStart;
    public System.Action OnRespinsEnd;

    /// <summary>
    /// Reel sets for the respin strips: base strips normally, bonus strips when the mechanic used
    /// bonus reels. Only the first strip of each is used.
    /// </summary>
    private OrderedReels _respinBase, _respinBonus;
    private SlotMachine _sm;
    private CustomSingleSymbolReelJackpotRespins _mechanic;
    private DarkSymbolsWhenNotInPaylines _dark;

    /// <summary>
    /// Reels currently showing an oversized symbol. CheckForOversizedSymbols fills it, and it is
    /// restored and emptied at the start of each respin.
    /// </summary>
    List<ReelControllerSingleSymbol> _oversizedSymbolReels;

    /// <summary>
    /// Indexed by reel id, then visible row, with one reel controller and one landing effect per
    /// board cell. Both stay null until InitReels runs.
    /// </summary>
    private ReelControllerSingleSymbol[][] _reels;
    private RespinJpLandVfx[][] _vfx;

    private SkeletonAnimation _messageBarVfx;
    private GameObject _messageBarVfxGo;
    private FCSoundClip _reelStart;
    private FCSoundClip _reelStop;
    private float _reelSoundVolume;
    /// <summary>
    /// Set when a respin lands jackpots, so the next counter update plays the recharge sound and
    /// message bar effects once.
    /// </summary>
    private bool _doMessageBarVfx;
    /// <summary>
    /// Copies of _messageBarImage stretched over the message bar backgrounds; they are only created
    /// when _messageBarImage is set.
    /// </summary>
    private Image _leftMessageBar;
    private Image _rightMessageBar;

    protected override void Init() {
        base.Init();
        _sm = SlotMachine.instance;
        _mechanic = _sm._model.GetCustomMechanics<CustomSingleSymbolReelJackpotRespins>();

        _respinBase = _sm._model._symbolCollectionManagerModel.GetNamedReels(SlotMachineSpinResolverModel.NamedReelsType.special_reel_2);
        _respinBonus = _sm._model._symbolCollectionManagerModel.GetNamedReels(SlotMachineSpinResolverModel.NamedReelsType.special_reel_3);

        // Reel controllers need the board's symbol positions, so they are built only after machine
        // setup finishes; Unload removes this handler.
        ReelManagerView.instance.OnMachineSetupComplete += InitReels;
        _sm._model._symbolCollectionManagerModel._usingBlankSymbols = false;

        // Uses the theme's reel start sound only if it has a clip, otherwise the global default.
        if (_sm._themeConfig._reelStart != null && _sm._themeConfig._reelStart._audioClip != null) {
            _reelStart = _sm._themeConfig._reelStart;
        } else {
            _reelStart = AudioPlayer.instance._globalAudio._defaultReelStart;
        }

        SlotMachineThemeConfig.AudioOverride[] overrides = _sm._themeConfig._sfxOverrides;
        if ((overrides != null) && (overrides.Length > 0)) {
            int count = overrides.Length;
            for (int i = 0; i < count; i++) {
                if (overrides[i].sfx == ReelSpinSFX.NormalReelStop)
                    _reelStop = _sm._themeConfig._reelStart;
            }
        }
        // Without a matching theme override, the reel stop sound falls back to the global normal
        // stop clip.
        if (_reelStop == null) {
            _reelStop = AudioPlayer.instance._globalAudio._lights_normal_stop;
        }

        _reelSoundVolume = GameSettings.instance._soundSettings._reelStopVolume;

        _oversizedSymbolReels = new List<ReelControllerSingleSymbol>();
        _dark = GetComponent<DarkSymbolsWhenNotInPaylines>();
    }

    protected override void Unload()
    {
        base.Unload();
        ReelManagerView.instance.OnMachineSetupComplete -= InitReels;

        // The bar copies exist only when _messageBarImage was set during InitReels, so the same
        // check guards their destruction.
        if (_messageBarImage != null)
        {
            Destroy(_leftMessageBar.gameObject);
            Destroy(_rightMessageBar.gameObject);
        }
    }

    private void UpdateInfoText(string newText)
    {
        InformationMessages.instance.ShowCustomMessage(newText);
    }

    /// <summary>
    /// Shows the counter as, for example, "1 respin remaining" or "3 respins remaining". When a
    /// recharge is pending it also plays the recharge sound and the message bar effects, then
    /// clears the flag.
    /// </summary>
    private void UpdateRespinText(int count)
    {
        string plural = "respin";
        if (count != 1)
        {
            plural += "s";
        }

        UpdateInfoText(count + " " + plural + " remaining");

        if (_doMessageBarVfx)
        {
            AudioPlayer.instance.PlaySoundEffect(_respinRecharge);

            // The spine effect is used when its prefab was given; otherwise the plain GameObject
            // effect, if any, is switched on.
            if (_messageBarVfx != null)
            {
                _messageBarVfx.PlayAnimation(true);
            }
            else
            {
                FCUtils.SafeSetStatus(_messageBarVfxGo, true);
            }

            if (_messageBarImage != null)
            {
                // Each bar copy fades in over 0.2 s, holds for 0.4 s and fades out over 0.25 s.
                DOTween.Sequence()
                    .Append(_leftMessageBar.DOFade(1, 0.2f))
                    .AppendInterval(0.4f)
                    .Append(_leftMessageBar.DOFade(0, 0.25f));

                DOTween.Sequence()
                    .Append(_rightMessageBar.DOFade(1, 0.2f))
                    .AppendInterval(0.4f)
                    .Append(_rightMessageBar.DOFade(0, 0.25f));
            }

            _doMessageBarVfx = false;
        }
    }

    public override bool ShouldRun() {
        return _mechanic._triggered;
    }

    public override IEnumerator RunView() {
        if (OnRespinsStart != null) {
            OnRespinsStart();
        }

        // The start sound and its delay are skipped when bonus reels were used.
        if (!_mechanic._usedBonusReels) {
            AudioPlayer.instance.PlaySoundEffect(_respinStartSound);
            yield return new WaitForSeconds(_afterRespinStartSoundDelay);
        }

        List<ReelControllerSingleSymbol> spinningReels = new List<ReelControllerSingleSymbol>();
        _oversizedSymbolReels.Clear(); // Clear any previous data

        // Sets up the starting board. Cells outside the visible rows are hidden. Jackpot symbols
        // already on the base board get their landing effect without animation and stay out of the
        // spin. Every other cell's symbol is copied onto its own reel, which joins the spinning
        // list. The callback's position index is reduced by one to index _reels and _vfx.
        ReelManagerView.instance.ForEachSymbol(delegate (ReelSymbol symbol, int c, int s) {
            if (symbol._SymbolVisibleId < 0 || symbol._SymbolVisibleId >= _reels[0].Length) {
                symbol._SymbolRoot.gameObject.SetActive(false);
                return;
            } else if (!_mechanic._usedBonusReels && symbol._SymbolValue == SymbolValue.Jackpot_Symbol) {
                _vfx[c][s-1].Show(false);
                return;
            }

            ReelControllerSingleSymbol reel = _reels[c][s-1];
            reel.Show(symbol as ReelSymbol2D);
            spinningReels.Add(reel);
            CheckForOversizedSymbols(reel, symbol._SymbolValue);
        }, true);

        // Each entry of _respinResults is the number of jackpot symbols that land on one respin.
        // The loop ends when the results run out or no reel is left spinning.
        List<int> results = _mechanic._respinResults;
        int resultIndex = 0;
        int posIndex = 0;
        int respinCountVisual = RESPIN_START_COUNT;
        _sm._uiManagerSlotMachine.SetInformationMessagesAlpha(1);
        float spinSpeed = _spinTime / _numSymbolsToSpin;

        while (spinningReels.Count > 0 && resultIndex < results.Count) {
            UpdateRespinText(respinCountVisual);

            int numJpSymbols = results[resultIndex++];
            HashSet<ReelControllerSingleSymbol> landingReels = new HashSet<ReelControllerSingleSymbol>();

            // Takes positions from _respinPositions in order, continuing across respins, until the
            // required number of distinct reels is reached. A repeated position is consumed but
            // not counted, and a result of zero consumes no positions.
            while (landingReels.Count < numJpSymbols) {
                SymbolPosition pos = _mechanic._respinPositions[posIndex++];
                ReelControllerSingleSymbol reel = _reels[pos._reel][pos._position];
                if (!landingReels.Contains(reel)) {
                    landingReels.Add(reel);
                }
            }

            yield return new WaitForSeconds(_spinDelay);

            // The counter drops as the spin starts, e.g. from 3 to 2, and is reset to 3 after the
            // spin if any jackpot landed.
            respinCountVisual--;
            UpdateRespinText(respinCountVisual);

            int numSpinningReels = 0;
            float lastSpinTime = 0;
            // Oversized symbols kept from the previous respin are shown again and undarkened
            // before the reels spin away from them.
            for (int i = 0, n = _oversizedSymbolReels.Count; i < n; i++) {
                _oversizedSymbolReels[i].ShowNoClear();
                _dark.ResetSymbol(_oversizedSymbolReels[i]._viewSymbol);
            }
            _oversizedSymbolReels.Clear(); // We got all the data we need from the symbols, clear it

            for (int i = 0; i < spinningReels.Count; i++) {
                ReelControllerSingleSymbol reel = spinningReels[i];
                reel.SetReelStrip((_mechanic._usedBonusReels ? _respinBonus : _respinBase)._symbols[0].ToArray());
                bool willLandJp = landingReels.Contains(reel);

                // Staggers the stops. With _numSymbolsToSpin 10, _spinTime 1 and _spinAddSymbols
                // 2, spinSpeed is 0.1 and the third spinning reel (index 2) spins 14 symbols over
                // 1.4 s. For non-negative _spinAddSymbols the last reel has the longest time,
                // which is what the wait after this loop uses.
                int extraSymbols = numSpinningReels * _spinAddSymbols;
                int newNumSymbols = _numSymbolsToSpin + extraSymbols;
                float newSpinTime = _spinTime + (spinSpeed * extraSymbols);

                // Land final tier if this is last respin
                if (!willLandJp && resultIndex == results.Count) {
                    // On the final respin, a reel that is not landing a jackpot stops at the strip
                    // position the mechanic stored for its cell, keyed by its reel id and visible
                    // row.
                    int finalReelStripPos = _mechanic._respinReelStripPositions[new SymbolPosition(reel._viewSymbol._ReelId, reel._viewSymbol._SymbolVisibleId)];
                    reel.DoSpin(newNumSymbols, newSpinTime, _spinCurve, finalReelStripPos, RespinOnReelStop);
                } else {
                    // Otherwise the reel is spun with the jackpot symbol and a flag telling
                    // whether this reel must land it; RespinOnReelStop handles the stop either
                    // way.
                    reel.DoSpin(newNumSymbols, newSpinTime, _spinCurve, SymbolValue.Jackpot_Symbol, willLandJp, RespinOnReelStop);
                }

                numSpinningReels++;
                lastSpinTime = newSpinTime;
            }

            AudioPlayer.instance.PlaySoundEffect(_reelStart, volume: _reelSoundVolume);
            yield return new WaitForSeconds(lastSpinTime);

            // Any jackpot on this respin recharges the counter and queues the recharge effects for
            // the next counter update.
            if (numJpSymbols > 0)
            {
                respinCountVisual = RESPIN_START_COUNT;
                _doMessageBarVfx = true;
            }

            yield return null;

            // Reels that landed jackpots stay hidden behind their landing effects and drop out of
            // later respins.
            foreach (ReelControllerSingleSymbol reel in landingReels) {
                spinningReels.Remove(reel);
            }
        }

        // Reels still spinning after the last result are saved and hidden. The loop runs backwards
        // because it removes items from the list it walks.
        for (int i = spinningReels.Count - 1; i >= 0; i--) {
            ReelControllerSingleSymbol reel = spinningReels[i];
            reel.SaveAndHide();
            spinningReels.Remove(reel);
        }

        yield return new WaitForSeconds(1f);

        // Jackpot symbols on the board are excluded from later symbol animation and darkening.
        ReelManagerView.instance.ForEachSymbol((ReelSymbol symbol, int f, int s) => {
            if (symbol._SymbolValue == SymbolValue.Jackpot_Symbol) {
                symbol.SetIgnoreAnimation(true);
                symbol.SetIgnoreDarken(true);
            }
        }, false);

        // Resets the last-win balance so the trails below build it up prize by prize.
        InformationMessages.instance.ForceLastWinCountUp(false);
        CreditBalance.instanceLastWin.Reset();

        if (_sm._model._currentSpinResultSummary.GetMechanicData<bool>("DP_JACKPOT")) {
            _sm._uiManagerSlotMachine.SetInformationMessagesAlpha(0);
            CustomSingleSymbolReelJackpotBanner jpAnim = Instantiate(_grandJackpot);
            StartCoroutine(jpAnim.PlayAnimationCor());
            // Waits until the banner object is destroyed, which Unity's null check reports as
            // null.
            while (jpAnim != null) {
                yield return null;
            }
            _sm._uiManagerSlotMachine.SetInformationMessagesAlpha(1);
        }

        yield return new WaitForSeconds(1f);

        // Collects prizes reel by reel, top to bottom, from every board symbol whose animation
        // carries a jackpot symbol component, pausing _timeBetweenJpCollects after each one.
        for (int reelId = 0; reelId < _reels.Length; reelId++) {
            ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(reelId, includeExtra: false);
            for (int s = 0; s < symbols.Length; s++) {
                SingleSymbolReelJackpotSymbol jpSymbol = ((symbols[s] as ReelSymbol2D)._symbolAnimation
                    .GetComponent<SingleSymbolReelJackpotSymbol>());
                if (jpSymbol != null) {
                    TrailToCoinBox(jpSymbol.GetFinalPrize(), jpSymbol.transform.position, reelId, s);
                    yield return new WaitForSeconds(_timeBetweenJpCollects);
                }
            }
        }

        // Undoes the board setup: hidden out-of-view symbols are shown again and every landing
        // effect is hidden.
        ReelManagerView.instance.ForEachSymbol(delegate (ReelSymbol symbol, int g, int s) {
            if (symbol._SymbolVisibleId < 0 || symbol._SymbolVisibleId >= _reels[0].Length) {
                symbol._SymbolRoot.gameObject.SetActive(true);
                return;
            }
            _vfx[g][s-1].Hide();
        }, true);

        yield return new WaitForSeconds(1f);

        if (OnRespinsEnd != null) {
            OnRespinsEnd();
        }
    }

    /// <summary>
    /// Spawns the start effect at once. After 0.3 s it launches the trail on a curved 0.8 s path to
    /// the win display and hides the cell's landing effect. The prize is added to the last-win
    /// balance only when the trail arrives, and the trail is destroyed one second after that.
    /// </summary>
    private void TrailToCoinBox(double prizeAmount, Vector3 startPos, int reelId, int s) {
        GameObject startVfx = Instantiate(_trailStartVfx);
        startVfx.transform.position = startPos;

        HelperMethods.CallAfterDelay(delegate {
            GameObject trail = Instantiate(_trailVfx);
            trail.transform.position = startPos;
            _vfx[reelId][s].Hide();
            AudioPlayer.instance.PlaySoundEffect(_jpTrail, volume: _reelSoundVolume);
            float curve = UnityEngine.Random.Range(_trailPowerRange[reelId]._min, _trailPowerRange[reelId]._max);
            trail.transform.DOCurvedMove2D(_sm._uiManagerSlotMachine._xPaysY.transform.position, curve, 0.8f)
                .OnComplete(delegate {
                    CreditBalance.instanceLastWin.AddCredits(prizeAmount, true);
                    Destroy(trail.gameObject, 1);
                });
        }, 0.3f);
    }

    /// <summary>
    /// Called by each respin reel when it stops. A jackpot symbol hides the reel and shows that
    /// cell's landing effect with its animation, sound and special animation; any other symbol is
    /// checked against the oversized list.
    /// </summary>
    private void RespinOnReelStop(ReelControllerSingleSymbol reel, SymbolValue symbolValue) {
        AudioPlayer.instance.PlaySoundEffect(_reelStop, volume: _reelSoundVolume);

        if (symbolValue == SymbolValue.Jackpot_Symbol) {
            reel.SaveAndHide();
            _vfx[reel._viewSymbol._ReelId][reel._viewSymbol._SymbolVisibleId].Show(true);
            AudioPlayer.instance.PlaySoundEffect(_jpSymbolLand);
            reel._viewSymbol._symbolAnimation.PlaySpecialAnimation1(reel._viewSymbol);
            return;
        }

        CheckForOversizedSymbols(reel, symbolValue);
    }

    /// <summary>
    /// Reels stopping on an oversized value are hidden without clearing their symbol, then darkened
    /// and recorded, so the next respin can show and undarken them again.
    /// </summary>
    private void CheckForOversizedSymbols(ReelControllerSingleSymbol reel, SymbolValue symbolValue) {
        for (int i = 0, n = _oversizedSymbols.Length; i < n; i++) {
            if (_oversizedSymbols[i] == symbolValue) {
                reel.SaveAndHide(); // This will make sure the symbol isn't cleared immediately
                _oversizedSymbolReels.Add(reel);
                _dark.DarkenSymbol(reel._viewSymbol); // This is done here to better time the hiding and showing of the symbol
            }
        }
    }

    /// <summary>
    /// Runs once machine setup completes. It creates the message bar effect, preferring the spine
    /// prefab over the phone or tablet GameObject prefab. Then, for each visible cell, it builds a
    /// hidden single-symbol reel with the base respin strip, sized and scaled to match the board
    /// and placed over the cell's symbol, plus a hidden landing effect at the same spot.
    /// </summary>
    private void InitReels() {
        UiManagerSlotMachine ui = SlotMachine.instance._uiManagerSlotMachine;

        if (_messageBarVfxPrefab != null) {
            _messageBarVfx = Instantiate(_messageBarVfxPrefab);
            _messageBarVfx.gameObject.SetActive(false);
            _messageBarVfx.transform.SetParent(transform);
            _messageBarVfx.transform.position = ui._messageBarTopTarget.position;
        } else {
            GameObject prefab = GameLoadingManager._tabletSlotMachine ? _messageBarVfxPrefabGoTablet : _messageBarVfxPrefabGo;
            if (prefab != null) {
                _messageBarVfxGo = Instantiate(prefab);
                _messageBarVfxGo.gameObject.SetActive(false);
                _messageBarVfxGo.transform.SetParent(transform);
                _messageBarVfxGo.transform.position = ui._messageBarTopTarget.position;
            }
        }

        if (_messageBarImage != null) {
            _leftMessageBar = SetupMessageBar(ui._messageBarLeftBg);
            _rightMessageBar = SetupMessageBar(ui._messageBarRightBg);
        }

        Vector2 size = _sm._themeConfig._SymbolSize;
        _reels = new ReelControllerSingleSymbol[ReelManagerView.instance._NumReels][];
        _vfx = new RespinJpLandVfx[ReelManagerView.instance._NumReels][];
        for (int reelId = 0; reelId < _reels.Length; reelId++) {
            ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(reelId, includeExtra: false);
            _reels[reelId] = new ReelControllerSingleSymbol[symbols.Length];
            _vfx[reelId] = new RespinJpLandVfx[symbols.Length];

            for (int s = 0; s < symbols.Length; s++) {
                // The shared reel config is reinitialised with the override symbol prefab before
                // each reel is created from it.
                ReelsConfig config = _reelConfig._reelsConfig;
                config.Init();
                config.SetOverrideSymbolPrefab(_symbolPrefab);
                ReelControllerSingleSymbol reel = Instantiate(config._ReelPrefab) as ReelControllerSingleSymbol;
                reel.Init(0, config, SlotMachine.instance._uiManagerSlotMachine._reelCanvas, size.x, config._ReelPadding);
                ReelSymbol reelSymbol = symbols[s];
                reel.SetReelStrip(_respinBase._symbols[0].ToArray());
                reel.SetupReel(config, size.x, size.y, null);
                reel.SetSymbolSize(size);
                reel.transform.localScale = SlotMachine.instance._reelsHolder.localScale;
                reel.transform.position = reelSymbol.GetPosition(false);
                reel.gameObject.SetActive(false);
                _reels[reelId][s] = reel;

                RespinJpLandVfx vfx = Instantiate(_jackpotSymbolVfx);
                vfx.transform.SetParent(this.transform);
                vfx.transform.position = reelSymbol.GetPosition(false);
                vfx.transform.localScale = _sm._reelsHolder.localScale;
                vfx.gameObject.SetActive(false);
                _vfx[reelId][s] = vfx;
            }
        }
    }

    /// <summary>
    /// Copies the bar image under root, stretched to fill it with zero offsets and fully
    /// transparent, so UpdateRespinText can fade it in and out.
    /// </summary>
    private Image SetupMessageBar(RectTransform root)
    {
        Image i = Instantiate(_messageBarImage);
        i.transform.SetParent(root);

        var r = i.GetComponent<RectTransform>();
        r.anchorMin = Vector2.zero;
        r.anchorMax = Vector2.one;
        r.anchoredPosition = Vector2.zero;
        r.localScale = Vector3.one;
        r.sizeDelta = Vector2.zero;
        i.color = new Color(1,1,1,0);

        return i;
    }
}
