using System.Collections;
using UnityEngine;
using DG.Tweening;

public class CustomSingleSymbolReelJackpotBanner : MonoBehaviour
{
    public FCSoundClip _countUpLoop = null;
    public CreditBalance _creditBalance = null;
    public CanvasGroup _collectButton = null;
    public Animator _animator = null;
    public GameObject _clickCatcher = null;
    private AudioSource _countUpSource = null;

    // player can only close the banner after _creditBalance & the portrait instance counts up
    private bool _canClose = false;

    private ProgressiveLite _progLite;
    
    public virtual IEnumerator PlayAnimationCor()
    {
        _clickCatcher.SetActive(true); // enable click catcher to prevent player from spamming auto spin during jp wins
        Core.Get<BigWinText>().StartCoins(true, new Vector3(512F, 0F, 0F), null);
        _progLite = SlotMachine.instance._model.GetCustomMechanics<ProgressiveLite>();
        // Prize pool winnings are a fixed-point multiplier of the bet: with PRIZEPOOL_MOD 100, 250
        // winnings at a bet of 10 pays 25.
        double winnings = (double)_progLite._prizePoolWinnings / (double)ProgressiveLite.PRIZEPOOL_MOD * (double)SlotMachine.instance._model._lastBetAmount;

        bool has = _progLite._tourneyKey.IsNotEmpty();
        if (has)
        {
            JackpotCounterManager.instance.SetWin(_progLite._tourneyKey, 0d);
        }

        
        // The model balance is credited straight away; the view balances below only count up to
        // show it.
        Brain.instance._credits.AddCredits(winnings, false, CreditBalanceModel.Giver.SlotMachineWin, 0d, false);
        _countUpSource = null;
        AudioPlayer.instance.PlaySoundEffect(_countUpLoop, 0f, 1f, src => _countUpSource = src);
        // Reset before the count up so the banner balance starts from zero and shows only this
        // jackpot.
        _creditBalance.Reset();
        yield return null;

        // time all script runs off this single variable
        float countUpTime = SlotMachine.instance._themeConfig._bigWinCountUpOverrides[2]; // 0 is modest, 1 is big, 2 is super

        _creditBalance.AddCredits(winnings, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, countUpTime, false, false);

        // show the collect button once the count up is done; only then can the banner close
        _collectButton.DOFade(1F, 0.2F).SetDelay(countUpTime).OnComplete(() =>
        {
            _canClose = true;
        });

        CreditBalance.instanceLastWin.AddCredits(winnings, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, countUpTime, false, false);

        // Adds the jackpot to this spin's total payout summary as well as to the balances.
        SlotMachine.instance._model._currentSpinResultSummary._totalPayout += winnings;
    }

    public void Hide()
    {
        // Clicks before the collect button finishes fading in are ignored.
        if (_canClose)
        {
            Core.Get<BigWinText>().StopCoins();
            _animator.SetTrigger("Close");  // psuedo fades out the banner
            _clickCatcher.SetActive(false); // disable click catcher
        }
    }

    public void OnAnimComplete()
    {
        // Resets the jackpot counter again on close, as on open, so it reads zero once the banner
        // is gone.
        bool has = _progLite._tourneyKey.IsNotEmpty();
        if (has)
        {
            JackpotCounterManager.instance.SetWin(_progLite._tourneyKey, 0d);
        }
        // Fades the count up loop if it is still playing; the source is only known after the sound
        // callback has run.
        if(_countUpSource != null && _countUpSource.isPlaying)
        {
            AudioPlayer.instance.FadeAudioSource(_countUpSource, 0.2f, 0f, 0f, false, true, false);
        }
        Destroy(gameObject);    // called as an anim event. kill the banner when it's complete
    }
}
