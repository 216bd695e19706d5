/*
 * Shows one won collectable card as a prize entry, with the number of copies won, a progress bar
 * toward the next card level and a level readout. AddPrizeToModel has to run before any animation,
 * because AnimateCount reads the before and after snapshots it takes. Show or StartAnimate starts
 * Animate, which runs AnimateCount and then AnimateLevel one after the other. SkipCountUp stops
 * whatever is running and switches the entry to the card's coin winnings. The tweens that set an
 * id use GetInstanceID, so SkipCountUp can complete them by that id.
 */
using System.Collections;
using DG.Tweening;
using ZENLANIX;
using UnityEngine;

public class CardPrize : MonoBehaviour
{
	private const string COINS_FORMAT_STRING = "<sprite=0>{0:N0}";
	private const string COUNT_FORMAT_STRING = "x{0:N0}";

	public Transform _cardRoot;
	public TextBoxProxy _countText;
	public TextBoxProxy _coinText;
	public TextBoxProxy _levelText;
	public GameObject _levelUp;
	public ProgressBarControlBase _progress;
	public TextBoxProxy _progressText;

	[SerializeField] private FCSoundClip _levelUpSound;
	[SerializeField] private FCSoundClip _levelUpGoneSound;
	public int _numCards { get; private set; }
	public CardView _card { get; private set; }
	/// <summary>
	/// True only while the Animate coroutine is running; Animate clears it when it finishes, and
	/// SkipCountUp clears it too.
	/// </summary>
	public bool _animating => _animateCor != null;

	/// <summary>
	/// Card state before and after the prize, filled by AddPrizeToModel; AnimateCount tweens
	/// between the two.
	/// </summary>
	private CollectableCardOLD.SaveData _oldData;
	private CollectableCardOLD.SaveData _newData;

	private IEnumerator _coinsCor;
	private IEnumerator _countCor;
	private IEnumerator _levelCor;
	private IEnumerator _animateCor;
	public QuestRewardScreen _rewardScreen { get; set; }
	/// <summary>
	/// Builds the card view face up under _cardRoot with its UI hidden, then leaves the entry
	/// inactive until Show.
	/// </summary>
	public void Init(Transform parent, CollectableCardOLD card, int numCards)
	{
		_card = card.CreateInstance(_cardRoot, true);
		_card.HideUI();
		_numCards = numCards;
		transform.SetParent(parent);
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// With doAnim false only the count label appears; in both cases it fades in from transparent
	/// over 0.3 s.
	/// </summary>
	public void Show(bool doAnim = true)
	{
		gameObject.SetActive(true);
		_progress.gameObject.SetActive(false);
		if (doAnim)
		{
			_animateCor = Animate();
			StartCoroutine(_animateCor);
		}

		_countText.gameObject.SetActive(true);
		_countText.text = string.Format(COUNT_FORMAT_STRING, _numCards);
		_countText.DOFade(0, 0.3f).From();
	}

	public void StartAnimate()
	{
		_countText.gameObject.SetActive(false);
		_animateCor = Animate();
		StartCoroutine(_animateCor);
	}

	/// <summary>
	/// Returns true when the animation sequence was still running, so the caller knows a refresh is
	/// needed.
	/// </summary>
	public bool SkipCountUp()
	{
		bool doRefresh = false;
		if (_animateCor != null)
		{
			doRefresh = true;
		}
		// Jumps every tween tagged with this instance's id to its end value before the coroutines
		// that wait on them are stopped.
		DOTween.Complete(GetInstanceID());
		StopAllCoroutines();
		_countCor = null;
		_coinsCor = null;
		_levelCor = null;
		_animateCor = null;
		_progress.gameObject.SetActive(false);
		_coinText.gameObject.SetActive(true);
		_coinText.text = string.Format(COINS_FORMAT_STRING, 
			HelperMethods.ConvertToShortNumberNotation3(_card.GetCard().GetWinnings(),true));
		
		return doRefresh;
	}
	
	/// <summary>
	/// Takes a snapshot before the cards are added, adds the prize as pending cards (which saves),
	/// and takes a second snapshot. Pending cards are then applied only to that second copy, using
	/// the tuning for the card's rarity. The card's own save data keeps the cards pending.
	/// </summary>
	public void AddPrizeToModel()
	{
		CollectableCardOLD.SaveData saveData = _card.GetCard().GetSaveData();
		_oldData = saveData.Clone();
		_card.GetCard().AddCards(_numCards);
		_newData = saveData.Clone();
		int[] tuning = CardManagerOLD.instance._unlockLevels[(int)_card.GetCard()._rarity];
		_newData.ApplyPendingCards(tuning);
	}

	/// <summary>
	/// Runs the progress count, then the level readout; clearing _animateCor at the end makes
	/// _animating false.
	/// </summary>
	private IEnumerator Animate()
	{
		_countCor = AnimateCount();
		yield return StartCoroutine(_countCor);
		_levelCor = AnimateLevel();
		yield return StartCoroutine(_levelCor);
		_animateCor = null;
	}

	private IEnumerator AnimateCoins()
	{
		_coinText.gameObject.SetActive(true);
		Tweener tween = DOVirtual.Float(0f, (float) _card.GetCard().GetWinnings(), .5f, (a) =>
		{
			_coinText.text = string.Format(COINS_FORMAT_STRING, HelperMethods.ConvertToShortNumberNotation3(a,true) );
		}).SetId(GetInstanceID());
		yield return tween.WaitForCompletion();

		_coinsCor = null;
	}

	/// <summary>
	/// Counts the label up from 0 to the card's current upgrade level plus one over 0.3 s,
	/// truncating each frame's value to an integer.
	/// </summary>
	private IEnumerator AnimateLevel()
	{
		_levelText.gameObject.SetActive(true);
		var startLevelInt = _card.GetCard().GetLevel();
		Tweener tween = DOVirtual.Float(0f, startLevelInt + 1f, .3f, (a) =>
		{
			_levelText.text = "Level " + ((int) a);
		}).SetId(GetInstanceID());
		yield return tween.WaitForCompletion();


		_levelCor = null;
	}

	/// <summary>
	/// First shows the old progress at once and pauses for 1 s. If the level changed, the bar fills
	/// to full, the level-up badge appears with its sounds, and the bar is reset to the new level's
	/// range and filled to the new progress. Otherwise the bar tweens straight to the new progress.
	/// Each branch ends with a 1 s wait, then the final text shows for 1 s before the bar is
	/// hidden.
	/// </summary>
	private IEnumerator AnimateCount()
	{
		_progress.gameObject.SetActive(true);
		
		// The bar range is the number of cards the current level needs, so its value is the number
		// of cards collected toward it.
		_progress.SetValueRange(0f, _oldData._levelCards);
		_progress.SetValue(_oldData._levelProgress, true, 0f);
		//Check if it's MAX-level
		if (_oldData._upgradeLevel == _oldData._maxLevel)
		{
			_progressText.text = "MAX";
		}
		else
		{
			_progressText.text = string.Format("{0}/{1}", _oldData._levelProgress, _oldData._levelCards);
		}

		yield return new WaitForSeconds(1f);

		// Only one level-up step is animated, even if the prize crossed several thresholds; the
		// bar then jumps to the new level's range.
		if (_oldData._upgradeLevel != _newData._upgradeLevel)
		{
			AnimateProgressText(_oldData._levelProgress, _oldData._levelCards, _oldData._levelCards);
			_progress.SetValue(_oldData._levelCards, false, 0f);
			yield return new WaitForSeconds(1f);
			_levelUp.SetActive(true);
			AudioPlayer.instance.PlaySoundEffect(_levelUpSound);
			yield return new WaitForSeconds(1f);
			AudioPlayer.instance.PlaySoundEffect(_levelUpGoneSound);

			AnimateProgressText(0, _newData._levelProgress, _newData._levelCards);
			_progress.SetValueRange(0f, _newData._levelCards);
			_progress.SetValue(0f, true, 0f);
			_progress.SetValue(_newData._levelProgress, false, 0f);
			yield return new WaitForSeconds(1f);
		}
		else
		{
			_progress.SetValue(_newData._levelProgress, false, 0f);
			AnimateProgressText(_oldData._levelProgress, _newData._levelProgress, _newData._levelCards);
			yield return new WaitForSeconds(1f);
		}

		//Check if it's MAX-level
		_progressText.text = _newData._upgradeLevel == _newData._maxLevel ? "MAX" : string.Format("{0}/{1}", _newData._levelProgress, _newData._levelCards);
		yield return new WaitForSeconds(1f);
		_progress.gameObject.SetActive(false);
		


		_countCor = null;
	}

	/// <summary>
	/// Tweens the "progress/total" label over 0.8 s, formatting the counted value with thousands
	/// separators.
	/// </summary>
	private void AnimateProgressText(int f, int to, int total)
	{
		DOVirtual.Float(f, to, .8f, a =>
			{
				_progressText.text = string.Format("{0}/{1}",a.ToString("N0"),total);
			});
	}
}
