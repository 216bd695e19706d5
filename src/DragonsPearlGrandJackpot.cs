/*
 * Plays the grand jackpot banner. It first credits the player with the progressive prize pool
 * scaled by the last bet, then runs a Spine in, loop and out sequence with big-win coins and a
 * count-up on the banner's own credit display. The count-up sound is set to stop after
 * _countUpTime + _delayBeforeClose + _animOutTime and is faded over the last second of the hold.
 * Afterwards the stand-alone jackpot counter is zeroed when the mechanic has a tourney key, and
 * the banner destroys itself.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class DragonsPearlGrandJackpot : CustomSingleSymbolReelJackpotBanner
{
    public FCSoundClip _triggerSound;

    public SkeletonAnimation _anim;
    public float _animInTime;
    public string _animIn;
    public string _animLoop;
    public float _animOutTime;
    public string _animOut;
    public float _countUpTime;
    public float _delayBeforeClose;

    public override IEnumerator PlayAnimationCor()
    {
        ProgressiveLite progLite = SlotMachine.instance._model.GetCustomMechanics<ProgressiveLite>();
        // The ulong division drops any fraction before the bet multiplies it; with sample values
        // 2500 and 1000 the quotient is 2, which a bet of 50 turns into 100.
        double winnings = (double)((ulong)progLite._prizePoolWinnings / ProgressiveLite.PRIZEPOOL_MOD) * SlotMachine.instance._model._lastBetAmount;
        // The player's balance is credited here, before any animation; the banner and last-win
        // displays below only count up the same amount.
        Brain.instance._credits.AddCredits(winnings, false, CreditBalanceModel.Giver.SlotMachineWin);
        _creditBalance.gameObject.SetActive(false);

        _anim.state.SetAnimation(0, _animIn, false);
        // The loop is queued to follow the intro after _animInTime.
        _anim.state.AddAnimation(0, _animLoop, true,_animInTime);

        // Big win text
        Core.Get<BigWinText>().StartCoins(inBonusGame: true,  startPos: new Vector3(512, 0f, 0f), bigWinTitle: null);

        AudioPlayer.instance.PlaySoundEffect(_triggerSound);

        yield return new WaitForSeconds(_animInTime);

        AudioSource countUpSource = null;
        // countUpSource is assigned by the callback and used later for the fade.
        AudioPlayer.instance.PlaySoundEffect(_countUpLoop, sourceCb: (src) => countUpSource = src, stopAfterTime: _countUpTime + _delayBeforeClose + _animOutTime);
        _creditBalance.gameObject.SetActive(true);
        _creditBalance.Reset();

        yield return null;


        _creditBalance.AddCredits(winnings, false, false, CreditBalanceModel.Giver.SlotMachineWin, timeOverride: _countUpTime);
        CreditBalance.instanceLastWin.AddCredits(winnings, false, false, CreditBalanceModel.Giver.SlotMachineWin, timeOverride: _countUpTime);
        // Adding to the spin summary makes the jackpot part of this spin's total payout.
        SlotMachine.instance._model._currentSpinResultSummary._totalPayout += winnings;

        yield return new WaitForSeconds(_countUpTime);
        // One second is taken off because the fade below fills it, so the total hold after the
        // count-up equals _delayBeforeClose.
        yield return new WaitForSeconds(_delayBeforeClose-1);

        // DOTween fades the count-up volume to zero over one second.
        countUpSource.DOFade(0f, 1f);
        yield return new WaitForSeconds(1);

        Core.Get<BigWinText>().StopCoins();
        _creditBalance.gameObject.SetActive(false);

        _anim.state.SetAnimation(0, _animOut, false);

        yield return new WaitForSeconds(_animOutTime);

        // Reset jackpot in the stand-alone counter to $0.
        if (progLite._tourneyKey.IsNotEmpty()) JackpotCounterManager.instance.SetWin(progLite._tourneyKey, 0);
        Destroy(gameObject);
    }
}
