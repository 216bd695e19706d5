/*
 * Runs five slot mechanics. BonusUpgradeWheel spins a bonus wheel and animates the landed slice's
 * amount text. In a block round, VFX fly from that text to the slices; otherwise the text flies to
 * the pay message bar. ConsistentWildMultipliers scales payline and scatter results during free
 * spins. CustomFsIntoWild turns each free-spin reel holding a scatter fully wild and records which
 * reels changed; CustomFsIntoWildView reads those records to animate the expansion.
 * CustomScatterJackpots replaces the jackpot scatter payout with a multiplier limited by how many
 * tiers the current bet unlocks.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;
public class BonusUpgradeWheel : BonusWheelBaseV2
{
    public Animator _animator;
    public float _flyDuration;
    public Vector3 _scaleTo;
    public float _scaleDuration;
    public float _punchDelay;
    public GameObject[] _upgradeFlyVFX;
    public GameObject[] _upgradeFlyHitVFX;

    SlotMachine _sm;
    CustomUpgradeWheelView _view;
    public Vector3 _targetOffset = Vector3.zero;
    public float _vfxFlyDuration = 0.3f;
    Vector3 _msgBarTarget = Vector3.zero;

    void Awake()
    {
        _sm = SlotMachine.instance;
        _view = _sm.GetMechanicsView<CustomUpgradeWheelView>();
        // The message bar target is captured once here, so later moves of that UI element are not
        // followed by the flying text.
        _msgBarTarget = _sm._uiManagerSlotMachine._xPaysY.transform.position + _targetOffset;
        _view.ShowBetInfoMessage(false);
    }

    public void Spin(Button button)
    {
        // The button is turned back on only in the block-round branch; after the fly-to-bar branch
        // it stays off while the wheel plays its Hide trigger.
        button.interactable = false;
        StartCoroutine(SpinCor(button));
    }

    IEnumerator SpinCor(Button button)
    {
        // Clears the previous landing effect on every slice before a new spin, so only the newly
        // landed slice shows it.
        for (int i = 0; i < _premadeSlices.Length; i++)
        {
            _premadeSlices[i].ResetNormalLandVFX();
        }

        yield return StartCoroutine(DoSpin());

        // _targetSliceIndex is read only after DoSpin has finished, so it holds the slice this
        // spin stopped on.
        BonusWheelSlice landedSlice = _premadeSlices[_targetSliceIndex];

        landedSlice.PlayNormalLandVFX();

        yield return new WaitForSeconds(1f);

        Transform multOb = landedSlice._amountTextNormal.gameObject.transform;
        Vector3 startPos = multOb.position;
        Quaternion startRot = multOb.rotation;
        // SetParent keeps the world position by default, so the text stays put visually but is no
        // longer tied to the slice's transform and can rotate and fly freely.
        multOb.SetParent(_spinRoot.transform);

        // A positive _blockRound plays the upgrade sequence; any other value sends the multiplier
        // text to the message bar.
        if (CustomUpgradeWheelView._blockRound > 0)
        {
            yield return UpgradeLandCor(multOb);
            button.interactable = true;
        }
        else
        {
            // A random value in [-100, 100] is passed as the curve argument of DOCurvedMove2D, so
            // the flight path differs between spins.
            float power = UnityEngine.Random.Range(-100f, 100f);
            multOb.DORotate(Vector3.zero, _scaleDuration);
            multOb.DOScale(_scaleTo, _scaleDuration).OnComplete(() =>
            {
                HelperMethods.DOCurvedMove2D(multOb, _msgBarTarget, power, _flyDuration).OnComplete(() =>
                {
                    _view.ShowBetInfoMessage(true);
                    // Once the text reaches the bar, it is snapped back to its starting pose at
                    // zero scale and popped back to full size before the wheel hides.
                    multOb.position = startPos;
                    multOb.rotation = startRot;
                    multOb.localScale = Vector3.zero;
                    multOb.DOScale(Vector3.one, 0.2f).OnComplete(() =>
                    {
                        _animator.SetTrigger("Hide");
                    });
                });
            });
        }

        // This runs as soon as the tweens are started, not when they finish, so the flag is
        // already reset while the fly-to-bar animation is still playing.
        CustomUpgradeWheelView._blockRound = -1;
    }

    /// <summary>
    /// Enlarges the landed text, waits _punchDelay, then shrinks it back with a shake and launches
    /// the per-slice fly effects from it.
    /// </summary>
    IEnumerator UpgradeLandCor(Transform upgradeTf)
    {
        upgradeTf.DOScale(_scaleTo, _scaleDuration);
        yield return new WaitForSeconds(_punchDelay);
        upgradeTf.DOScale(Vector3.one, 0.2f).OnComplete(() =>
        {
            upgradeTf.DOShakeScale(0.3f, 1f, 10, 90);

            // Index i pairs fly prefab i and hit prefab i with slice i, so all three arrays are
            // walked in step.
            for (int i = 0; i < _upgradeFlyVFX.Length; i++)
            {
                Transform fly = null;
                Transform hit = null;
                if (_upgradeFlyVFX[i] != null)
                {
                    // The fly effect is spawned under the landed text, so it starts from that
                    // text's position before being tweened to the slice.
                    fly = FCUtils.InstantiateAsChild(_upgradeFlyVFX[i].transform, upgradeTf, true);
                }

                if (_upgradeFlyHitVFX[i] != null)
                    hit = _upgradeFlyHitVFX[i].transform;

                float power = UnityEngine.Random.Range(-100f, 100f);
                Transform target = _premadeSlices[i]._amountTextNormal.transform;

                if (fly != null)
                {
                    HelperMethods.DOCurvedMove2D(fly, target.position, power, _vfxFlyDuration).OnComplete(() =>
                    {
                        if (hit != null)
                            FCUtils.InstantiateAsChild(hit, target, true);

                        // Each fly instance is destroyed on arrival, while the hit effect stays as
                        // a child of the target text.
                        Destroy(fly.gameObject);
                    });
                }
            }

        });

        // The wait covers the 0.2s shrink plus the flight; with _vfxFlyDuration 0.3 the coroutine
        // waits 0.5s after the punch delay.
        yield return new WaitForSeconds(_vfxFlyDuration + 0.2f);
    }

    public void DestroyAfterHide()
    {
        // Destroys the whole wheel GameObject, not just this component.
        Destroy(gameObject);
    }
}
public sealed class ConsistentWildMultipliers : CustomMechanics
{
    public float _extraFreeSpinsMultiplier; //set multiplier greater then 0 to enable
    WildsMultiplier _wildsMulitiplier;

    protected override void Init()
    {
        _wildsMulitiplier = _model.GetCustomMechanics<WildsMultiplier>();

        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
    }

    public override void Unload()
    {
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline; //clear event to be safe
    }

    /// <summary>
    /// The wild multiplier is applied first, so the extra free-spin factor multiplies results that
    /// already include it.
    /// </summary>
    void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        if (_wildsMulitiplier != null)
        {
            _wildsMulitiplier.ApplyMultiplier(rawSpinResults, _model._numFreeSpins);
        }

        // Only runs when free spins are active or were just won, and only when the extra
        // multiplier is positive.
        if (_model._isFreeSpinningOrWonFreeSpins && _extraFreeSpinsMultiplier > 0)
        {
            ApplyExtra(rawSpinResults._scatter);

            // _paylines is a list of result lists; each non-null entry is scaled in place like the
            // scatter list.
            for (int i = 0, cnt = rawSpinResults._paylines.Count; i < cnt; i++)
            {
                var payline = rawSpinResults._paylines[i];

                if (payline != null)
                {
                    var payLinesCopy = payline;

                    ApplyExtra(payLinesCopy);
                }
            }
        }
    }

    void ApplyExtra(List<PaylineResult> res)
    {
        for (int i = 0; i < res.Count; i++)
        {
            var result = res[i];
            // Example: with a factor of 2, a payout of 50 and multiplier 3 become 100 and 6; the
            // multiplier gets the factor cast to int, which drops any fraction.
            result._payOut *= _extraFreeSpinsMultiplier;
            result._multiplier *= (int)_extraFreeSpinsMultiplier; //warning: if payout is amount per line, this will break it, change if this is a case
        }
    }
}
public class CustomFsIntoWild : CustomMechanics
{
    public bool _playScatterLandSfx = true;
    public List<int> _swapReels { get; private set; }
    public List<int> _startSwapSymbols { get; private set; }

    protected override void Init()
    {
        _swapReels = new List<int>();
        _startSwapSymbols = new List<int>();
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
    }

    public override void Unload()
    {
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
    }

    void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase)
    {
        // Both lists are cleared on every board generation, so after a non-free spin they are
        // empty and the view's ShouldRun returns false.
        _swapReels.Clear();
        _startSwapSymbols.Clear();

        if (spinType != SlotMachineModel.SpinType.FreeSpin) return;

        for (int reelIdx = 0; reelIdx < board.Length; reelIdx++)
        {
            for (int symIdx = 0; symIdx < board[reelIdx].Length; symIdx++)
            {
                // Once a scatter is found the whole reel is overwritten with wilds, so later rows
                // of that reel no longer match; each reel is recorded at most once, at its first
                // scatter row.
                if (board[reelIdx][symIdx]._symbolValue == SymbolValue.Hi_Scatter)
                {
                    if (_playScatterLandSfx)
                    {
                        _model.AddImportantLandingSymbol(reelIdx, SymbolValue.Hi_Scatter);
                    }

                    // The row and reel lists are filled in step, so index k of each describes the
                    // same swap.
                    _startSwapSymbols.Add(symIdx);
                    _swapReels.Add(reelIdx);

                    for (int i = 0; i < board[reelIdx].Length; i++)
                    {
                        board[reelIdx][i]._symbolValue = SymbolValue.Hi_Wild;
                    }
                }
            }
        }
    }
}
public class CustomFsIntoWildView : CustomMechanicsView
{
    public float _startDelay;
    public float _expansionSpeed = 0.5f;
    public Vector3 _shakeStr;
    public float _animDuration;

    public GameObject _animPrefab;
    public string _expandAnimName;

    public FCSoundClip _expandSfx;

    CustomFsIntoWild _mechanic;
    Transform[] _animTfs;
    SkeletonAnimation[] _anims;

    protected override void Init()
    {
        base.Init();

        _mechanic = SlotMachine.instance._model.GetCustomMechanics<CustomFsIntoWild>();
        CreateAnimObjects();
    }

    protected override void Unload()
    {
        base.Unload();
    }

    /// <summary>
    /// The view runs only when the model recorded at least one swapped reel on the last board.
    /// </summary>
    public override bool ShouldRun()
    {
        return _mechanic._swapReels != null && _mechanic._swapReels.Count > 0;
    }

    public override IEnumerator RunView()
    {
        yield return new WaitForSeconds(_startDelay);

        SymbolSpriteData wildSpriteData = SlotMachine.instance._model._symbolCollectionManagerModel.GetSpriteIdForSymbolId(SymbolValue.Hi_Wild);

        for (int symIdx = 0; symIdx < _mechanic._swapReels.Count; symIdx++)
        {
            int reelId = _mechanic._swapReels[symIdx];
            ReelSymbol[] reelSymbols = ReelManagerView.instance.GetSymbols(reelId);
            ReelSymbol startSwapSymbol = reelSymbols[_mechanic._startSwapSymbols[symIdx]];

            // The reel's animation object takes the scatter's layer and sits one unit further
            // along z than the scatter, so it renders together with the swapped symbols.
            _animTfs[reelId].gameObject.layer = startSwapSymbol.gameObject.layer;
            _animTfs[reelId].localPosition = new Vector3(0f, 0f, startSwapSymbol._SymbolRoot.position.z + 1f);

            PlayExpansionAnim(reelId);

            // Every symbol on the reel gets the wild sprite and is moved onto the scatter's
            // position, then tweened back to its own height with a shake, so the wilds appear to
            // spread out from the scatter.
            for (int i = 0; i < reelSymbols.Length; i++)
            {
                ReelSymbol currentSymbol = reelSymbols[i];
                currentSymbol.ClearData();
                currentSymbol.SetSpriteData(wildSpriteData);

                Vector3 initialPos = currentSymbol._SymbolRoot.position;
                currentSymbol._SymbolRoot.position = startSwapSymbol._SymbolRoot.position;

                currentSymbol._SymbolRoot.DOShakePosition(_expansionSpeed, _shakeStr, 100, 45, fadeOut: false, snapping: true);
                currentSymbol._SymbolRoot.DOMoveY(initialPos.y, _expansionSpeed, false);
            }
        }

        PlaySfx();

        // After the shared animation time, all per-reel animation objects are hidden, including
        // any that were not played.
        yield return new WaitForSeconds(_animDuration);

        for (int i = 0; i < _animTfs.Length; i++)
        {
            _animTfs[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// One animation instance is created per reel and parented to it; the arrays are indexed by
    /// reel index, which RunView relies on when it looks up _animTfs[reelId].
    /// </summary>
    void CreateAnimObjects()
    {
        int reelCount = ReelManagerView.instance._NumReels;
        _animTfs = new Transform[reelCount];
        _anims = new SkeletonAnimation[reelCount];

        for (int i = 0; i < reelCount; i++)
        {
            ReelController reel = ReelManagerView.instance.GetReel(i);
            _animTfs[i] = FCUtils.InstantiateAsChild(_animPrefab.transform, reel.transform, true).transform;
            _anims[i] = _animTfs[i].GetComponent<SkeletonAnimation>();
            _animTfs[i].gameObject.SetActive(false);
        }
    }

    void PlayExpansionAnim(int reelIndex)
    {
        SkeletonAnimation expansionAnim = _anims[reelIndex];
        // The animation is reset before it is activated, so a reel that expanded on an earlier
        // spin plays the expansion from the start.
        expansionAnim.Reset();
        expansionAnim.gameObject.SetActive(true);
        expansionAnim.state.SetAnimation(0, _expandAnimName, loop: false);
    }

    void PlaySfx()
    {
        if (FCSoundClip.IsValid(_expandSfx))
        {
            AudioPlayer.instance.PlaySoundEffect(_expandSfx, soundGroup: AudioPlayer.SoundGroup.Important);
        }
    }
}
public class CustomScatterJackpots : CustomMechanics
{
    public int _triggerCount;
    public double[] _jackpotMultipliers;
    public int[] _minBetUnlock;

    public int _maxUnlocked { get; private set; }
    public double _jackpotMultiplier { get; private set; }
    bool _overUnlocked;

    protected override void Init()
    {
        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;

        //debug stuff
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

        var scatterInfo = _model._spinResolver._scatterMatchData.GetInfo(SymbolValue.Jackpot_Symbol);
        // The trigger count is passed as both arguments, so the jackpot scatter needs exactly that
        // count.
        scatterInfo.SetNumRequired(_triggerCount, _triggerCount);
    }

    public override void Unload()
    {
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline; //clear event to be safe
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;

        //debug stuff
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    public void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        // Reset on every evaluation, so a value above zero means this spin paid a jackpot; the
        // debug force predicate relies on this.
        _jackpotMultiplier = 0;

        foreach (var pay in rawSpinResults._scatter)
        {
            if (pay._symbol == SymbolValue.Jackpot_Symbol)
            {
                //find the highest jackpot the player can win based on the current bet amount
                int max = 0;
                // Walks the bet thresholds in order and stops at the first one above the current
                // bet. Example: thresholds {0, 100, 500} and a bet of 200 give max = 1.
                for (int i = 0; i < _minBetUnlock.Length; i++)
                {
                    if(_minBetUnlock[i] <= _model._currentBetAmount)
                    {
                        max = i;
                    }
                    else
                    {
                        break;
                    }
                }
                _maxUnlocked = max;

                //set the pays symbol count
                int realCount = (pay._count - _triggerCount);
                _overUnlocked = realCount > _maxUnlocked;
                _jackpotMultiplier = _jackpotMultipliers[Mathf.Min(realCount, _maxUnlocked, _jackpotMultipliers.Length - 1)];

                // The payout is set to the multiplier itself, replacing whatever the scatter had.
                pay._payOutUnsafe = _jackpotMultiplier;

                // Only the first jackpot scatter result is handled.
                break;
            }
        }
    }

    void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
    {
        // Stores whether the landed count exceeded the unlocked tier under this key in the spin
        // summary.
        summary.SetMechanicData("SKIP_RATIO_VERIFY", _overUnlocked);
    }

    /// <summary>
    /// Adds two debug buttons that force a spin until a jackpot pays or until the scatter count
    /// exceeds the unlocked tier.
    /// </summary>
    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        buttons.Add(debug.AddButton("Force Jackpots", () =>
        {
            h.ForceCustom(() => _jackpotMultiplier > 0);
        }, true, OptionsScreenDebugButtons.Visiblity.Both));

        buttons.Add(debug.AddButton("Force More Than Unlocked", () =>
        {
            h.ForceCustom(() => _overUnlocked);
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
    }
}
