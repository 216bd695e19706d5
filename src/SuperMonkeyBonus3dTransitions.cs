/*
 * Runs the bonus intro and outro for the hero monkey. StartIntro must run first: it saves the
 * monkey's parent and scale, reparents it under _monkeyRoot, and plays the leaves and sounds. It
 * then slides the UI root and game camera in, jumps the monkey onto the ball's position, and
 * shrinks the root. StartOutro relies on that saved state: it moves the monkey back to the ball,
 * moves the camera and UI away, and restores the monkey before calling onComplete.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;


public class SuperMonkeyBonus3dTransitions : MonoBehaviour
{
	public Transform _monkeyRoot;
	public Vector3 _monkeyIntroPosition;
	public SkeletonAnimation _leaves;
	public float _leavesDelay;
	public Camera _gameCamera;
	public GameObject _uiRoot;
	public float _monkeyDelay, _cameraDelay, _cameraAnimTime;
	public float _introHoldTime;

	public float _outroLeavesDelay;
	public float _outroCameraAnimTime, _outroEndDelay;

	public GameObject _introVfx;

    public FCSoundClip _introSfx;
    public FCSoundClip _ballHop;
    public FCSoundClip _transitionBackSfx;

	[Header("Animations")]
	public string _leavesIntro, _leavesOutro;

	private HeroMonkeyController _heroMonkey;
	private SuperMonkeyBonus3d _bonus;
	private Transform _oldHeroMonkeyRoot;
	private Vector3 _oldHeroMonkeyScale;

	public bool _outOfSlotMachine { get; private set; }
	public float _tmpExtraDelay { get; private set; }

	public void StartIntro(HeroMonkeyController heroMonkey, SuperMonkeyBonus3d bonus)
	{
		_heroMonkey = heroMonkey;
		_bonus = bonus;
		// Adds a random 4 to 6 seconds to _introHoldTime before the monkey jumps to the ball.
		_tmpExtraDelay = UnityEngine.Random.Range(4f, 6f);
		StartCoroutine(IntroCor(bonus._uiCamera, bonus._camera._camera));
	}
	IEnumerator IntroCor(Camera uiCam, Camera gameCam)
	{
		RectTransform rootRt = _uiRoot.GetComponent<RectTransform>();
		// The UI root starts offset, and its Y later slides to 0 over _cameraAnimTime.
		rootRt.anchoredPosition = new Vector2(512, 600);

		_oldHeroMonkeyRoot = _heroMonkey.transform.parent;
		_oldHeroMonkeyScale = _heroMonkey.transform.localScale;
		_heroMonkey.transform.SetParent(_monkeyRoot);

		yield return null;
		yield return null;
		_leaves.gameObject.SetActive(true);
		DoPlay(_leaves, _leavesIntro);
		_heroMonkey.PlayBonusIntro();
        AudioPlayer.instance.PlaySoundEffect(_introSfx);
        AudioPlayer.instance.PlaySoundEffect(_bonus._playerBall._bumpHitVo[0], 0.65f);
		yield return new WaitForSeconds(_monkeyDelay);

		SuperMonkeyBonusTriggerView.instance.HideBonusReadyToolTip();
		// Set once the monkey has left the slot machine; nothing here sets it back.
		_outOfSlotMachine = true;
		_heroMonkey.transform.ChangeLayersRecursively("3DSceneOrthographic");
		_heroMonkey.ChangeSortingLayer("FSW");

		yield return new WaitForSeconds(_cameraDelay);
		_heroMonkey.transform.DOLocalMove(_monkeyIntroPosition, 0.5f);
		_heroMonkey.transform.DOScale(1, 0.5f).OnComplete(() => _introVfx.SetActive(true));
		_gameCamera.gameObject.SetActive(true);
		_gameCamera.transform.DOLocalMove(Vector3.zero, _cameraAnimTime).SetEase(Ease.Linear);
		// Only the UI slide is awaited; the camera tween has the same duration and linear ease, so
		// both finish together.
		yield return rootRt.DOAnchorPosY(0, _cameraAnimTime).SetEase(Ease.Linear).WaitForCompletion();

		yield return new WaitForSeconds(_introHoldTime + _tmpExtraDelay);

		// The ball's world position is projected through the game camera, then unprojected through
		// the UI camera. This keeps the jump target matched to where the ball appears on screen.
		Vector3 screenPos = gameCam.WorldToScreenPoint(_bonus._playerBall.transform.position);
		Vector3 uiPos = uiCam.ScreenToWorldPoint(screenPos);
        AudioPlayer.instance.PlaySoundEffect(_ballHop);
		Vector3 diff = uiPos - _heroMonkey._ballTarget.position;
		// One jump of height 500 lasting 1 second, moving the monkey so that its _ballTarget lands
		// on the ball.
		yield return _heroMonkey.transform.DOJump(_heroMonkey.transform.position + diff, 500, 1, 1).SetEase(Ease.Linear).WaitForCompletion();

		// Moves the root onto the ball target while keeping the monkey's world position. The
		// scale-to-zero then collapses toward the ball.
		Vector3 monkeyPos = _heroMonkey.transform.position;
		_monkeyRoot.position = _heroMonkey._ballTarget.position;
		_heroMonkey.transform.position = monkeyPos;
		_monkeyRoot.DOScale(Vector3.zero, 0.35f).SetEase(Ease.InBack);
	}

	public void StartOutro(Vector3 ballPos, Action onComplete)
	{
		StartCoroutine(OutroCor(ballPos, onComplete));
	}

	IEnumerator OutroCor(Vector3 ballPos, Action onComplete)
	{
		// The intro left the root at zero scale, so it is restored before the monkey reappears.
		_monkeyRoot.localScale = Vector3.one;
		Vector3 diff = ballPos - _heroMonkey._ballTarget.position;
		_heroMonkey.transform.position += diff;
		_heroMonkey.PlayBonusOutro1();
		DoPlay(_leaves, _leavesOutro);
	    AudioPlayer.instance.PlaySoundEffect(_transitionBackSfx);
		yield return new WaitForSeconds(_outroLeavesDelay);
		Sequence seq = DOTween.Sequence();
		// After a 0.1 second delay, the monkey drops 500 units in 0.2 seconds, then the root rises
		// to 1600 above the monkey's starting Y over 1.5 seconds. Both targets use the Y read when
		// the sequence is built.
		seq
			.Append(_heroMonkey.transform.DOMoveY(_heroMonkey.transform.position.y - 500f, 0.2f).SetEase(Ease.Linear))
			.Append(_monkeyRoot.transform.DOMoveY(_heroMonkey.transform.position.y + 1600f, 1.5f).SetEase(Ease.Linear))
			.SetDelay(0.1f);

		// move the camera down
		_gameCamera.transform.DOLocalMove(Vector3.down * 8, _outroCameraAnimTime).SetEase(Ease.Linear);
		// Awaits only the UI move; the camera move shares its duration.
		yield return _uiRoot.transform.DOLocalMoveY(800, _outroCameraAnimTime).SetEase(Ease.Linear).WaitForCompletion();
		_gameCamera.gameObject.SetActive(false);
		_uiRoot.SetActive(false);
		yield return new WaitForSeconds(_outroEndDelay);
		RestoreHeroMonkey();
		SuperMonkeyBonusTriggerView.instance.ShowChangeText(0.5f);
		if (onComplete != null) onComplete();
	}

	/// <summary>
	/// Plays the named animation on track 0 only when the skeleton data contains it, and resets the
	/// track time to 0 so it starts from its first frame. Otherwise it logs an error and leaves the
	/// current animation running.
	/// </summary>
	public void DoPlay(SkeletonAnimation anim, string animationName, bool loop = false)
	{
		if (anim.state.Data.skeletonData.FindAnimation(animationName) != null)
		{
			anim.state.SetAnimation(0, animationName, loop);
			Spine.TrackEntry tr = anim.state.GetCurrent(0);
			if (tr != null) tr.Time = 0;
		}
		else Debug.LogErrorFormat("Animation not found: {0}", animationName);
	}

	/// <summary>
	/// Undoes the intro's reparenting, scale and layer changes using the values saved in IntroCor.
	/// </summary>
	void RestoreHeroMonkey()
	{
		_heroMonkey.transform.SetParent(_oldHeroMonkeyRoot);
		_heroMonkey.transform.localScale = _oldHeroMonkeyScale;
		_heroMonkey.transform.ChangeLayersRecursively("ReelsUnderlay");
		_heroMonkey.ChangeSortingLayer("Default");
		_heroMonkey.transform.localPosition = Vector3.zero;
		_heroMonkey.PlayBonusOutro2();
	}

}
