/*
 * Shows a full-screen panel that announces the animals remaining and then counts a jackpot value
 * upward. SetInitial sets both balances instantly and seeds the running totals. Show adds to those
 * totals and opens the panel. Once the panel is open, a DOTween sequence holds, swaps the
 * remaining text for the jackpot text, animates the credits, holds again and closes. Hide jumps
 * the jackpot display to the running total and kills any sequence still playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BonusJackpotIncreaseSlider : MonoBehaviour
{
    public Transform _t;
    public Transform _background;
    public Vector3 _tabletPos;
    public FullScreenWindowAnimator _anim;
    public CanvasGroup _bonusJackpotTitleText;
    public CanvasGroup _animalsRemainingText;
    public TextBoxProxy _animalsRemainingNumberText;
    public CanvasGroup _jackpotValueText;
    public CanvasGroup _animalValueTitleText;
    public CanvasGroup _animalValueText;

    [SerializeField] private CreditBalance _jackpotValue;
    [SerializeField] private CreditBalance _animalValue;

    public float _textFadeInTime;
    public float _textHoldTime;
    public float _creditIncreaseTime;

    [Header("Sounds")]
    public FCSoundClip _sfxOpen;
    public FCSoundClip _sfxClose;
    public FCSoundClip _sfxCountUp;
    public FCSoundClip _sfxTransition;

    private Sequence _showSequence;
    private double _actualCredits;
    private double _actualAnimalValue;

    private void Awake()
    {
        // Leaves only the animals-remaining text visible, which is the first thing the sequence
        // shows.
        ResetAlphasForShow();

        if(!Brain._widescreen)
        {
            _background.localPosition = _tabletPos;
        }

        _actualCredits = 0;
        _actualAnimalValue = 0;
    }

    IEnumerator Start()
    {
        // Yielding a plain value waits one frame before the background is hidden.
        yield return 1;

        _background.gameObject.SetActive(false);
    }

    public void SetInitial(double credits, double animalValue)
    {
        // These totals are what Hide snaps the display to, so they must match what the balances
        // show.
        _actualCredits = credits;
        _actualAnimalValue = animalValue;

        _jackpotValue.Reset();
        _jackpotValue.AddCredits(credits, true);
        _animalValue.Reset();
        _animalValue.AddCredits(animalValue, true);
    }

    public void Show(int animalsRemaining, double credits, double animalValue)
    {
        _background.gameObject.SetActive(true);

        _animalsRemainingNumberText.text = animalsRemaining.ToString();

        // The totals grow by the increment, and the display later animates only that increment.
        // For example, SetInitial(100, …) followed by Show(…, 50, …) gives _actualCredits = 150.
        _actualCredits += credits;
        _actualAnimalValue += animalValue;

        _anim.Show(this, delegate{
            
            TextsFadeInSequence(credits, animalValue);
            
        });

        AudioPlayer.instance.PlaySoundEffect(_sfxOpen);
    }

    private void ResetAlphasForShow()
    {
        _animalsRemainingText.alpha = 1f;
        _jackpotValueText.alpha = 0f;
        _bonusJackpotTitleText.alpha = 0f;
        _animalValueTitleText.alpha = 0f;
        _animalValueText.alpha = 0f;
    }

    private void TextsFadeInSequence(double credits, double animalValue)
    {
        // Total length is hold + fade + fade + credit time + hold, and the panel closes at the
        // end.
        _showSequence = DOTween.Sequence()
        // Wait, then fade out the animals remaining text
        .AppendInterval(_textHoldTime)
        .Append(_animalsRemainingText.DOFade(0f, _textFadeInTime))
        .AppendCallback(()=>{AudioPlayer.instance.PlaySoundEffect(_sfxTransition);})
        // Fade in jackpot value
        .Append(_jackpotValueText.DOFade(1f, _textFadeInTime).OnComplete(() => {

            AudioPlayer.instance.PlaySoundEffectForTime(_sfxCountUp, _creditIncreaseTime);
            // The count-up sound lasts exactly as long as the credit animation.
            _jackpotValue.AddCredits(credits, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, _creditIncreaseTime);
        }))
        // Wait for credits, add more time to display credits before hiding
        .AppendInterval(_creditIncreaseTime + _textHoldTime)
        .AppendCallback(() => {
            AudioPlayer.instance.PlaySoundEffect(_sfxClose);
            _anim.Hide(this, ResetAlphasForShow);
            // Clearing the reference means a later Hide does not try to kill a sequence that has
            // already finished.
            _showSequence = null;
        });
    }

    public void Hide()
    {
        _jackpotValue.Reset();
        // If Hide interrupts a count-up, the display still ends on the full accumulated total.
        _jackpotValue.AddCredits(_actualCredits, true);

        _anim.Hide(this, ResetAlphasForShow);

        if(_showSequence != null)
        {
            _showSequence.Kill();
        }
    }
}
