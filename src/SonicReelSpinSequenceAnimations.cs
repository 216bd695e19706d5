/*
 * Plays the runner's respin animations in answer to ReelSpinManager events. A single-reel respin
 * switches the runner to rocket speed and tweens it over the reel. It then triggers the jump and
 * shakes the reels. OnRespinJumpEnd restores the saved speed and runs the runner back in from off
 * screen. The special respin walks the runner into place and can be cancelled by a quick stop
 * while _respinAnimationRunning is set.
 */
using DG.Tweening;
using UnityEngine;

public class SonicReelSpinSequenceAnimations : MonoBehaviour
{
	public float _respinJumpToTime;

	public float _runFromLeftTime;

	public float _delayRunFromLeft;

	public float _respinJumpReelAnimDelay;

	public float _quickSpinCancelTime;

	public FCSoundClip _respinSound;

	public float _offscreenX;

	[HideInInspector]
	public bool _respinAnimationRunning;

	private ReelSpinManager _rsm;

	private RunningAnimationController _rac;

	private float _originalXPos;

	private RunningAnimationController.RunnerSpeedConfig _originalSpeed;

	private void Awake()
	{
		// _rac stays null until this event fires; the handler also registers this object as the
		// controller's reel sequence controller.
		RunningAnimationController.OnCreated += OnRacCreated;
		_rsm = ReelSpinManager.instance;
		_rsm.PlaySingleReelRespinAnimation += PlayRespinJumpAnimation;
		_rsm.PlayRespinAnimation += PlaySpecialRespinAnimation;
		_rsm.OnQuickStop += OnQuickStop;
	}

	private void OnRacCreated(RunningAnimationController rac)
	{
		_rac = rac;
		_rac._reelSequenceController = this;
	}

	private void OnDestroy()
	{
		RunningAnimationController.OnCreated -= OnRacCreated;
		_rsm.PlaySingleReelRespinAnimation -= PlayRespinJumpAnimation;
		_rsm.PlayRespinAnimation -= PlaySpecialRespinAnimation;
	}

	public void PlayRespinJumpAnimation(int reelId, float timeRemaining)
	{
		// Saved so OnRespinJumpEnd can switch back after the rocket speed used for the jump.
		_originalSpeed = _rac._currentSpeedConfig;
		_rac.ChangeSpeed(_rac._runnerRocketConfig, 0f, noTweens: true);
		Vector3 reelPosition = ReelManagerView.instance.GetReelPosition(reelId);
		Camera symbols = CameraLocator.instance._symbols;
		// The reel's position goes to screen space through the symbols camera, then back to world
		// space through the upper 3D camera. The z value is the runner's depth from that camera,
		// so the target lands in the runner's plane.
		Vector3 position = symbols.WorldToScreenPoint(reelPosition);
		Camera _3DSceneAbove = Camera3DController.instance._3DSceneAbove;
		position.z = _rac._runnerRoot.position.z - _3DSceneAbove.transform.position.z;
		Vector3 target = _3DSceneAbove.ScreenToWorldPoint(position);
		_rac.KillRunnerXPosTweens();
		// World X to return to once the jump ends.
		_originalXPos = _rac._runnerRoot.position.x;
		_rac._runnerRoot.DOMoveX(target.x, _respinJumpToTime).OnComplete(delegate
		{
			_rac._runner.SetTrigger("RespinJump");
		});
		// Timed apart from the move tween: the shake fires _respinJumpReelAnimDelay seconds after
		// the move should finish.
		HelperMethods.CallAfterDelay(delegate
		{
			SlotMachine.instance._reelHolderAnimator.SetTrigger("SingleReelRespinShake");
		}, _respinJumpToTime + _respinJumpReelAnimDelay);
	}

	public void OnRespinJumpEnd()
	{
		_rac.ChangeSpeed(_originalSpeed, 0f, noTweens: true);
		// Snaps the runner off screen at _offscreenX, then after _delayRunFromLeft it runs back to
		// the saved X.
		_rac._runnerRoot.localPosition = new Vector3(_offscreenX, _rac._runnerRoot.localPosition.y, _rac._runnerRoot.localPosition.z);
		HelperMethods.CallAfterDelay(delegate
		{
			_rac._runnerRoot.DOMoveX(_originalXPos, _runFromLeftTime);
		}, _delayRunFromLeft);
	}

	public void PlaySpecialRespinAnimation()
	{
		// Set before the move so a quick stop during the walk-in also cancels it.
		_respinAnimationRunning = true;
		_rac.KillRunnerXPosTweens();
		_rac._runnerRoot.DOLocalMoveX(_rac._runnerWalkConfig.GetRunnerXPos(), 0.2f).OnComplete(delegate
		{
			_rac._runner.SetTrigger("Respin");
			_rac._runner.SetTrigger("Grounded");
			AudioPlayer.instance.PlaySoundEffect(_respinSound);
		});
	}

	private void OnQuickStop()
	{
		if (_respinAnimationRunning)
		{
			_rac._runner.SetTrigger("CancelRespin");
			_rac._runnerRoot.DOLocalMoveX(_rac._currentSpeedConfig.GetRunnerXPos(), 0.2f);
			_respinAnimationRunning = false;
		}
	}
}
