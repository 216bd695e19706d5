/*
 * Relays events from the runner's animations to RunningAnimationController, the reel sequence
 * controller, the slot machine, audio and effects. Awake caches
 * RunningAnimationController.instance, so that instance must already exist; each public method
 * then reads or forwards through the cached references.
 */
using DG.Tweening;
using UnityEngine;

public class SonicAnimationEvents : MonoBehaviour
{
	private RunningAnimationController _rac;
	private SonicFXController _SonicFXController;

	private void Awake()
	{
		_rac = RunningAnimationController.instance;
		_SonicFXController = base.gameObject.GetComponent<SonicFXController>();
	}

	public void OnBallStart()
	{
		if (!_rac._noBallSound)
		{
			AudioPlayer.instance.PlaySoundEffect(_rac._spinBall, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, checkSoundDict: false);
		}
	}

	public void OnRespinEnd()
	{
		// Returns the runner to the current speed config's X over 0.2 s and clears the flag that
		// lets a quick stop cancel the respin.
		_rac._runnerRoot.DOLocalMoveX(_rac._currentSpeedConfig.GetRunnerXPos(), 0.2f, snapping: false);
		_rac._reelSequenceController._respinAnimationRunning = false;
	}

	public void ShakeReels()
	{
		SlotMachine.instance._reelHolderAnimator.SetTrigger("ShakeReelsStart");
		Vector3 position = RunningAnimationController.instance._runnerPrefabController._DamagePositionHolder.position;
		Object.Instantiate(RunningAnimationController.instance._runnerPrefabController._effectsImpactPrefab, position, Quaternion.identity);
		ReelHolderSonicMachine.instance._fxController.ReelsDamage();
	}

	public void OnBounceAnimationStart()
	{
		// Turns the trail off for the bounce; OnBounceAnimationEnd turns it back on.
		_SonicFXController.SonicTrailGpuHack(state: false);
	}

	public void OnBounceAnimationEnd()
	{
		_SonicFXController.SonicTrailGpuHack(state: true);
	}

	public void OnRespinJumpEnd()
	{
		_rac._reelSequenceController.OnRespinJumpEnd();
	}

	public void AdjustRootY(float yOffset)
	{
		if (!Brain._widescreen)
		{
			// Relative move: the offset is added to the current local Y, and nothing happens on
			// widescreen.
			_rac._runnerRoot.DOLocalMoveY(yOffset + _rac._runnerRoot.localPosition.y, 0.3f, snapping: false);
		}
	}

	public void OnVictoryPoseEnd(float delay)
	{
		_rac.OnVictoryPoseEnd(delay);
	}
}
