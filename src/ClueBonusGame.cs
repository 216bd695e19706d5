/*
 * Runs a pick-a-chest bonus round over a ClueBonusGameModel built from the weights asset. Awake
 * builds the model and the prize panels, and Start lays out the chests and plays the intro. Each
 * accepted chest click advances _currentStep through the model's precomputed steps and animates
 * that step's prize into one panel, into all panels (Wild), or bumps every panel's amount (Bump).
 * When the last step is reached the state becomes Ending, the unpicked chests show their prizes
 * greyed, and the end screen appears. The collect button then fades audio, hides the scene and
 * hands off to EndGame.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ClueBonusGame : MiniGameBase
{
    /// <summary>
    /// Picks are accepted only in Playing; StartNewRound sets Playing and CheckCompletion switches
    /// to Ending.
    /// </summary>
    public enum State
    {
        Starting,
        Playing,
        Ending
    }

    [Header("Game config")]
    public TextAsset _configWeights;

    [Divider("white", 2f)]
    [Header("Gameplay objects")]
    public ProgressivePickChest _chestPrefab;

    public ProgressivePickPrize _prizePrefab;

    public ClueBonusGamePanel _panelPrefab;

    public Transform _panelsRoot;

    /// <summary>
    /// Indexed per panel like _panelsColors, so both need at least one entry per initial prize.
    /// </summary>
    public Sprite[] _panelsSprite;

    public Color[] _panelsColors;

    public List<ClueBonusGamePanel> _panels = new List<ClueBonusGamePanel>();

    public ParticleSystem[] _pickVFX;

    public ParticleSystem[] _landVFX;

    public ParticleSystem[] _trailVFX;

    public ParticleSystem[] _winVFX;

    /// <summary>
    /// Indexes 0 to 4 match the five ordinary prizes; index 3 is also played for Wild and Bump
    /// picks.
    /// </summary>
    public FCSoundClip[] _pickSVX;

    /// <summary>
    /// Built in Start with one clip per initial prize, taken from the global good-pick sounds.
    /// </summary>
    private FCSoundClip[] _bumpSVX;

    public FCSoundClip _prizeHitsPanel;

    public Transform _bumpSprite;

    public PickGameButton[] _pickButtons;

    public PickGameButton[] _pickButtonsTablet;

    /// <summary>
    /// One entry per chest; each value times 0.1 seconds is that chest's delay in
    /// AnimateChestsShow, so equal values pop in together.
    /// </summary>
    public int[] _chestAnimGroups;

    public Transform _prizeViewsRoot;

    public ParticleSystem _highlightFx;

    public List<Transform> _endScreenRootDecor = new List<Transform>();

    /// <summary>
    /// The end screen starts at this scale, flat on Y by default, and grows to one when shown.
    /// </summary>
    public Vector3 _endScreenPreScale = new Vector3(1f, 0f, 1f);

    public Ease _endScreenShowEase = Ease.Linear;

    [Header("UI config")]
    public RectTransform _uiRoot;

    public MiniGameTopBar _topBarPrefab;

    public bool _premadePanels;

    public Transform _gameAreaRoot;

    public Transform _introRoot;

    public TextBoxProxy _bonusPointsBaseText;

    public float _introDelay;

    public float _prizeRevealDelay;

    public float _endScreenDelay;

    public float _panelPunchDelay;

    public float _panelDarkenDelay;

    public Transform _endScreenRoot;

    public Image[] _endScreenBg;

    public Image _endScreenTitle;

    public TextBoxProxy _endScreenCoins;

    public GameObject _endScreenButton;

    [SerializeField]
    private float _almostFinishCbDelta = 1.5f;

    [Header("Sounds")]
    public FCSoundClip _panelFullSound;

    public FCSoundClip _endScreenSound;

    public FCSoundClip _endScreenLongTune;

    public FCSoundClip _introSound;

    /// <summary>
    /// Captured when the intro sound starts so SkipIntro can fade it out.
    /// </summary>
    private AudioSource _introSource;

    private AudioSource _endTuneSource;

    [Header("Settings")]
    public bool _showCoinFountain;

    public bool _useAnimationController;

    public bool _useCustomBonusFromSymbolsPrizeBase;

    public float _showPrizeDelay;

    public Animator _animator;

    public GameObject _skipButton;

    private ClueBonusGameModel _model;

    /// <summary>
    /// Index into the model's steps. Step 0 holds the starting prizes, so the first pick reads step
    /// 1.
    /// </summary>
    private int _currentStep;

    private MiniGameTopBar _topBar;

    private TextBoxProxy _hintLabel;

    private List<ProgressivePickChest> _chests = new List<ProgressivePickChest>();

    private List<ProgressivePickPrize> _prizeViews = new List<ProgressivePickPrize>();

    private State _state;

    /// <summary>
    /// Set by the collect button so the delayed long end tune is not started after the player
    /// leaves.
    /// </summary>
    private bool _closingGame;

    /// <summary>
    /// Remaining pick cooldown in seconds, counted down in Update.
    /// </summary>
    private float _pickChestDelay;

    /// <summary>
    /// Seconds until the next idle highlight effect on a random chest.
    /// </summary>
    private float _highLightTime;

    public float _defaultPrizeTweenDelay = 0.5f;

    public event Action<ClueBonusGame, ProgressivePickChest, ClueBonusGameModel.Prize> OnChestPick;

    public event Action<ClueBonusGame> OnStart;

    protected override void Awake()
    {
        // In edit mode only the base setup runs, so no model, UI or sound is created.
        base.Awake();
        if (!Application.isPlaying)
        {
            return;
        }
        _model = new ClueBonusGameModel(_configWeights.text, _useCustomBonusFromSymbolsPrizeBase);
        // Stores the prize base in the base class's tracking value.
        _trackingVal1 = _model.PrizeBase;
        if (_useAnimationController)
        {
            InitUIForAnimator();
        }
        else
        {
            InitUI();
        }
        if (FCSoundClip.IsValid(_introSound))
        {
            AudioPlayer.instance.PlaySoundEffect(_introSound, 0f, 1f, delegate(AudioSource source)
            {
                _introSource = source;
            }, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f);
        }
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        base.Start();
        _totalWinnings = _model._totalWinnings;
        // Shows the model's running total on the generic coin prize before any picks are made.
        _genericCoinPrize.SetQuantity((double)_totalWinnings, true);
        HandlePrizes(SyncType.Model);
        if (_totalCoinsCreditBalance != null)
        {
            _totalCoinsCreditBalance.Reset();
        }
        StartNewRound();
        _bumpSVX = new FCSoundClip[_model.INITIAL_PRIZES.Count];
        FCSoundClip[] goodPickSounds = AudioPlayer.instance._globalAudio._goodPickSounds;
        // If there are fewer good-pick sounds than prizes, the last sound is reused. For example,
        // 3 sounds and 5 prizes give sounds 0, 1, 2, 2, 2. With no sounds the entries stay unset.
        for (int i = 0; i < _model.INITIAL_PRIZES.Count; i++)
        {
            if (goodPickSounds.Length > 0)
            {
                if (i < goodPickSounds.Length)
                {
                    _bumpSVX[i] = goodPickSounds[i];
                }
                else
                {
                    _bumpSVX[i] = goodPickSounds[goodPickSounds.Length - 1];
                }
            }
        }
        // Without an animator, the game area starts collapsed on X and the intro collapsed on Y,
        // and IntroCor expands them.
        if (!_useAnimationController)
        {
            _gameAreaRoot.localScale = new Vector3(0f, 1f, 1f);
            _introRoot.localScale = new Vector3(1f, 0f, 1f);
            _introRoot.gameObject.SetActive(true);
            StartCoroutine(IntroCor());
        }
    }

    private IEnumerator IntroCor()
    {
        // Each yield of a plain value waits one frame, so the intro tween starts two frames after
        // Start.
        yield return 1;
        yield return 1;
        yield return _introRoot.DOScaleY(1f, 0.3f).WaitForCompletion();
        yield return new WaitForSeconds(_introDelay);
        _introRoot.DOScaleY(0f, 0.3f).OnComplete(delegate
        {
            _introRoot.gameObject.SetActive(false);
        });
        // Runs alongside the intro's 0.3 s collapse, so the game area opens while the intro
        // closes.
        _gameAreaRoot.DOScaleX(1f, 0.5f);
    }

    private void Update()
    {
        if (_pickChestDelay > 0f)
        {
            _pickChestDelay -= Time.deltaTime;
        }
        // Only in Playing, which StartNewRound sets after InitChests, so _chests is filled before
        // it is indexed here.
        if (_highlightFx != null && _state == State.Playing)
        {
            _highLightTime -= Time.deltaTime;
            if (_highLightTime <= 0f)
            {
                ProgressivePickChest progressivePickChest = _chests[UnityEngine.Random.Range(0, _chests.Count)];
                // If the random chest is already picked, this cycle shows nothing, but the timer
                // still resets.
                if (!progressivePickChest._clickedByUser)
                {
                    ParticleSystem highlight = UnityEngine.Object.Instantiate(_highlightFx);
                    highlight.transform.parent = _prizeViewsRoot;
                    // The effect is offset up and to the left of the chest centre.
                    highlight.transform.position = progressivePickChest.transform.position + new Vector3(-30f, 40f, 0f);
                }
                _highLightTime = UnityEngine.Random.Range(2f, 4f);
            }
        }
    }

    private void StartNewRound()
    {
        InitChests();
        _state = State.Playing;
        if (this.OnStart != null)
        {
            this.OnStart(this);
        }
    }

    private void InitUI()
    {
        if (_topBarPrefab != null)
        {
            _topBar = UnityEngine.Object.Instantiate(_topBarPrefab);
            _topBar.transform.SetParent(_uiRoot, false);
            _totalCoinsCreditBalance = _topBar._creditBalance;
            _hintLabel = _topBar._hintText;
        }
        for (int i = 0; i < _model.INITIAL_PRIZES.Count; i++)
        {
            // With premade panels the existing list entries are reused. Otherwise a panel is
            // instantiated and added below, so _panels ends with one panel per initial prize
            // either way.
            ClueBonusGamePanel clueBonusGamePanel = _premadePanels ? _panels[i] : (ClueBonusGamePanel)UnityEngine.Object.Instantiate((UnityEngine.Object)_panelPrefab);
            clueBonusGamePanel.gameObject.SetActive(true);
            // Shown amount is the starting multiplier times the last bet, for example 2.5 times a
            // bet of 100 gives 250.
            clueBonusGamePanel.SetPrizeAmount(_model._steps[0]._prizes[i] * (double)SlotMachine.instance._model._lastBetAmount, false, 0.5f);
            clueBonusGamePanel.Fill(_panelsSprite[i], _panelsColors[i], _model._numToComplete);
            if (_topBar != null && _topBar._prizesTexts.Count > 0)
            {
                // Moves the panel's amount text into the matching top bar slot, so the top bar
                // needs one text per prize.
                clueBonusGamePanel.ReparentTextTo(_topBar._prizesTexts[i]);
            }
            if (!_premadePanels)
            {
                clueBonusGamePanel.transform.SetParent(_panelsRoot, false);
                _panels.Add(clueBonusGamePanel);
            }
            Canvas.ForceUpdateCanvases();
        }
    }

    private void InitUIForAnimator()
    {
        for (int i = 0; i < _model.INITIAL_PRIZES.Count; i++)
        {
            ClueBonusGamePanel clueBonusGamePanel = _panels[i];
            clueBonusGamePanel.SetPrizeMultiplier(_model._steps[0]._prizes[i]);
            clueBonusGamePanel.Fill(_panelsSprite[i], _panelsColors[i], _model._numToComplete);
        }
        // The base points text is the source that AnimatePrizeAmounts later copies and flies into
        // each panel.
        _bonusPointsBaseText.text = _model.PrizeBase.ToString("N0");
    }

    public void AnimatePrizeAmounts()
    {
        int i = 0;
        for (int count = _panels.Count; i < count; i++)
        {
            Transform bonusTextCopy = FCUtils.InstantiateAsChild(_bonusPointsBaseText.transform, _bonusPointsBaseText.transform, true);
            float pause = 0f;
            // Delays are not chained: panel 0 waits 2 s, panels 1 and 2 wait 1 s, and the rest
            // start at once, all counted from this call.
            if (i == 0)
            {
                pause = 2f;
            }
            else if (i < 3)
            {
                pause = 1f;
            }
            ClueBonusGamePanel panel = _panels[i];
            double scaledMultiplier = _model._steps[0]._prizes[i] * 1000.0;
            // Scaling by 1000, truncating to ulong, then dividing keeps three decimals. For
            // example, a multiplier of 0.3333 and a base of 100 give 333.3 times 100, which is
            // 33330, so the amount is 33.33.
            ulong scaledPrize = (ulong)(scaledMultiplier * (double)_model.PrizeBase);
            double final = scaledPrize / 1000.0;
            bonusTextCopy.DOMove(panel._text.transform.position, 0.2f).SetDelay(pause).OnComplete(delegate
            {
                panel.SetPrizeAmount(final, true, 0.75f);
                // The flying copy is removed once its panel shows the amount.
                UnityEngine.Object.Destroy(bonusTextCopy.gameObject);
            });
        }
    }

    public void AnimateChestsShow()
    {
        int i = 0;
        for (int count = _chests.Count; i < count; i++)
        {
            _chests[i].transform.localScale = Vector3.zero;
            float duration = _chestAnimGroups[i] * 0.1f;
            _chests[i].transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(duration);
        }
        MusicController.instance.PlayBonusMusic(_music, 0f);
    }

    public void SkipIntro()
    {
        _animator.SetTrigger("Skip");
        _skipButton.SetActive(false);
        int i = 0;
        for (int count = _panels.Count; i < count; i++)
        {
            // Uses the same three-decimal truncation as AnimatePrizeAmounts, but sets each amount
            // at once without animation.
            double scaledMultiplier = _model._steps[0]._prizes[i] * 1000.0;
            ulong scaledPrize = (ulong)(scaledMultiplier * (double)_model.PrizeBase);
            double final = scaledPrize / 1000.0;
            _panels[i].SetPrizeAmount(final, false);
        }
        if (_introSource != null && _introSource.clip != null)
        {
            AudioPlayer.instance.FadeAudioSource(_introSource, 0.2f, 0f, 0f);
        }
        MusicController.instance.PlayBonusMusic(_music, 0f);
    }

    private void InitChests()
    {
        PickGameButton[] buttons = _pickButtons;
        // The tablet buttons are used only on non-widescreen and only if that set is not empty.
        if (!Brain._widescreen && _pickButtonsTablet.Length > 0)
        {
            buttons = _pickButtonsTablet;
        }
        foreach (PickGameButton pickGameButton in buttons)
        {
            ProgressivePickChest progressivePickChest = UnityEngine.Object.Instantiate(_chestPrefab);
            progressivePickChest._t.SetParent(pickGameButton.transform, false);
            progressivePickChest._uGUIButton = pickGameButton._button;
            // The uGUI button forwards to the chest, and the chest's OnClick comes back to
            // PickButtonOnClick, which returns whether the pick was accepted.
            progressivePickChest._uGUIButton.onClick.AddListener(progressivePickChest.OnClickEvent);
            progressivePickChest.OnClick += PickButtonOnClick;
            progressivePickChest.Show();
            progressivePickChest.SetForPicking();
            _chests.Add(progressivePickChest);
        }
    }

    private bool PickButtonOnClick(ProgressivePickChest chest)
    {
        if (_state != State.Playing)
        {
            return false;
        }
        // Unless this settings flag is set, clicks within 0.2 s of an accepted pick are rejected.
        if (!GameSettings.instance._isSegaOrAtlanta)
        {
            if (_pickChestDelay > 0f)
            {
                return false;
            }
            _pickChestDelay = 0.2f;
        }
        chest._clickedByUser = true;
        chest.Hide();
        // Increment before reading, so the first pick uses step 1. Once the last step is used,
        // CheckCompletion leaves Playing, so no further index is read.
        _currentStep++;
        ClueBonusGameModel.Step step = _model._steps[_currentStep];
        if (this.OnChestPick != null)
        {
            // Listeners such as ClueBonusGameHints run before the prize is animated.
            this.OnChestPick(this, chest, step._prize);
        }
        ShowPrize(step._prize, chest._uGUIButton.transform.position, false);
        switch (step._prize)
        {
            case ClueBonusGameModel.Prize.Wild:
                {
                    // A wild adds one reveal to every panel with no extra delay.
                    for (int j = 0; j < _panels.Count; j++)
                    {
                        PrizeReveal(j, chest, 1f, 0f);
                    }
                    PlaySound(_pickSVX[3]);
                    break;
                }
            case ClueBonusGameModel.Prize.Bump:
                {
                    if (_pickVFX != null && _pickVFX.Length > 0)
                    {
                        chest._clickFxPrefab = _pickVFX[0];
                    }
                    PlaySound(_pickSVX[3]);
                    // Finishes any bump still running so its amounts and sounds are applied before
                    // the new one starts.
                    DOTween.Complete("bump_seq");
                    _bumpSprite.gameObject.SetActive(true);
                    Vector3 position = _bumpSprite.position;
                    // The bump sprite enters from below the screen.
                    position.y = -500f;
                    _bumpSprite.position = position;
                    Sequence sequence = DOTween.Sequence().SetDelay(1f).SetId("bump_seq")
                        .OnComplete(delegate
                        {
                            _bumpSprite.gameObject.SetActive(false);
                        });
                    // Panels are visited from last to first, one 0.7 s elastic move each after a 1
                    // s delay. With five panels the sequence lasts 1 + 5 × 0.7 = 4.5 s and then
                    // hides the sprite.
                    for (int k = step._prizes.Count - 1; k >= 0; k--)
                    {
                        // Copied for the closure so each callback plays its own panel's bump
                        // sound.
                        int index = k;
                        ClueBonusGamePanel panel = _panels[k];
                        double stepPrize = step._prizes[k];
                        Tweener append = _bumpSprite.DOMove(panel._bumpPos.position, 0.7f).SetEase(Ease.InOutElastic).OnComplete(delegate
                        {
                            // Each panel gets this step's new multiplier times the last bet when
                            // the sprite reaches it.
                            panel.SetPrizeAmount(stepPrize * (double)SlotMachine.instance._model._lastBetAmount, true);
                            PlaySound(_bumpSVX[index]);
                        });
                        sequence.Append(append);
                    }
                    break;
                }
            case ClueBonusGameModel.Prize.FirstPrize:
                {
                    float delay = _defaultPrizeTweenDelay;
                    PrizeReveal(0, chest, 0.7f, delay);
                    PlaySound(_pickSVX[0]);
                    break;
                }
            case ClueBonusGameModel.Prize.SecondPrize:
                {
                    float delay = _defaultPrizeTweenDelay;
                    PrizeReveal(1, chest, 0.7f, delay);
                    PlaySound(_pickSVX[1]);
                    break;
                }
            case ClueBonusGameModel.Prize.ThirdPrize:
                {
                    float delay = _defaultPrizeTweenDelay;
                    PrizeReveal(2, chest, 0.7f, delay);
                    PlaySound(_pickSVX[2]);
                    break;
                }
            case ClueBonusGameModel.Prize.FourthPrize:
                {
                    float delay = _defaultPrizeTweenDelay;
                    PrizeReveal(3, chest, 0.7f, delay);
                    PlaySound(_pickSVX[3]);
                    break;
                }
            case ClueBonusGameModel.Prize.FifthPrize:
                {
                    float delay = _defaultPrizeTweenDelay;
                    PrizeReveal(4, chest, 0.7f, delay);
                    PlaySound(_pickSVX[4]);
                    break;
                }
        }
        CheckCompletion();
        return true;
    }

    private void PrizeReveal(int index, ProgressivePickChest chest, float animTime = 0.7f, float delay = 0f)
    {
        // The panel is told the total time of the move so its reveal lines up with the trail's
        // arrival, and it returns where the trail must land.
        Vector3 landPosition = _panels[index].RevealNext(animTime + delay);
        chest._prizeIndex = index;
        if (_pickVFX != null && _pickVFX.Length > index)
        {
            chest._clickFxPrefab = _pickVFX[index];
        }
        ParticleSystem trailFx = UnityEngine.Object.Instantiate(_trailVFX[index]);
        Transform trailT = trailFx.transform;
        trailT.position = chest._uGUIButton.transform.position;
        // The random control offset bends each trail differently, from 0 to 99 on X and -200 to
        // 199 on Y.
        HelperMethods.DOCurvedMove(trailT, landPosition, new Vector3(UnityEngine.Random.Range(0, 100), UnityEngine.Random.Range(-200, 200), 0f), animTime).SetDelay(delay).OnComplete(delegate
       {
           ParticleSystem landFx = UnityEngine.Object.Instantiate(_landVFX[index]);
           Transform landT = landFx.transform;
           landT.position = landPosition;
           UnityEngine.Object.Destroy(trailT.gameObject);
           PlaySound(_prizeHitsPanel);
       });
    }

    private void CheckCompletion()
    {
        // Ends once the last model step has been picked; the Playing check stops a second call
        // from repeating the ending.
        if (_state == State.Playing && _currentStep == _model._steps.Count - 1)
        {
            _state = State.Ending;
            AnimateWinPanel();
            // The remaining prizes appear after _prizeRevealDelay, and the end screen waits that
            // long plus _endScreenDelay, so it opens after them.
            StartCoroutine(ShowAllPrizesCor(_prizeRevealDelay));
            StartCoroutine(ShowEndScreen());
            UnsetChestsForPicking();
        }
    }

    private IEnumerator ShowEndScreen()
    {
        SetupEndScreen();
        _endScreenRoot.localScale = _endScreenPreScale;
        _endScreenRoot.gameObject.SetActive(true);
        string prizeName = _model._steps[_model._steps.Count - 1]._prize.ToString();
        // The logo to show is the end-screen child named after the final step's prize.
        Transform logo = HelperMethods.FindDeepChild(_endScreenRoot, prizeName);
        _endScreenCoins.text = _model._totalWinnings.ToString("N0");
        yield return new WaitForSeconds(_prizeRevealDelay + _endScreenDelay);
        _endScreenRoot.DOScale(Vector3.one, 0.3f).SetEase(_endScreenShowEase);
        if (logo != null)
        {
            logo.gameObject.SetActive(true);
        }
        if (_showCoinFountain)
        {
            Core.Get<BigWinText>().StartCoins(true, new Vector3(512f, 0f, 0f), null, BigWinText.BigWinType.Big, "Minigame", 205, string.Empty);
        }
        AudioPlayer.instance.PlaySoundEffect(_endScreenSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f);
        // The long tune starts 1.6 s later unless collect was pressed first. Its source is kept
        // for the fade in CollectButtonPressed.
        HelperMethods.CallAfterDelay(delegate
        {
            if (!_closingGame)
            {
                AudioPlayer.instance.PlaySoundEffect(new AudioPlayer.PlayParams(_endScreenLongTune)
                {
                    sourceCb = delegate(AudioSource source)
                    {
                        _endTuneSource = source;
                    },
                    almostFinishCb = delegate
                    {
                        if (_showCoinFountain)
                        {
                            Core.Get<BigWinText>().StopCoins();
                        }
                    },
                    almostFinishCbDelta = _almostFinishCbDelta
                });
            }
        }, 1.6f);
        // The collect button appears 0.5 s after the end screen starts to scale in.
        yield return new WaitForSeconds(0.5f);
        _endScreenButton.SetActive(true);
    }

    public void CollectButtonPressed()
    {
        _closingGame = true;
        if (_showCoinFountain)
        {
            Core.Get<BigWinText>().StopCoins();
        }
        if (_endTuneSource != null && _endTuneSource.clip != null)
        {
            AudioPlayer.instance.FadeAudioSource(_endTuneSource, 0.5f, 0f, 0f);
        }
        float delay = 0.5f;
        // With the animator, the outro trigger gets 1.5 s before EndGame; otherwise the chests and
        // prizes are removed after 1.6 s and EndGame runs after 0.5 s.
        if (_useAnimationController)
        {
            _animator.SetTrigger("Outro");
            delay = 1.5f;
        }
        else
        {
            HideAllChestsAndPrizes(1.6f);
        }
        StartCoroutine(EndGame(delay));
    }

    private void SetupEndScreen()
    {
        _endScreenButton.SetActive(false);
        int winningPanelIndex = GetWinningPanelIndex();
        int i = 0;
        for (int count = _panels.Count; i < count; i++)
        {
            ClueBonusGamePanel panel = _panels[i];
            if (i == winningPanelIndex)
            {
                // The winning panel is punched after the darken delay plus the punch delay; every
                // other panel is darkened.
                panel.transform.parent.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.7f, 0).SetDelay(_panelDarkenDelay + _panelPunchDelay);
            }
            else
            {
                panel.DarkenPremadePanel(_panelDarkenDelay, _panelPunchDelay);
            }
        }
        PlaySound(_panelFullSound, _panelPunchDelay);
    }

    private IEnumerator ShowAllPrizesCor(float delay)
    {
        yield return new WaitForSeconds(delay);
        int unrevealedIndex = 0;
        // Unrevealed prizes are used in chest order, one per chest the user did not pick, so the
        // model must hold at least that many.
        foreach (ProgressivePickChest chest in _chests)
        {
            if (!chest._clickedByUser)
            {
                ShowPrize(_model._unrevealedPrizes[unrevealedIndex], chest._uGUIButton.transform.position, true);
                chest.Hide();
                unrevealedIndex++;
            }
        }
    }

    private int GetWinningPanelIndex()
    {
        ClueBonusGameModel.Step step = _model._steps[_model._steps.Count - 1];
        // The model decides which panel the final step completes; that index selects both the
        // panel and its win effect.
        int result = _model.WinIndex(step);
        return result;
    }

    private void AnimateWinPanel()
    {
        int winningPanelIndex = GetWinningPanelIndex();
        _panels[winningPanelIndex].AnimateWin(_winVFX[winningPanelIndex]);
    }

    private void HideAllPrizes()
    {
        foreach (ProgressivePickPrize prizeView in _prizeViews)
        {
            UnityEngine.Object.Destroy(prizeView.gameObject);
        }
        _prizeViews.Clear();
    }

    private void HidePanelsUI()
    {
        if (_panelsRoot != null)
        {
            _panelsRoot.gameObject.SetActive(false);
        }
    }

    private void HideAllChestsAndPrizes(float delay)
    {
        StartCoroutine(HideAllChestsAndPrizesCor(delay));
    }

    private IEnumerator HideAllChestsAndPrizesCor(float delay)
    {
        yield return new WaitForSeconds(delay);
        foreach (ProgressivePickChest chest in _chests)
        {
            Destroy(chest.gameObject);
        }
        HideAllPrizes();
        HidePanelsUI();
    }

    private void ShowPrize(ClueBonusGameModel.Prize prize, Vector3 position, bool grayed)
    {
        if (_prizePrefab == null)
        {
            return;
        }
        StartCoroutine(ShowPrizeCor(prize, position, grayed));
    }

    private IEnumerator ShowPrizeCor(ClueBonusGameModel.Prize aPrize, Vector3 pos, bool gray)
    {
        yield return new WaitForSeconds(_showPrizeDelay);
        ProgressivePickPrize prizeView = UnityEngine.Object.Instantiate(_prizePrefab);
        prizeView.transform.parent = _prizeViewsRoot;
        prizeView.transform.position = pos;
        // Shows the prize entry whose tag matches the prize enum name, ignoring case.
        prizeView.Show(string.Empty, 1, gray, (ProgressivePickPrize.PrizeEntry p) => p._tag.ToLower() == aPrize.ToString().ToLower());
        _prizeViews.Add(prizeView);
    }

    private void UnsetChestsForPicking()
    {
        foreach (ProgressivePickChest chest in _chests)
        {
            chest.UnsetForPicking();
        }
    }

    private void AddCoins(double coins)
    {
        CreditBalance totalCoinsCreditBalance = _totalCoinsCreditBalance;
        // Tournament points use a sprite icon in the credit text; otherwise no icon is added.
        string customIcon = TournamentDataManager.instance.GuamStyleTournamentPoints() ? "<sprite=0>" : string.Empty;
        totalCoinsCreditBalance.AddCredits(coins, true, false, CreditBalanceModel.Giver.SlotMachineWin, customIcon);
    }

    public void SetHintText(string text)
    {
        if (_hintLabel == null)
        {
            return;
        }
        _hintLabel.text = text;
    }

    /// <summary>
    /// This game has no middle label (ProgressivePickGame's level text), so ClueBonusGameHints'
    /// middle texts show on the hint label.
    /// </summary>
    public void ShowMiddleText(string text)
    {
        SetHintText(text);
    }

    private void PlaySound(FCSoundClip sound, float delay = 0f)
    {
        if (FCSoundClip.IsValid(sound))
        {
            AudioPlayer.instance.PlaySoundEffect(sound, delay);
        }
    }
}
