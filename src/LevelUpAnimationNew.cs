/*
 * Runs a level-up reward sequence in which the player opens treasure chests to reveal prizes from
 * the level-up model. StartAnimation resets the pick count, starts music, builds one hidden view
 * and one prize copy per model prize, then ShowChestsCor pops the chests in and moves the private
 * state to PrizePick. Each chest click, or the accept button picking for the player, hides that
 * chest and runs ShowAndGivePrize for the next index until the model's pick count is reached.
 * ShowAllPrizes then waits for a click and for awarded prizes, shrinks everything and sets
 * PrizeResult, which WaitForShowingResult polls for. FinalizeAnim destroys the views and restores
 * the music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZENLANIX;
using Holoville.HOTween;
using Debug = ZENLANIX.Debug;

public class LevelUpAnimationNew : LevelUpAnimationBase
{
	/// <summary>
	/// Searched by prize type in CreateViewForPrize; the first prefab whose _type matches is
	/// cloned.
	/// </summary>
	public List<TreasurePrizeAnimator> _prizeViewPrefabs;

	public TextBoxProxy _levelLabel;
	public TextBoxProxy _acceptButtonLabel;

	public GameObject _chestsRoot;
	public GameObject _userInputListener;
	public Transform _chestsArt;
	/// <summary>
	/// The order of this array is the order in which the accept button opens chests for the player.
	/// </summary>
	public TreasureChestButton[] _chests;

	public Transform _burstPrefab;
	public GameObject[] _enabledGameObjects;

	public GameObject _acceptButtonHighlight;

	protected LevelUpModel _model;

	/// <summary>
	/// Parallel to the model's _prizesToGive: index i holds the view for prize i, or null when no
	/// prefab matched.
	/// </summary>
	List<TreasurePrizeAnimator> _prizeViews = new List<TreasurePrizeAnimator>();
	List<Transform> _animLevelUpStars = new List<Transform>();
	Transform _t;
	SpewManager _spewManager;

	/// <summary>
	/// Instantiated copies of prize definitions carrying the model's quantities; a copy is added
	/// only when its definition exists and its view was created.
	/// </summary>
	List<TreasurePrize> _winningPrizes;

	// State private vars
	State __state;
	/// <summary>
	/// Every assignment records the old value in _prevState, which WaitForShowingResult reads.
	/// </summary>
	State _state
	{
		get { return __state; }
		set { _prevState = __state; __state = value; }
	}
	State _prevState;

	/// <summary>
	/// Set by GUIUserClicked or by the accept button outside PrizePick; ShowAllPrizes clears it
	/// before it starts waiting.
	/// </summary>
	bool _userClicked;
	/// <summary>
	/// Counts chests opened in this run and is also the index of the next prize handed out, so the
	/// first chest opened gets prize 0 wherever it sits.
	/// </summary>
	int _numChestsPicked;
	AudioSource _secondaryMusicSource;
	bool _playedMusic;
	/// <summary>
	/// Incremented once per ShowAndGivePrize run, including runs that found nothing to give.
	/// </summary>
	int _prizesAwarded;

	const string TEXT_OPEN = "Open!";
	const string TEXT_OPENED = "Play on!";

	/// <summary>
	/// Inspector overrides for the button text; an empty string keeps TEXT_OPEN or TEXT_OPENED.
	/// </summary>
	public string _textOpen = string.Empty;
	public string _textOpened = string.Empty;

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
		_t = transform;
		// Starts at 0.05 scale so the tween in StartAnimation can grow it to full size.
		_t.localScale = new Vector3(0.05f, 0.05f, 1f);
		_spewManager = SpewManager.instance;
		_model = Brain.instance._levelUpModel;
	}

	void Start()
	{
		// Chest click handlers are wired here, and the chests stay hidden and disabled until
		// ShowChestsCor turns them on.
		InitChests();
	}

	public override void StartAnimation()
	{
		base.StartAnimation();
		SpewManager.instance.SetBlackStatus(true);
		_state = State.WaitingToStart;
		_numChestsPicked = 0;
		StartMusic();
		CreatePrizeViews();
		UpdateText();
		StartCoroutine(ShowChestsCor());
		// Grows the whole animation to full size over 0.32 seconds while the chest coroutine runs.
		Holoville.HOTween.HOTween.To(transform, .32f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutCubic));
	}

	public override IEnumerator WaitForShowingResult()
	{
		// Waits at least one frame, then ends once the state is PrizeResult or the previous state
		// was PrizeShowAll; ShowAllPrizes only leaves PrizeShowAll for PrizeResult, after its
		// closing shrink.
		do
		{
			yield return 1;
		}
		while (_state != State.PrizeResult && _prevState != State.PrizeShowAll);
	}

	public override void FinalizeAnim()
	{
		base.FinalizeAnim();
		// Destroys the views that prize copies reference through _view, then undoes StartMusic.
		DestroyPrizeViews();
		RestoreMusic();
	}

	public override void Advance()
	{
		// Outside PrizePick this only registers a click; during it, it opens the remaining chests.
		GUIAcceptButtonClicked();
	}

	void CreatePrizeViews()
	{
		if (_prizeViews == null)
		{
			_prizeViews = new List<TreasurePrizeAnimator>();
		}
		else
		{
			_prizeViews.Clear();
		}

		// Null views are still added so that view index i matches model prize i.
		for (int i=0; i < _model._prizesToGive.Count; i++)
		{
			TreasurePrizeWeight prize = _model._prizesToGive[i];
			TreasurePrizeAnimator prizeView = CreateViewForPrize(prize);
			_prizeViews.Add(prizeView);
		}

		_winningPrizes = new List<TreasurePrize>();
		for (int i=0; i < _model._prizesToGive.Count; i++)
		{
			TreasurePrizeWeight prize = _model._prizesToGive[i];
			// A missing definition is logged and skipped, so no prize copy exists for that entry.
			if (!TreasurePrizeDefinitions.instance._prizeDict.ContainsKey(prize._type))
			{
				Debug.LogError("Treasure prize not assigned: " + prize._type);
				continue;
			}
			TreasurePrize tp = TreasurePrizeDefinitions.instance._prizeDict[prize._type];
			if (tp != null && _prizeViews[i] != null)
			{
				TreasurePrize newPrize = Instantiate (tp);
				newPrize.transform.parent = _prizeViews[i].transform.parent;

				_winningPrizes.Add(newPrize);
				newPrize._quantity = prize._quantity;
			}
		}
	}

	TreasurePrizeAnimator CreateViewForPrize(TreasurePrizeWeight prize)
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
		// The clone stays hidden under the chests root until ShowPrize activates it at the chosen
		// chest.
		TreasurePrizeAnimator newPw = Instantiate(found);
		newPw.transform.parent = _chestsRoot.transform;
		newPw.gameObject.SetActive(false);
		return newPw;
	}

	void DestroyPrizeViews()
	{
		FCUtils.DestroyGameObjects(_prizeViews);
	}

	void StartMusic()
	{
		if (AudioPlayer.instance._globalAudio._levelUpTrigger._audioClip != null)
		{
			AudioPlayer.instance.PlaySoundEffect(
				AudioPlayer.instance._globalAudio._levelUpTrigger, 0f, 1.5f);
		}

		// Classic mode skips the level-up music, so _playedMusic stays false and RestoreMusic
		// leaves the current music alone.
		if (!GameSettings.instance._isClassic)
		{
			MusicController.instance.Play(AudioPlayer.instance._globalAudio._levelUpMainMusic);

			if (AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music))
			{
				// Secondary music source
				AudioPlayer.instance.PlaySoundEffect(
					AudioPlayer.instance._globalAudio._levelUpSecondaryMusic, 0f, 0.5f, ((AudioSource aSrc) => {
						_secondaryMusicSource = aSrc;
					}));
			}

			_playedMusic = true;
		}

		// The voice-over plays only with _isBbc set and every link down to its clip present.
		if (GameSettings.instance._isBbc && 
			AudioPlayer.instance._globalVo != null && 
			AudioPlayer.instance._globalVo._levelUpVO != null &&
			AudioPlayer.instance._globalVo._levelUpVO._audioClip != null)
		{
			AudioPlayer.instance.PlaySoundEffect(
				AudioPlayer.instance._globalVo._levelUpVO, 1f);
		}
	}

	void RestoreMusic()
	{
		// Runs only when StartMusic started the level-up track; resumes music if the persisted
		// setting has it on, otherwise fades.
		if (_playedMusic)
		{
			if (DataPersister.instance._data.music)
			{
				MusicController.instance.PlayMusic(0f, true);
			}
			else
			{
				MusicController.instance.FadeMusic(1f, false, 0f, 0);
			}
		}
		if(_secondaryMusicSource != null)
		{
			AudioPlayer.instance.FadeAudioSource(_secondaryMusicSource, 
				1f, 0f, 0f, true, true, false);
		}
	}

	IEnumerator ShowChestsCor()
	{
		_state = State.PrizeAnimation;

		_chestsRoot.SetActive(true);

		Transform chestsT = _chestsRoot.transform;
		// Scale is set to one before HOTween.From so the tween runs from zero back to this size.
		chestsT.localScale = Vector3.one;
		if (_chestsArt != null)
		{
			_chestsArt.localScale = Vector3.one;
		}
		HOTween.From(chestsT, 1f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutBack));

		Transform labelT = _levelLabel.transform;
		labelT.localScale = new Vector3(.4f, .4f, 1f);
		HOTween.To(labelT, 1f, new TweenParms().Delay(.1f).Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));

		foreach (TreasureChestButton chest in _chests)
		{
			// Undoes the squashed y scale that HideChest leaves on opened chests.
			chest._t.localScale = Vector3.one;
		}

		// One frame plus 0.4 seconds lets the pop-in mostly play before the chests accept picks.
		yield return 1;

		yield return new WaitForSeconds(.4f);

		foreach (GameObject o in _enabledGameObjects)
		{
			o.SetActive(true);
		}

		foreach (TreasureChestButton chest in _chests)
		{
			chest.enabled = true;
			chest.SetForPicking();
			chest.Highlight();
		}

		// Only from here does the accept button open chests; earlier presses just set
		// _userClicked.
		_state = State.PrizePick;

		if (GameSettings.instance._isClassic)
		{
			// Classic mode opens the chests automatically as soon as picking begins.
			GUIAcceptButtonClicked();
		}

		yield break;
	}

	IEnumerator ShowAllPrizes()
	{
		_state = State.PrizeShowAll;

		yield return new WaitForSeconds(0.5f);

		_userClicked = false;
		_userInputListener.SetActive(true);

		// Waits for a click made after the listener is turned on and for _prizesAwarded to reach
		// 2.
		while (!_userClicked || _prizesAwarded < 2)
		{
			yield return 1;
		}

		_userInputListener.SetActive(false);

		for (int i = 0; i < _winningPrizes.Count; i++)
		{
			TreasurePrizeAnimator prizeView = _prizeViews[i];
			if (prizeView != null)
			{
				prizeView.StopHighlight();
			}
		}

		foreach (GameObject o in _enabledGameObjects)
		{
			o.SetActive(false);
		}

		// The state becomes PrizeResult only when the 0.2-second shrink completes, which releases
		// WaitForShowingResult.
		HOTween.To(transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutCubic)
			.OnComplete(()=> {
			_chestsRoot.SetActive(false);
			_state = State.PrizeResult;
		}));
	}

	void InitChests()
	{
		_chestsRoot.SetActive(false);
		foreach (TreasureChestButton chest in _chests)
		{
			chest.OnClick += new System.Action<TreasureChestButton>(ChestButtonClicked);
			chest.MakeDisabled();
		}
	}

	void HideChest(TreasureChestButton chest)
	{
		// Squashes the chest's y scale to 0 over 0.7 seconds while x stays at 1.
		HOTween.To(chest._t, 0.7f, new TweenParms().Prop("localScale", new Vector3(1f, 0f, 1f)).Ease(EaseType.Linear));
	}

	IEnumerator ShowPrize(int prizeIndex, Transform parent)
	{
		if (_burstPrefab != null)
		{
			Transform fx = Instantiate(_burstPrefab);
			// Burst and prize view are both placed at the chest's position shifted by -50 on z.
			fx.position = parent.position + new Vector3(0f, 0f, -50f);
		}

		TreasurePrizeAnimator prizeView = _prizeViews[prizeIndex];
		if (prizeView != null)
		{
			Transform prizeViewT = prizeView.transform;
			prizeViewT.gameObject.SetActive(true);
			prizeViewT.localScale = new Vector3(0f, 0f, 0f);
			prizeViewT.position = parent.position + new Vector3(0f, 0f, -50f);
			HOTween.To(prizeViewT, 0.8f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))
				.Ease(EaseType.EaseOutBack));

			// Indices below the pick count are highlighted; later ones are tinted grey at 0.6 of
			// full brightness.
			if (prizeIndex < _model._numOfPrizesToPick)
			{
				prizeView.Highlight();
			}
			else
			{
				prizeView._sprite.color = new Color(.6f, .6f, .6f);
			}
		}
		if(!GameSettings.instance._isClassic)
		{
			if(prizeIndex < _winningPrizes.Count)
			{
				TreasurePrize winningPrize = _winningPrizes[prizeIndex];
				FCSoundClip sound = AudioPlayer.instance._globalAudio.GetSoundForPrize(winningPrize._type);
				// Variable coin prizes get no sound here.
				if(sound._audioClip != null && winningPrize._type != TreasurePrizeType.CoinVariableAmount)
				{
					AudioPlayer.instance.PlaySoundEffect(sound);
				}
			}
		}

		yield return new WaitForSeconds(1f);
	}

	void UpdateText()
	{
		if (_levelLabel != null)
		{
			// For example an _expLevel of 4 shows LEVEL 5.
			_levelLabel.text = "LEVEL " + (Brain.instance._xp._expLevel + 1);
		}

		if (_acceptButtonLabel != null)
		{
			string myTextOpen = TEXT_OPEN;
			if (_textOpen != string.Empty)
			{
				myTextOpen = _textOpen;
			}
			_acceptButtonLabel.text = myTextOpen;
		}
	}

	public void GUIAcceptButtonClicked()
	{
		// Before picking starts and after it ends, a press only counts as the click ShowAllPrizes
		// waits for.
		if (_state != State.PrizePick)
		{
			_userClicked = true;
			return;
		}
		foreach (TreasureChestButton chest in _chests)
		{
			// Opens unpicked chests in array order until the quota is met; with 3 to pick and
			// chest 0 already opened, chests 1 and 2 open and the loop breaks.
			if (_numChestsPicked >= _model._numOfPrizesToPick)
			{
				break;
			}
			if (chest._wasPicked)
			{
				continue;
			}
			ChestButtonClicked(chest);
		}
	}

	public void GUIUserClicked()
	{
		_userClicked = true;
	}

	void ChestButtonClicked(TreasureChestButton chestButton)
	{
		// The model prize at the next pick index must not already be marked, so no prize is handed
		// out twice.
		if (_model._prizesToGive[_numChestsPicked]._wasPicked)
		{
			return;
		}

		if(chestButton._wasPicked)
		{
			return;
		}

		if(!GameSettings.instance._isClassic)
		{
			AudioPlayer.instance.PlaySoundEffect(
					AudioPlayer.instance._globalAudio._levelUpReward);

			MusicController.instance.FadeMusic(1f, false, 0f, 0);
		}

		HideChest(chestButton);

		// The prize index is captured before the increment below.
		StartCoroutine(ShowAndGivePrize(_numChestsPicked, chestButton));
		
		chestButton._wasPicked = true;
		_numChestsPicked++;
		// Once the quota is met all chests are disabled, the button switches to the opened wording
		// and ShowAllPrizes starts.
		if (_numChestsPicked >= _model._numOfPrizesToPick)
		{
			foreach (TreasureChestButton chest in _chests)
			{
				chest.MakeDisabled();
				chest.StopHighlight();
			}
			if(_acceptButtonHighlight != null)
			{
				_acceptButtonHighlight.SetActive(false);
			}
			if (_acceptButtonLabel != null)
			{
				string myTextOpened = TEXT_OPENED;
				if (_textOpened != string.Empty)
				{
					myTextOpened = _textOpened;
				}
				_acceptButtonLabel.text = myTextOpened;
			}
			StartCoroutine(ShowAllPrizes());
		}
	}

	IEnumerator ShowAndGivePrize(int i, TreasureChestButton chestButton)
	{
		// A missing view or prize still counts as awarded so ShowAllPrizes is not left waiting on
		// it.
		if(i >= _prizeViews.Count || _prizeViews[i] == null || 
			i >= _winningPrizes.Count || _winningPrizes[i] == null)
		{
			_prizesAwarded++;
			yield break;
		}

			_model._prizesToGive[i]._wasPicked = true;

			// StartCoroutine runs ShowPrize up to its first wait, so the view is already at the
			// chest when its position is copied to the prize below.
			StartCoroutine(ShowPrize(i, chestButton._t));

			_winningPrizes[i].transform.position = _prizeViews[i].transform.position;

		if (!GameSettings.instance._isClassic)
		{
			// Outside classic mode the prize is given after the 1-second reveal; in classic mode
			// it is given at once.
			yield return new WaitForSeconds(1f);
		}

		TreasurePrize prize = _winningPrizes[i];
		if(_prizeViews.Count > i && _prizeViews[i] != null)
		{
			TreasurePrizeAnimator prizeView = _prizeViews[i];
			prize._view = prizeView;
		}

		// Classic mode gives the prize without the spew effect.
		bool spewGift = GameSettings.instance._isClassic ? false : true;
		prize.GivePrize(null, SyncType.View, CreditBalanceModel.Giver.Other, false, 
			spewGift, false);
		yield return new WaitForSeconds(0.1f);

		_prizesAwarded++;
	}
}
