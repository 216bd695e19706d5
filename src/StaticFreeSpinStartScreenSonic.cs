/*
 * Plays a free-spins intro in which two texts slide in from opposite sides to meet, rumble and
 * grow, then arc to the spin button while shrinking. Awake reads the spins won and the total from
 * the model and flags a retrigger. A retrigger adds a "+" prefix, moves the background, and skips
 * both the info panel and the wait for input. Advance sets a flag that ShowCor polls: during the
 * intro it jumps the animation to its end, and in the Wait phase it releases the exit. At the end
 * the spin button shows the total and the screen hides.
 */
using UnityEngine;
using System.Collections;
using Sirenix.OdinInspector;
using DG.Tweening;

public class StaticFreeSpinStartScreenSonic : StaticFeatureStartScreen
	{
	[Header("Linked GameObjects")]
	[SerializeField] TextBoxProxy _freeSpinsWonText;
	[SerializeField] Transform   _freeSpinsText;
	[SerializeField] Transform   _textsParent;
	[SerializeField] CanvasGroup _infoPanel;
	[SerializeField] RectTransform _background;
	[SerializeField] Transform   _fx;

	[SerializeField] float _offScreenRight;
	[SerializeField] float _offScreenLeft;
	[SerializeField] float _yOffsetForArc;

	[SerializeField] float _spinButtonYOffset;

	[SerializeField] Vector3 _maxTextScale;
	[SerializeField] Vector3 _smallTextScale;
	[SerializeField] Vector3 _rumbleStrength;
	[SerializeField] int     _rumbleVibrato;

	[SerializeField] float _slowMoDuration;
	[Header("Movement/Time config")]
	[SerializeField] float _startDelay = 0.5f;
	[SerializeField] float _textsMeetTime;
	[SerializeField] Ease _textsMeetEase;
	[SerializeField] float _arcTime;
	[SerializeField] Ease _arcMoveEase;
	[SerializeField] float _rumbleTime;

	int _freeSpinsTotal;
	bool _retrigger;

	Phase _phase;
	/// <summary>
	/// Set by Advance and polled every frame in ShowCor. It is cleared before each wait so an
	/// earlier press doesn't carry over.
	/// </summary>
	bool _advanceTrigger;
	Sequence _animationSequence;

	SlotMachine _sm;
	
	private enum Phase
		{
		Hidden, Mid, Wait, Out
		}
	
	void Awake()
		{
		_sm = SlotMachine.instance;

        SpinResultSummary srs = _sm._model._currentSpinResultSummary;

		_freeSpinsTotal =  _sm._model._numFreeSpins;

		_freeSpinsWonText.text = srs._freeSpins.ToString();
		FCUtils.SafeSetStatus(_textsParent, false);
		_infoPanel.alpha = 0;

		// Example: a total of 15 with 10 won this spin becomes "+10". The model's final-spin
		// retrigger flag forces the same path.
		if (_freeSpinsTotal != srs._freeSpins || _sm._model._retriggerOnFinalFreeSpin)
			{
			_freeSpinsWonText.text = "+" + _freeSpinsWonText.text;
			_retrigger = true;
			}
		}
	
	public override void Show(bool autoDestroy = false)
		{
		base.Show(autoDestroy);
		gameObject.SetActive(true);
		_shown = true;
		StartCoroutine(ShowCor());
		}
	
	public IEnumerator ShowCor()

		{
		_phase = Phase.Hidden;
		yield return new WaitForSeconds(_startDelay);

		_phase = Phase.Mid;
		FCUtils.SafeSetStatus(_textsParent, true);
		FCUtils.SafeSetStatus(_fx, true);


		if (_retrigger)
			{
			_background.anchoredPosition = new Vector2(0f, 20f);
			_background.sizeDelta = new Vector2(1500, 321f);
			_textsParent.localPosition = _textsParent.localPosition.SetY(0);
			}
		else
			{
			_infoPanel.DOFade(1f, 0.6f);
			}
        bool keepWaiting = true;
		// From(false) makes the off-screen X the start, so each text moves to its placed position.
		// They meet, then punch, then scale up.
		_animationSequence = DOTween.Sequence()
			.Append(_freeSpinsText.      DOLocalMoveX(_offScreenRight, _textsMeetTime).From(false).SetEase(_textsMeetEase))
			.Join(_freeSpinsWonText.     transform.DOLocalMoveX(_offScreenLeft, _textsMeetTime).From(false).SetEase(_textsMeetEase))
			.Append(_textsParent.        DOPunchPosition(_rumbleStrength, _rumbleTime, _rumbleVibrato, 1, false))
			.Append(_textsParent.        transform.DOScale(_maxTextScale, _slowMoDuration))
			.OnComplete(()=>
				{
				    keepWaiting = false;
				});

		_advanceTrigger = false;
		while (keepWaiting)
            {
            if (_advanceTrigger)
                {
                // Complete(true) jumps to the end and fires callbacks, including OnComplete.
                _animationSequence.Complete(true);
                keepWaiting = false;
                }
            yield return null;
            }

		// Only a first award waits for a second Advance, with the info panel fully shown.
		if (!_retrigger)
			{
            _phase = Phase.Wait;
			_infoPanel.alpha = 1;
			_advanceTrigger = false;
			while (!_advanceTrigger)
                yield return null;
			}

		


		_phase = Phase.Out;


		// The middle point sits halfway between the texts and the target, raised by
		// _yOffsetForArc. CatmullRom curves through it to the spin button.
		Vector3 arcTarget = _sm._uiManagerSlotMachine._spinButton.transform.position + new Vector3(0f, _spinButtonYOffset, 0f);
		Vector3 arcMid =  (arcTarget + _textsParent.position) / 2f + new Vector3(0f, _yOffsetForArc, 0f);
		var path = new[] { arcMid, arcTarget};

		_animationSequence = DOTween.Sequence()
			.Append(_textsParent.          DOPath(path, _arcTime, PathType.CatmullRom, PathMode.Full3D)
			                                  .SetEase(_arcMoveEase)
			                                  .OnStart(()=>
			                                      {
			                                      if (_background != null)
			                                          {
			                                          _background.DOScaleY(0, 0.1f).SetEase(Ease.InBack);
			                                          }
			                                      if (!_retrigger && _infoPanel != null)
			                                          {
			                                          _infoPanel.DOFade(0, 0.1f);
			                                          }

			                                      }))
			.Join(_textsParent.            DOScale(_smallTextScale, _arcTime));
			
		// Waits for the sequence's length rather than hooking its completion, then updates the
		// button and hides.
		yield return new WaitForSeconds(_animationSequence.Duration());

		_sm._uiManagerSlotMachine.SetSpinButtonText(_freeSpinsTotal);
		Hide();
		_phase = Phase.Hidden;
		}
	
	public override void Hide()
		{
		base.Hide();
		FCUtils.SafeSetStatus(gameObject, false);
		_shown = false;
		}
	
	public void Advance()
		{
		_advanceTrigger = true;
		}
	}
