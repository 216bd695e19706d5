/*
 * Plays a DOTween transform effect (move, scale and/or rotate) on its GameObject, once when
 * enabled or repeatedly at a randomized interval driven from Update. Init captures the local
 * position, rotation and scale. SetValue stops earlier tweens when set to Restart and resets the
 * transform to the captured values unless looping is Incremental. It then starts each enabled
 * tween toward an end value: the captured value or an override, plus an optional random offset.
 * Hide replays the effect, then deactivates or destroys the object after the effect's estimated
 * total duration.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class SD_GameObjectFX : MonoBehaviour {
	public enum HideMode {Hide,Destroy}
	public HideMode _HideMode;

	public enum OnDuplicate {Restart,Ignore}
	public OnDuplicate _OnDuplicate;

	public string _FXName="Scale In";
	public float _delayStartingTime=0;
	public int _nTimes=1;

	public bool  _playOnAwake=true;
	public float _playEvery=0f;
	public float _playEveryRandom=0f;

	public SD_RandomTransforms _RandomTransform = new SD_RandomTransforms();

	public Vector3 _originalPosition;
	public Vector3 _originalRotation;
	public Vector3 _originalLocalScale;

	public bool _moveEnabled=false;
	public bool _randomMoveEnabled=false;
	public bool _overrideStartMoveValue=false;
	public bool _overrideEndMoveValue=false;
	/// <summary>
	/// Set by Init, OnEnable and the end of each repeat wait, and cleared while a wait runs, so
	/// Update starts at most one WaitForNextApply at a time.
	/// </summary>
	private bool _isReadyForApply=false;
	public Vector3 _startMovePosition=Vector3.zero;
	public Vector3 _endMovePosition=Vector3.zero;
	public Vector3 _randomMoveMin=Vector3.zero;
	public Vector3 _randomMoveMax=Vector3.zero;
	[Header("Tween settings")]
	private Tween _myTweenMove;

	public bool _randomScaleEnabled=false;
	public bool _scaleEnabled=false;
	public bool _overrideStartScaleValue=false;
	public bool _overrideEndScaleValue=false;
	public Vector3 _startScale=Vector3.zero;
	public Vector3 _endScale=Vector3.zero;
	public Vector3 _randomScaleMin=Vector3.zero;
	public Vector3 _randomScaleMax=Vector3.zero;

	public bool _rotationEnabled=false;
	public bool _randomRotationEnabled=false;
	public bool _overrideStartRotationValue=false;
	public bool _overrideEndRotationValue=false;
	public Vector3 _startRotation=Vector3.zero;
	public Vector3 _endRotation=Vector3.zero;
	public Vector3 _randomRotationMin=Vector3.zero;
	public Vector3 _randomRotationMax=Vector3.zero;

	[Header("Tween settings")]
	private Tween _myTweenRotate;
	[Header("Tween settings")]
	private Tween _myTweenScale;

	public float _easeTime=0.5f;
	public Ease _easeType=Ease.Linear;
	public LoopType _loopType=LoopType.Yoyo;
	public RotateMode _rotateMode=RotateMode.FastBeyond360;

	void Awake () {
		Init();
	}
	void OnEnable () {
		_isReadyForApply=true;
		if(_playOnAwake)
			SetValue();
	}
	void Update () {
		// Repeats only when the interval sum is positive; with both at zero the flag stays set but
		// nothing further plays.
		if(_isReadyForApply && _playEvery+_playEveryRandom>0)
			StartCoroutine(WaitForNextApply());
	}
	IEnumerator WaitForNextApply () {
		_isReadyForApply=false;
		SetValue();
		// Waits _playEvery plus a random extra in 0.._playEveryRandom, e.g. 2 and 1 give 2 to 3
		// seconds between plays.
		yield return new WaitForSeconds(_playEvery+Random.Range(0,_playEveryRandom));
		_isReadyForApply=true;

	}
	public void Init () {
		_originalPosition=transform.localPosition;
		_originalRotation=transform.localRotation.eulerAngles;
		_originalLocalScale=transform.localScale;
		_isReadyForApply=true;
	}
	public void Hide () {
		SetValue();
		StartCoroutine(WaitFXandHide(_easeTime));
	}
	IEnumerator WaitFXandHide (float seconds) {
		// Estimates the effect's length, e.g. easeTime 0.5 with Yoyo, _nTimes 3 and delay 0.2
		// gives 0.5*2*3+0.2 = 3.2 seconds before hiding.
		if(_loopType==LoopType.Yoyo)
			seconds=seconds*2;
		if(_nTimes>1)
			seconds=seconds*_nTimes;
		seconds+=_delayStartingTime;
		yield return new WaitForSeconds(seconds);
		if(_HideMode==HideMode.Hide)
			gameObject.SetActive(false);
		else
			Destroy(gameObject);
	}
	public void SetValue () {
		StopRunningTweens();
		ChangeTodefaultTransforms();
		if(_moveEnabled)
			SetMove();
		if(_scaleEnabled)
			SetScale();
		if(_rotationEnabled)
			SetRotation();
	}
	void StopRunningTweens () {
		switch (_OnDuplicate) {
			case OnDuplicate.Restart:
				// Only tweens still playing are killed; under Ignore earlier tweens keep running
				// while SetValue still starts new ones alongside them.
				if(_myTweenMove!=null && _myTweenMove.IsPlaying()&& _myTweenMove.IsPlaying())
					_myTweenMove.Kill();
				if(_myTweenRotate!=null && _myTweenRotate.IsPlaying()&& _myTweenRotate.IsPlaying())
					_myTweenRotate.Kill();
				if(_myTweenScale!=null && _myTweenScale.IsPlaying()&& _myTweenScale.IsPlaying())
					_myTweenScale.Kill();
				break;

			case OnDuplicate.Ignore:
				break;
			}
	}
	void ChangeTodefaultTransforms () {
		// Incremental loops keep the accumulated transform, so each play continues from where the
		// previous one ended.
		if(_loopType!=LoopType.Incremental){
			gameObject.transform.localScale=_originalLocalScale;
			gameObject.transform.localRotation=Quaternion.Euler(_originalRotation);
			gameObject.transform.localPosition=_originalPosition;
		}
	}
	void SetMove () {

		// Under Incremental the start position is not forced, unlike the scale and rotation start
		// overrides.
		if(_overrideStartMoveValue && _loopType!=LoopType.Incremental)
			gameObject.transform.localPosition=_startMovePosition;

		Vector3 finalV3;
		if(_overrideEndMoveValue)
			finalV3=_endMovePosition;
		else
			finalV3=_originalPosition;

		// The random offset is added to the end target, e.g. end (0,1,0) plus offset (0.3,-0.2,0)
		// gives (0.3,0.8,0).
		if(_randomMoveEnabled)
			finalV3=_RandomTransform.GetRandomTranslate(_randomMoveMin,_randomMoveMax)+finalV3;


		ChangeMove(finalV3);
	}
	void SetRotation () {
		if(_overrideStartRotationValue)
			gameObject.transform.localRotation=Quaternion.Euler(_startRotation);

		Vector3 finalV3;
		if(_overrideEndRotationValue)
			finalV3=_endRotation;
		else
			finalV3=_originalRotation;

		if(_randomRotationEnabled)
			finalV3=_RandomTransform.GetRandomRotate(_randomRotationMin,_randomRotationMax)+finalV3;

		ChangeRotate(finalV3);
	}
	void SetScale () {
		if(_overrideStartScaleValue)
			gameObject.transform.localScale=_startScale;

		Vector3 finalV3;
		if(_overrideEndScaleValue)
			finalV3=_endScale;
		else
			finalV3=_originalLocalScale;

		if(_randomScaleEnabled)
			finalV3=_RandomTransform.GetRandomScale(_randomScaleMin,_randomScaleMax)+finalV3;

		ChangeScale(finalV3);
	}
	public void ChangeScale (Vector3 newScale) {
		int finalLoops=_nTimes;
		// Each Yoyo cycle is two DOTween loops (there and back), so _nTimes 2 becomes 4 loops.
		if(_loopType==LoopType.Yoyo){
			finalLoops=finalLoops*2;
		}
		_myTweenScale=gameObject.transform.DOScale(newScale,_easeTime).SetEase(_easeType).SetLoops(finalLoops,_loopType).SetDelay(_delayStartingTime);

	}
	public void ChangeRotate (Vector3 newScale) {
		int finalLoops=_nTimes;
		if(_loopType==LoopType.Yoyo){
			finalLoops=finalLoops*2;
		}
		_myTweenRotate=gameObject.transform.DOLocalRotate(newScale,_easeTime,_rotateMode).SetEase(_easeType).SetLoops(finalLoops,_loopType).SetDelay(_delayStartingTime);

	}
	public void ChangeMove (Vector3 newPosition) {
		int finalLoops=_nTimes;
		if(_loopType==LoopType.Yoyo){
			finalLoops=finalLoops*2;
		}
		// Tweens by the offset between the current local position and the target rather than to an
		// absolute point, so it can combine with other blendable moves on the same transform.
		_myTweenMove=gameObject.transform.DOBlendableLocalMoveBy(newPosition-gameObject.transform.localPosition,_easeTime).SetEase(_easeType).SetLoops(finalLoops,_loopType).SetDelay(_delayStartingTime);

	}
}
