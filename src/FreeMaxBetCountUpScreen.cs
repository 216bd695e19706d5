/*
 * Shows the total won in free max-bet spins: a congratulations text is held, then faded out while
 * the counting credit display fades in, coins fountain and the total counts up. SetCoinTotal must
 * run before the window shows, since it sets the total and the count-up length from the win-to-bet
 * ratio. A screen click removes the fountain, stops sounds and hides, first stopping the count-up
 * and holding briefly if it had not finished.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class FreeMaxBetCountUpScreen : WindowV2
{
    public CanvasGroup _congratsTexts;
    public CreditBalance _countUp;
    public WindowButton _screenButton;
    public float _holdTime = 1f;
    public float _fadeInTime = 0.2f;
    public float _fadeOutTime = 0.4f;
    double _coinTotal;
    GameObject _coinFountain;
    float _countUpTime;
    GenericBigWinSounds _bigWinSounds;
    bool _countUpComplete;
    
    void Awake()
    {
        // The counter text starts fully transparent and the click target hidden until the fade
        // sequence begins.
        _countUp._textBox.FadeColor(0f, 0f, false);
        _screenButton.gameObject.SetActive(false);
        _bigWinSounds = SlotMachine.instance.GetMechanicsView<GenericBigWinSounds>();
    }
    
    protected override void OnAfterShow()
    {
        base.OnAfterShow();
        StartCoroutine(CountUpCor());
    }
    
    IEnumerator CountUpCor()
    {
        yield return new WaitForSeconds(_holdTime);
        Sequence countUpSequence = DOTween.Sequence();
        // The callback inserted at time 0 fires as the sequence starts, so coins, sound and
        // counting begin with the fades; the coroutine waits for the fades, then for the count-up
        // time.
        yield return countUpSequence.Append(_congratsTexts.DOFade(0f, _fadeOutTime)).Append(_countUp._textBox.DOFade(1f, _fadeInTime)).InsertCallback(0f,
            () => 
            {
                _screenButton.Init(this);
                _screenButton.gameObject.SetActive(true);
                GameObject coinFountain = Resources.Load(GameSettings.instance._footprint.coinFountain) as GameObject;
                if (coinFountain != null)
                {
                    _coinFountain = Instantiate(coinFountain);
                    _coinFountain.transform.position = new Vector3(transform.position.x, 0f, 0f);
                }
                _bigWinSounds.PlayEndFreeSpinsSound(_coinTotal);
                _countUp.AddCredits(_coinTotal, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, _countUpTime, false, false);
            }).WaitForCompletion();
        yield return new WaitForSeconds(_countUpTime);
        _countUpComplete = true;
    }
    
    public void SetCoinTotal(double amount)
    {
        _coinTotal = amount;
        // Win divided by last bet picks the big-win tier: 5000 won on a bet of 100 gives 50, and
        // the tier with the amount sets the count-up length.
        BigWinText.BigWinType bigWinType = BigWinText.GetBigWinType((float)amount / (float)SlotMachine.instance._model._lastBetAmount);
        _countUpTime = CreditBalance.AnimationTimeForWinAmountCountUp(bigWinType, amount);
    }
    
    public void ScreenClicked()
    {
        _screenButton.gameObject.SetActive(false);
        if (_coinFountain != null)
        {
            Destroy(_coinFountain);
        }
        _bigWinSounds.StopAllSounds();
        StartCoroutine(HideCor());
    }
    
    IEnumerator HideCor()
    {
        // After an early click the count animation is stopped and the screen waits _holdTime
        // before hiding.
        if (!_countUpComplete)
        {
            _countUp.StopCreditsAnimation(false);
            yield return new WaitForSeconds(_holdTime);
        }
        TryHide(false);
    }
}
