/*
 * Drives the scatter jackpot bar. It shows each tier's prize as multiplier times bet, dims tiers
 * whose unlock bet is above the current bet, and gives buttons that set the bet to a tier's unlock
 * amount. It also moves highlight effects to the tier reached as jackpots appear through nudges.
 * Awake wires bet and spin events and reads the mechanic config, and Start hooks the nudge view
 * and reel stop. Both call OnDidNudge, and effects are cleared on spin start and on any bet
 * change. _prizeTexts follow _jackpotMultipliers by index, and the bar, text and button arrays
 * follow _minBetUnlock.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomScatterJackpotsBar : MonoBehaviour {

    private JackpotNudgeMechanicView _nudgeView;
    private CustomScatterJackpots _mechanic;
    private SlotMachine _slotMachine;
    /// <summary>
    /// Jackpots currently revealed: the nudge view's total minus its remaining nudges.
    /// </summary>
    private int _jpsShowing;
    private UiManagerSlotMachine _uiManagerSlotMachine;
    private FCSoundClip _betIncreaseSfx;

    public TextBoxProxy[] _prizeTexts;
    public TextBoxProxy[] _minBetTexts;
    public GameObject[] _inactiveBars;
    public Button[] _setBetLevelButtons;
    public FCSoundClip[] _tieredSfx;

    public GameObject _vfxEarnedHighlight;
    public GameObject _vfxOverHighlight;
    public GameObject _vfxJackpotEarned;
    public GameObject _vfxJackpotOver;

    /// <summary>
    /// Added once per tier to the effect scale: an increment of (0.1, 0.1, 0) gives (1.2, 1.2, 1)
    /// at tier 2.
    /// </summary>
    public Vector3 _vfxScaleIncrement;

    private void Awake() {
        _slotMachine = SlotMachine.instance;
        _uiManagerSlotMachine = _slotMachine._uiManagerSlotMachine;
        _mechanic = _slotMachine._model.GetCustomMechanics<CustomScatterJackpots>();

        _slotMachine.OnSpinStart += OnSpinStart;
        _slotMachine.OnBetAmountChange += OnBetAmountChange;
        // Fills texts and bar states for the starting bet before any change event arrives.
        OnBetAmountChange(_slotMachine._model._currentBetAmount);

        _betIncreaseSfx = _uiManagerSlotMachine._betPlus.GetComponent<CustomBetButtonSounds>()._singleSound;

        for (int i = 0; i < _minBetTexts.Length; i++) {
            _minBetTexts[i].text = _mechanic._minBetUnlock[i].ToString("N0");
        }

        DisableAllVfx();
        SetupButtons();
    }

    private void Start() {
        _nudgeView = _slotMachine.GetMechanicsView<JackpotNudgeMechanicView>();
        _slotMachine.OnReelsStopped += OnDidNudge;
        _nudgeView.OnDidNudge += OnDidNudge;
    }

    private void OnDestroy() {
        _slotMachine.OnReelsStopped -= OnDidNudge;

        _nudgeView.OnDidNudge -= OnDidNudge;
        _slotMachine.OnBetAmountChange -= OnBetAmountChange;
        _slotMachine.OnSpinStart -= OnSpinStart;
    }

    private void OnDidNudge() {
        _jpsShowing = _nudgeView._totalJackpots - _nudgeView._remainingNudges;
        // Tier counts revealed jackpots beyond the trigger count: 8 shown with a trigger count of
        // 6 gives tier 2. A negative tier shows no effect and plays no sound.
        int tier = _jpsShowing - _mechanic._triggerCount;
        
        if (tier >= 0) {
            // Capped at _maxUnlocked. Below the last multiplier the earned highlight moves to that
            // bar; at the last one every effect is cleared and the jackpot-earned effect is shown.
            int numEarned = Mathf.Min(tier, _mechanic._maxUnlocked);
            if (numEarned < _mechanic._jackpotMultipliers.Length - 1) {
                Vector3 newScale = Vector3.one + (numEarned * _vfxScaleIncrement);
                MoveAndResetParticles(_vfxEarnedHighlight, _inactiveBars[numEarned].transform.position, newScale);
            }
            else {
                DisableAllVfx();
                _vfxJackpotEarned.SetActive(true);
            }

            // A tier above what the bet unlocks gets the over highlight at its own bar, or the
            // jackpot-over effect at the last tier.
            if (tier > numEarned) {
                if (tier < _mechanic._jackpotMultipliers.Length - 1) {
                    Vector3 newScale = Vector3.one + (tier * _vfxScaleIncrement);
                    MoveAndResetParticles(_vfxOverHighlight, _inactiveBars[tier].transform.position, newScale);
                }
                else {
                    _vfxOverHighlight.SetActive(false);
                    _vfxJackpotOver.SetActive(true);
                }
            }

            // The sound is indexed by the uncapped tier; an index past the array or an invalid
            // clip plays nothing.
            PlayTierSfx(tier);
        }
    }

    private void OnBetAmountChange(double betAmount) {
        for (int i = 0; i < _prizeTexts.Length; i++) {
            double mult = _mechanic._jackpotMultipliers[i];
            // "C0" formats as currency with no decimals in the current culture.
            _prizeTexts[i].text = (mult * betAmount).ToString("C0");
        }

        for (int i = 0; i < _inactiveBars.Length; i++) {
            // A bar is dimmed while the model's current bet is below that tier's unlock amount.
            _inactiveBars[i].SetActive(_slotMachine._model._currentBetAmount < _mechanic._minBetUnlock[i] );
        }

        DisableAllVfx();
    }

    private void OnSpinStart() {
        DisableAllVfx();
    }

    private void DisableAllVfx() {
        _vfxEarnedHighlight.SetActive(false);
        _vfxJackpotEarned.SetActive(false);
        _vfxOverHighlight.SetActive(false);
        _vfxJackpotOver.SetActive(false);
    }

    private void PlayTierSfx(int sfxIndex) {
        if (sfxIndex < _tieredSfx.Length && FCSoundClip.IsValid(_tieredSfx[sfxIndex])) {
            AudioPlayer.instance.PlaySoundEffect(_tieredSfx[sfxIndex]);
        }        
    }

    private void MoveAndResetParticles(GameObject particleParent, Vector3 newPos, Vector3 newScale) {
        // Deactivating before moving and reactivating after makes the effect start again from
        // being enabled at its new place.
        particleParent.SetActive(false);
        
        particleParent.transform.position = newPos;
        particleParent.transform.localScale = newScale;

        particleParent.SetActive(true);
    }


    private void SetupButtons() {
        for (int i = 0; i < _setBetLevelButtons.Length; i++) {
            // Copied to a local so each listener captures its own tier amount rather than the
            // shared loop variable.
            int bet = _mechanic._minBetUnlock[i];
            _setBetLevelButtons[i].onClick.AddListener( () => SetBetButton(bet));
        }
    }

    private void SetBetButton(double bet) {
        // Clicks do nothing while the bet can't change or a spin is under way.
        if (_slotMachine.CanChangeBet() && !_slotMachine.IsSpinningOrEndOfSpin) {
            _slotMachine.SetBetIndexByAmount(bet);
            PlayBetIncreaseSfx();
            FC.Debug.Log("CustomScatterJackpotsView: SetBetButton - bet set by jackpot bar button.");
        }
    }

    private void PlayBetIncreaseSfx() {
        if (FCSoundClip.IsValid(_betIncreaseSfx)) {
            AudioPlayer.instance.PlaySoundEffect(_betIncreaseSfx);
        }
    }
}
