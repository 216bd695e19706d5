/*
 * Relays calls to the SonicBonusGame instance and to the RunningAnimationController singleton.
 * Every public method takes no argument or one string, which are the shapes Unity animation events
 * can invoke. Most methods forward straight through. The ground-speed pair shares
 * _originalGroundSpeed: IncreaseGroundSpeedMod saves the controller's value before overriding it,
 * and RestoreGroundSpeedMod writes that saved value back, so they are meant to run in that order.
 * StopRunning drives the shared controller directly: it changes speed, zooms each camera animator
 * and switches the runner's Animator into its bonus state.
 */
using UnityEngine;

public class SonicBonusAnimationHelper : MonoBehaviour
{
    public SonicBonusGame _bonusGame;
    public float _groundSpeedModIncrease;
    float _originalGroundSpeed;

    public void SetSonicAnim(string anim)
    {
        _bonusGame.SetSonicAnim(anim);
    }

    public void DoVictoryPose()
    {
        // The runner's pose index is set on the controller's Animator before the bonus game is
        // asked for the VictoryPose animation.
        RunningAnimationController.instance._runner.SetInteger("VictoryPoseIndex", 3);
        SetSonicAnim("VictoryPose");
    }

    public void SetupBoard()
    {
        _bonusGame.SetupBoard(false);
    }

    public void AnimPlaySfx(string sfx)
    {
        _bonusGame.AnimPlaySfx(sfx);
    }

    public void ShowEggmanHit()
    {
        _bonusGame.ShowEggmanHit();
    }

    public void ShowPrizeIncrease()
    {
        _bonusGame.ShowPrizeIncrease();
    }

    public void OnStartFireworks()
    {
        _bonusGame.OnFireworksStart();
    }

    public void PlayEggmanExplosionVfx()
    {
        _bonusGame.PlayEggmanDefeatVfx();
    }

    public void IncreaseGroundSpeedMod()
    {
        // Calling this twice before a restore saves the already-raised value, so the restore
        // returns to that value instead.
        _originalGroundSpeed = RunningAnimationController.instance._groundSpeedMod;
        RunningAnimationController.instance._groundSpeedMod = _groundSpeedModIncrease;
    }

    public void RestoreGroundSpeedMod()
    {
        // If no increase ran first, this writes the float default of 0.
        RunningAnimationController.instance._groundSpeedMod = _originalGroundSpeed;
    }

    public void StopRunning()
    {
        // Uses the second entry of _roundRunConfigs, so that array needs at least two entries.
        RunningAnimationController.instance.ChangeSpeed(_bonusGame._roundRunConfigs[1], 0, false);

        foreach (var camAnim in RunningAnimationController.instance._camAnims)
        {
            camAnim.Animate("SonicBonusZoom");
        }

        Animator runner = RunningAnimationController.instance._runner;
        // The bonus flag is set before the Tapping trigger fires.
        runner.SetBool("BonusGame", true);
        runner.SetTrigger("Tapping");
        HelperMethods.ChangeLayer(runner.gameObject, Layers.scene3dAboveAllId, true);
    }

    public void FadeMusic()
    {
        MusicController.instance.StopMusic();
    }

    public void PlayEggmanTaunt()
    {        
        RunningAnimationController.instance.RandomEggmanTaunt();        
    }

    public void PlayEggmanAnim(string trigger)
    {
        RunningAnimationController.instance.EggmanAnimTrigger(trigger);
    }

    public void PlayEggmanVo()
    {
        _bonusGame.PlayEggmanVo();
    }

    public void ShowExclamationPoint()
    {
        _bonusGame.ToggleExclamationPoint(true);
    }

    public void HideExclamationPoint()
    {
        _bonusGame.ToggleExclamationPoint(false);
    }

    public void StartTransitionIn()
    {
        _bonusGame.StartTransitionIn(false);
    }

    public void AbsorbAnimalContainers()
    {
        _bonusGame.AbsorbAnimalContainers();
    }

    public void StartScoreTallyUp()
    {
        _bonusGame.StartScoreTallyUp();
    }

    public void EndGameTransition()
    {
        _bonusGame.EndGameTransition();
    }

    public void EndGameComplete()
    {
        _bonusGame.EndGameComplete();
    }

    public void DisableEggman()
    {
        _bonusGame.EggmanRootSetActive(false);
    }

    public void UpdateAnimalPrizeView(string playSound = "")
    {
        // Only the exact string "play" turns the sound on; the empty default and any other text
        // turn it off.
        _bonusGame.UpdateAnimalPrizeView(playSound == "play");
    }

    public void PrizeIncreaseShowing()
    {
        _bonusGame.PrizeIncreaseShowing();
    }

    public void SetUpAllAnimalPrizesValue ()
    {
        _bonusGame.SetUpAllAnimalPrizesValue();
    }

    public void SkippableIntroStarted()
    {
        _bonusGame.SkippableIntroStarted();
    }
}
