/*
 * Shows level-up prizes without picking: a panel slides in from x 500, the prizes for the pick
 * count are given at once, and after a pause it slides back out and destroys itself. Awake parks
 * the panel and raises the shared _block flag, which a GivePrize callback or an empty prize list
 * clears. CreatePrizeViews merges coin-only picks into one prize, StartAnimation gives prizes when
 * the slide-in ends, and WaitForShowingResult only starts the timed exit without waiting for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZENLANIX;
using DG.Tweening;
using Debug = ZENLANIX.Debug;

public class LevelUpAnimationSilent : LevelUpAnimationBase
{
	/// <summary>
	/// Anchored x of the panel before it slides in and after it slides out.
	/// </summary>
	const float START_X_POSITION = 500f;

	public List<TreasurePrizeAnimator> _prizeViewPrefabs;

	public RectTransform _root;
	public RectTransform _chestsRoot;
	public GameObject _userInputListener;
	public GameObject[] _enabledGameObjects;
	public GameObject _dividerArt;
	public FCSoundClip _openSound;

	LevelUpModel _model;

	List<TreasurePrize> _winningPrizes = new List<TreasurePrize>();

	// State private vars
	State __state;
	State _state
	{
		get { return __state; }
		set { _prevState = __state; __state = value; }
	}
	State _prevState;

	enum State
	{
		Default,
		WaitingToStart,
		StarsMovingToCenter,
		LabelAnimation,
		PrizeAnimation,
		PrizePick,
		PrizeShowAll,
		PrizeResult
	}

	void Awake()
	{
		_root.anchoredPosition = new Vector2(START_X_POSITION, 0f);
		// Raised on the base class until a prize's GivePrize callback clears it.
		LevelUpAnimationBase._block = true;
	}

	public override void StartAnimation()
	{
		base.StartAnimation();

		_model = Brain.instance._levelUpModel;
		_state = State.WaitingToStart;

		CreatePrizeViews();

		// Prizes are given only when the 0.4-second slide to x 0 completes; the state passes
		// through PrizeShowAll straight to PrizeResult inside that callback.
		Slide(_root, 0f, 0.4f, Ease.OutCirc, 0f, delegate()
		{
			_state = State.PrizeShowAll;

			GivePrizes();

			_state = State.PrizeResult;

			if(_openSound != null && _openSound._audioClip != null)
			{
				AudioPlayer.instance.PlaySoundEffect(_openSound, 0.5f);
			}
			
			if (ReelSpinManager.instance != null)
			{
				ReelSpinManager.instance._audio.PlayRandomExclamation(2f);
			}

		});
	}

	public override IEnumerator WaitForShowingResult()
	{
		// Returns at once; ShowAndWait holds the panel 3.5 seconds, slides it out over 0.4, then
		// finalizes, which destroys the object.
		StartCoroutine(ShowAndWait());
		yield break;
	}

	public override void FinalizeAnim()
	{
		base.FinalizeAnim();
		
		Destroy(gameObject);
	}

	public override bool AutoDestruct() { return true; }

	IEnumerator ShowAndWait()
	{
		yield return new WaitForSeconds(3.5f);

		Slide(_root, START_X_POSITION, 0.4f, Ease.OutCirc);

		yield return new WaitForSeconds(0.4f);

		FinalizeAnim();
	}

	void CreatePrizeViews()
	{
		// First pass over the picked prizes: allTokens stays true only if every non-None prize is
		// a variable coin amount, and those quantities are summed.
		bool allTokens = true;
		bool containsNoWin = false;
		double coinSum = 0;

		for (int i=0; i < _model._numOfPrizesToPick && i < _model._prizesToGive.Count; i++)
		{
			var prizeChance = _model._prizesToGive[i];

			if(prizeChance._type == TreasurePrizeType.None)
			{
				containsNoWin = true;
			}
			else
			{
				if(prizeChance._type != TreasurePrizeType.CoinVariableAmount)
				{
					allTokens = false;
				}
				else
				{
					//Do addition for instant coins
					coinSum += prizeChance._quantity;
				}
			}
		}

		for (int i=0; i < _model._numOfPrizesToPick && i < _model._prizesToGive.Count; i++)
		{
			TreasurePrizeWeight prize = _model._prizesToGive[i];
			if(prize._type == TreasurePrizeType.None)
			{
				continue;
			}
			
			
			TreasurePrizeAnimator prizeView = CreatePrizeView(prize);
			TreasurePrize tp = TreasurePrizeDefinitions.instance._prizeDict[prize._type];
			if (tp != null)
			{
				TreasurePrize newPrize = Instantiate (tp);
				newPrize.transform.parent = _chestsRoot;
				
				// With only coin picks one prize carries the whole sum, so coin picks of 100 and
				// 50 give one prize of 150 and the loop stops after it.
				newPrize._quantity = allTokens ? coinSum : prize._quantity;

				newPrize._view = prizeView;
				_winningPrizes.Add(newPrize);

				// A None pick also stops the loop after the first real prize and hides the
				// divider.
				if(allTokens || containsNoWin)
				{
					if(_dividerArt != null)
						_dividerArt.SetActive(false);
					break;
				}

				if(_dividerArt != null)
					_dividerArt.SetActive(true);
			}
		}
	}

	TreasurePrizeAnimator CreatePrizeView(TreasurePrizeWeight prize)
	{
		TreasurePrizeAnimator found = _prizeViewPrefabs.Find(delegate(TreasurePrizeAnimator pw)
		{
			return pw._type == prize._type;
		});
		if (found == null)
		{
			Debug.LogError("Prize view not found for: " + prize._type);
			return null;
		}
		TreasurePrizeAnimator newPw = Instantiate(found);
		newPw.transform.SetParent(_chestsRoot.transform, false);
		return newPw;
	}

	void GivePrizes()
	{
		// With no prize there is no GivePrize callback to lift the block that Awake set.
		if (_winningPrizes.Count == 0)
		{
			LevelUpAnimationSilent._block = false;
		}
		foreach(TreasurePrize prize in _winningPrizes)
		{
			prize.GivePrize(delegate()
			{
				// Unity reports a destroyed object as equal to null, so a callback arriving after
				// destruction does nothing.
				if(this == null || this.gameObject == null)
				{
					return;
				}
				
				LevelUpAnimationSilent._block = false;
			}, SyncType.View, CreditBalanceModel.Giver.Other, true, true, false);
		}
	}

	void Slide(RectTransform t, float to, float animTime, Ease easeType, float delay = 0f, System.Action onComplete = null)
	{
		// Tweens only x toward the target, keeping y as read when Slide is called.
		DOTween.To(delegate(){
				return t.anchoredPosition;
			}, delegate(Vector2 x){
				t.anchoredPosition = x;
			}, new Vector2(to, t.anchoredPosition.y), animTime)
			.SetEase(easeType)
			.SetDelay(delay)
			.OnComplete(delegate() {
				if(onComplete != null)
				{
					onComplete();	
				}
			});
	}
}
