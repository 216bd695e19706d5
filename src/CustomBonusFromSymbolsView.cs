/*
 * Plays the visuals for the symbol-collection bonus once the reels stop. It spawns a flying prefab
 * for each collected symbol, then fills the progress bar and counts the bonus panel up to the
 * stored bonus amount. With no minigame trigger, the bar and count-up run in a separate coroutine
 * so the reel-stop flow is not held up. With a trigger, the flow first waits out the flight and
 * landing time. Awake restores the bar and panel from the persisted state, and a payout after a
 * trigger resets them.
 */
using System.Collections;
using UnityEngine;

using DG.Tweening;

public sealed class CustomBonusFromSymbolsView : MonoBehaviour
{
	[SerializeField] private Transform _symbolPrefab;
	[SerializeField] private Transform _landVfx;
	[SerializeField] private FCSoundClip _tweenSound;
	[SerializeField] private float _countUpTime;
	[SerializeField] private float _countUpTweenScale;
	[SerializeField] private int _countUpTweenLoops;
	[SerializeField] private float _landAnimTime;
	[SerializeField] private float _flyAnimTime;
	[SerializeField] private float _delay;

	private SlotMachine _sm;
	private CustomBonusFromSymbols _mechanics;
	private FillBar _bar;
	private BonusPanel _bonusPanel;
	private Tween _countUpTween;

	private void Awake()
	{
		_sm = SlotMachine.instance;
		_mechanics = _sm._model.GetCustomMechanics<CustomBonusFromSymbols>();
		_bar = FindObjectOfType<FillBar>();
		_bonusPanel = FindObjectOfType<BonusPanel>();
		_sm.OnPayout += OnPayout;

		if (!_bar._useFxProgressBar)
		{
			// This range matches _progressPercent, which is a fraction of the trigger count.
			_bar._progress.SetValueRange(0.0f, 1.0f);
		}
		_bar.SetValue(_mechanics._progressPercent, true);
		_bonusPanel._amount.AddStartCredits(_mechanics._bonusAmount);
	}
	private void OnDestroy()
	{
		_sm.OnPayout -= OnPayout;
	}

	public IEnumerator OnReelsStopBlocking()
    {
		yield return StartCoroutine(AnimateSymbols());
	}
	private IEnumerator AnimateSymbols()
    {
		bool animAsync = _sm._model._currentSpinResultSummary._minigamePlays <= 0;
		// The same z offset is applied to both the spawn point and the target, so the flight stays
		// at one depth.
		var offset = new Vector3(0, 0, -700);

		for (int i = 0, n = _mechanics._symbolsPositions.Count; i < n; ++i)
		{
			SymbolPosition w = _mechanics._symbolsPositions[i];
			var reelSymbol = ReelManagerView.instance.GetSymbols(w._reel)[w._position];
			// The reel symbol stays hidden until its animator shows it again.
			reelSymbol.HideSymbol();

			Transform inst = Instantiate(_symbolPrefab, reelSymbol._SymbolRoot.position + offset, Quaternion.identity);
			inst.parent = SlotMachine.instance._reelsHolder;
			inst.localScale = Vector3.one;
			var anim = inst.GetComponentInChildren<CustomBonusFromSymbolsAnimator>();

			// Uses the same per-symbol share as the reward in OnEndOfSpin; the cast keeps the
			// division in floating point.
			string coins = HelperMethods.ConvertToShortNumberNotation3(_sm._model._lastBetAmount / (double)_mechanics._pointsForTrigger);

			anim.SetAnimationValues(_bar._targetPos.position + offset, _flyAnimTime, reelSymbol, coins, _delay);
		}

		if (_mechanics._symbolsPositions.Count > 0)
		{
			_bonusPanel._amount.StopCreditsAnimation(false);

			// A count-up tween still running from an earlier spin is finished and the text scale
			// restored, so punch effects do not stack.
			if (_countUpTween != null)
			{
				_countUpTween.Complete();
				_bonusPanel._amount._textBox.transform.localScale = Vector3.one;
			}

			// animAsync is true only when this spin granted no minigame play.
			if (animAsync)
			{
				StartCoroutine(AnimateSymbolsAsync(_flyAnimTime + _landAnimTime));
			}
			else
			{
				float delay = (_landAnimTime + _flyAnimTime);
				AudioPlayer.instance.PlaySoundEffect(_tweenSound);
				yield return new WaitForSeconds(delay);

				FCUtils.InstantiateAsChild(_landVfx, _bar._targetPos);
				StartCoroutine(AnimateBar());
			}
		}

		yield return null;
    }
	private IEnumerator AnimateSymbolsAsync(float delay)
	{
		AudioPlayer.instance.PlaySoundEffect(_tweenSound);
		yield return new WaitForSeconds(delay);

		if (_bar._targetPos != null)
		{
			FCUtils.InstantiateAsChild(_landVfx, _bar._targetPos);
		}
		StartCoroutine(AnimateBar());
	}
	private IEnumerator AnimateBar()
	{
		if (_sm._model._currentSpinResultSummary._minigamePlays > 0)
		{
			// On a trigger, the bar shows full with its fill effect, even though OnEndOfSpin has
			// already reset the points to zero.
			_bar.SetValue(1.0f, false);
			_bar.ShowBarFillFX(true);
		}
		else
		{
			_bar.SetValue(_mechanics._progressPercent, false);
		}

		yield return new WaitForSeconds(0.3f);

		_bonusPanel._amount._uiUpdateForceStop = false;
		// Adds only the gap between the stored bonus amount and what the panel shows, so the panel
		// ends at the persisted total. For example, a stored 45 with 30 shown adds 15 over
		// _countUpTime.
		_bonusPanel._amount.AddCredits((double)_mechanics._bonusAmount - _bonusPanel._amount._actualCredits, false, false, CreditBalanceModel.Giver.SlotMachineWin,
            string.Empty, 0, _countUpTime, false);

		// Splits the count-up time into punch periods and delays the first one by one period. With
		// a time of 2 and 4 loops, each punch lasts 0.5, and three punches run after a 0.5 wait.
		float tweenTime = (_countUpTime / _countUpTweenLoops);
		Vector3 tweenPos = new Vector3(_countUpTweenScale, _countUpTweenScale, _countUpTweenScale);
		_countUpTween = _bonusPanel._amount._textBox.transform
			.DOPunchScale(tweenPos, tweenTime, 0, 0).SetLoops(_countUpTweenLoops - 1)
			.SetDelay(tweenTime)
			.OnComplete(delegate()
			{
				_countUpTween = null;
			});
	}


	private void OnPayout()
	{
		// Only a spin that granted the minigame empties the bar and resets the panel.
		if (_sm._model._currentSpinResultSummary._minigamePlays > 0)
		{
			_bar.SetValue(0.0f, false);
			_bonusPanel._amount.Reset();
			_bar.ShowBarFillFX(false);
		}
	}
}
