/*
 * Tracks the player's tournament state for a Unity slot game and keeps the server, the local model
 * and the tournament UI in step. GotTournaments fills the tournament list and the per-key score,
 * bet and rank dictionaries; PotentiallyStartTournament then picks one for the current theme and
 * StartTournament makes it current. During play, points and bets build up in _pendingPoints and
 * _pendingBet until PostTournamentScore folds them into the dictionaries and posts them, and
 * TournamentScoreResponse turns the leaderboard reply into ranks for the UI. Update polls every
 * fifth frame to drive posting, tournament switching, final-score checks for ended tournaments,
 * the results screen and list refreshes. Awake must run before the static _data setter is used,
 * because that setter writes through instance._model.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class TournamentDataManager : MonoBehaviour 
{
	public const string TOURNAMENT_MINBET = "tournament_minbet";

	#region VARIABLES

	/// <summary>
	/// Singleton assigned in Awake; the static _data property and outside callers reach the model
	/// through it.
	/// </summary>
	public static TournamentDataManager instance;

	public static string REQUEST_TIMEOUT_TEXT = "Your request is taking longer than expected.  \n\nYou can continue to wait or close this window and try again later.";

	/// <summary>
	/// Set true in Init when tournaments are disabled and in GotTournaments once a non-null list
	/// arrives; this class never sets it back to false.
	/// </summary>
	public static bool _dataLoaded = false;
	public static int NUM_SECONDS_WAIT_FOR_DATA = 10;
	public static int LEVEL_TO_JOIN = 10;
	/// <summary>
	/// When true, TryShowTournamentResults returns false at once; it is public and static and is
	/// not assigned anywhere in this class.
	/// </summary>
	public static bool _showingResults = false;
	/// <summary>
	/// Filtered list from the last non-empty GotTournaments, with leaderboard entries and entries
	/// not valid for the game removed; it stays null until such a list arrives.
	/// </summary>
	public Tournament[] _tournaments;
	/// <summary>
	/// The setter dereferences instance._model without checks, so it throws a
	/// NullReferenceException before Awake has run; the getter returns null instead.
	/// </summary>
	public static Tournament _data {
		set {
			instance._model._data = value;
		}
		get {
			if(instance != null && instance._model != null && instance._model._data != null) {
				return instance._model._data;
			}
			return null;
		}
	}
	/// <summary>
	/// The player's own row from the latest accepted leaderboard response; its r is already one
	/// higher than the server value and its s holds the local score.
	/// </summary>
	public LeaderboardRank _currentPlayerRank;
	/// <summary>
	/// Set by TournamentScoreResponse when the player's server score has not risen, and cleared by
	/// Update once the UI has cached the response.
	/// </summary>
	public bool _updateLeaderboard;
	/// <summary>
	/// Keyed by tournament key: the score confirmed by the server plus any pending points already
	/// flushed by PostTournamentScore; the current tournament's unflushed points live in
	/// _pendingPoints.
	/// </summary>
	public Dictionary<string, ObscuredDouble> _keyToScore = new Dictionary<string, ObscuredDouble>();
	public Dictionary<string, ObscuredDouble> _keyToBetAmount = new Dictionary<string, ObscuredDouble>();
	public Dictionary<string, long> _keyToRank = new Dictionary<string, long>();
	/// <summary>
	/// End times of tournaments the player has scored in; Update posts final scores for these after
	/// they end and drops them four minutes later.
	/// </summary>
	public Dictionary<string, DateTime> _keyToEndTime = new Dictionary<string, DateTime>();
	public Dictionary<string, TournamentStatistic> _keyToTournamentStatistic = new Dictionary<string, TournamentStatistic>();
	/// <summary>
	/// Final results waiting for the results screen, keyed by tournament key; only
	/// RemoveTournamentFromCheckingList and DataLoaded remove entries.
	/// </summary>
	private Dictionary<string, TournamentUserScore> _unclaimedTournamentResults = new Dictionary<string, TournamentUserScore>();
	public Tournament _leaderboardTournament;
	// We don't want to be getting new tournament scores constantly, so we have to keep track of old responses while we're animating totals
	public LeaderboardResponse _response;
	private ulong _currentWinnings = 0;
	public bool _needTournamentsRefresh;
	/// <summary>
	/// Three states: 1 means a reload was requested, 0 means the next non-empty GotTournaments
	/// seeds the dictionaries from server values, and -1 means seeding is done and later lists take
	/// their score, bet and rank from local values.
	/// </summary>
	private int _firstTournamentLoad = 0;
	/// <summary>
	/// Game time at which a reset reload started; it is reported once as a load-time tracking event
	/// and then set to -1.
	/// </summary>
	private float _firstTournamentLoadTime;
	private float _waitingTime;
	private bool _newResponse;
	private bool _downloadingRanks;
	private DateTime _lastRankRequestTime;
	public bool _awaitingFinalResponse;
	public bool _endedTournament;
	private TournamentIcons _tournamentIcons;
	/// <summary>
	/// Points and bet amounts gathered since the last post; PostTournamentScore adds them to the
	/// per-key dictionaries and zeroes them.
	/// </summary>
	public double _pendingPoints = 0;
	public double _pendingBet = 0;

	private TournamentDataManagerModel _model;
	private Brain _brain;
	private Dictionary<string, ProgressiveTournamentResponse> _progressiveWins = new Dictionary<string, ProgressiveTournamentResponse>();

	/// <summary>
	/// Score currently shown in the UI; it can lag or lead the model value because AddPointsToView
	/// changes only this field.
	/// </summary>
	public double _displayedPoints = 0.0;
	private bool _waiting = false;
	// How much time between sending new user score UI updates to the server
	private int _secondsBetweenScoreUpdates;
	// How long after our first user score came in before we should send an update
	private float _waitTimeAfterFirstScore;
	// Post a score after one of our clients hasn't posted in a while
	private float _forceUpdateTime;
	private float _lastUpdatedUiTime;
	private double _lastSentScoreTime;
	public bool _joinedFromTournamentLobby;

	/// <summary>
	/// Set once tuning data has arrived through GotTuningData.
	/// </summary>
	public bool _tournamentsOnTuning { get; private set; }

	// Time at which we next check finished tournaments for gifts
	private float _checkTournamentEndForGiftsTime;
	private bool _tournamentEndingMode;
	private bool _tournamentActive;
	private double _tournamentPointMod = -1;
	/// <summary>
	/// Next game time at which Update may try the results screen; it starts at 5 seconds and then
	/// moves 5 seconds ahead after each try.
	/// </summary>
	private float _tryShowTournamentResultsScreenTime;

	public event Action<Tournament[]> TournamentListUpdated;

	public event Action<Tournament> TournamentStarted;

	public event Action<Tournament> TournamentUpdated;

	public event Action TournamentEnded;

	public event Action<TournamentPayoutLevel[]> OnPayoutsUpdated;

	/// <summary>
	/// Subscribes the callback and, if a tournament is already current, calls it straight away so a
	/// late subscriber still receives the running tournament.
	/// </summary>
	public void AddTournamentStartedCallback(Action<Tournament> cb)
	{
		TournamentStarted += cb;

		if (_data != null)
		{
			cb(_data);
		}
	}

	/// <summary>
	/// ShowRankingScreen sets this to null before requesting ranks; the model fills it again when
	/// the ranks arrive.
	/// </summary>
	public LeaderboardRank[] _leaderboardRanks {
		set {
			_model._leaderboardRanks = value;
		}
		get {
			return _model._leaderboardRanks;
		}
	}

	public TournamentUserScore[] _tournamentHistory {
		get {
			return _model._tournamentHistory;
		}
	}

	public TournamentUserScore _finalUserScore {
		get {
			return _model._finalUserScore;
		}
	}

	/// <summary>
	/// Stored in the persisted log, so the value survives between sessions.
	/// </summary>
	public DateTime _lastTimeShownFacebookConnectDialog
	{
		set
		{
			DataPersister.instance._log.lastTimeShownTornamentIdentity = value;
		}
		
		get
		{
			return DataPersister.instance._log.lastTimeShownTornamentIdentity;
		}
	}

	#endregion

	#region UNITY METHODS

	/// <summary>
	/// Resets the per-session state and creates a fresh model; _lastSentScore of -1 makes the first
	/// real post differ from it, so the change check in PostTournamentScore lets that post through.
	/// </summary>
	private void Init(Brain brain)
	{
		_brain = brain;
		_pendingPoints = 0;
		_displayedPoints = 0;
		_model = new TournamentDataManagerModel();
		_newResponse = false;
		_waiting = false;
		_waitTimeAfterFirstScore = 2.5f;
		_tryShowTournamentResultsScreenTime = 5f;
		_response = null;
		_model._lastSentScore = -1;
		_checkTournamentEndForGiftsTime = 0f;
		_forceUpdateTime = 5f;
		_tournamentEndingMode = false;
		_tournamentPointMod = -1;

		// Update returns early when tournaments are disabled and never calls LoadTournaments, so
		// the loaded flag is set here instead.
		if(!GameSettings.instance._hasTournaments)
		{
			_dataLoaded = true;
		}

		// With no icons path, _tournamentIcons stays null and the sprite getters at the end of the
		// class return null.
		string iconsPath = GameSettings.instance._footprint.tournamentIcons;
		if(!string.IsNullOrEmpty(iconsPath))
		{
			_tournamentIcons = Resources.Load<TournamentIcons>(iconsPath);
		}
	}

	void Awake()
	{
		// Assigned before Init so that anything reaching TournamentDataManager.instance or _data
		// during setup finds this object.
		instance = this;

		Init(Brain.instance);
		_model.name = gameObject.name;

		gameObject.AddComponent<JackpotCounterManager>();

		// DataLoaded clears the per-key dictionaries on each persisted-data load; GotTuningData
		// supplies the point modifier.
		DataPersister.instance.AddOnDataLoadedCallback(DataLoaded);
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
	}

	void Update()
	{
		if (!GameSettings.instance._hasTournaments) 
		{
			return;
		}

		// All polling runs only every fifth frame, and only after the game is fully loaded and
		// free gifts are ready.
		if(Brain.FullyLoaded && Time.frameCount%5 == 0 && FreeGiftManager.Ready)
		{
			if(_tournamentActive)
			{
				// Do we have a score to post?
				if(_pendingPoints > 0 || _pendingBet > 0)
				{
					// Wait a little longer if this is the first score update coming in
					if(!_waiting)
					{
						_waiting = true;
						_waitingTime = Time.time + _waitTimeAfterFirstScore;
					}
					else if(Time.time > _waitingTime)
					{
						PostScore();
						_waiting = false;
					}
				}
				// If no score, check to see how long it's been since we've last sent our score
				else if(_lastSentScoreTime + _forceUpdateTime < Time.time)
				{
					PostScore(false, true);
				}

				// Should we update the UI?
				if(_newResponse
					&& _lastUpdatedUiTime + 1.5f < Time.time
					&& !SpewManager.instance.TournamentPointsFlying())
				{
					// We'll use the latest response. Even if this response bounces, we'll use it again soon.
					_newResponse = false;
					_lastUpdatedUiTime = Time.time;
					if(TournamentGameUiFCE.instance != null)
					{
						TournamentGameUiFCE.instance.CacheResponse(_response, _updateLeaderboard);
						_updateLeaderboard = false;
					}
				}
			}
			else
			{
				// Otherwise, see if we should be switching over to a new tournament
				PotentiallyStartTournament();
			}

			// Check for gift receipts on tournament end times
			if(Time.time >= _checkTournamentEndForGiftsTime && _keyToEndTime.Count > 0)
			{
				// Runs every 10 seconds. Keys are collected in a set and removed after the loop
				// because a dictionary cannot be changed while it is being enumerated.
				_checkTournamentEndForGiftsTime = Time.time + 10f;
				DateTime now = DateTime.UtcNow.ToLocalTime();
				HashSet<string> removeKeys = null;
				foreach(KeyValuePair<string, DateTime> pair in _keyToEndTime)
				{
					double timeSinceExpiration = now.Subtract(pair.Value).TotalMinutes;
					// If it's four minutes or more since tournament end date, gift won't work anymore
					if(timeSinceExpiration >= 4)
					{
						if(removeKeys == null)
						{
							removeKeys = new HashSet<string>();
						}
						// Mark this key for removal
						removeKeys.Add(pair.Key);
					}
					else if(timeSinceExpiration >= 0)
					{
						PostFinalScore(FinalTournamentScoreReponseTournamentOver, pair.Key, _keyToScore[pair.Key], _keyToBetAmount[pair.Key]);
					}
				}

				// Did we mark anything to be removed?
				if(removeKeys != null)
				{
					foreach(string key in removeKeys)
					{
						_keyToEndTime.Remove(key);
					}
				}
			}

			// Save this for later if we get another popup before this reward or if a reward comes in while we're in the app
			if(!UiManager.instance.InSlotMachine && _tryShowTournamentResultsScreenTime < Time.time)
			{
				// Results are tried only outside the slot machine, at most every 5 seconds.
				_tryShowTournamentResultsScreenTime = Time.time + 5f;
				TryShowTournamentResults();
			}

			// Maybe we should refresh our tournament list
			if(((_needTournamentsRefresh || _tournamentEndingMode) && _model._timeLastTournamentRefresh.AddSeconds(5) < DateTime.Now)
			   // Refresh at least every 15 seconds.
			   || _model._timeLastTournamentRefresh.AddSeconds(15) < DateTime.Now)
			{
				LoadTournaments();
			}
		}

	}

	#endregion

	#region PUBLIC METHODS

	public bool ShouldFetchTournaments()
	{
		// If we're not in slots, 
		// OR betting in a tournament
		// OR the results are coming back for the just completed tournament
		// THEN return true, we should fetch a tournament
		return UiManager.instance.InSlotMachine == false
			|| IsBettingInTournament(true) 
				|| _tournamentEndingMode;
	}

	// How many points do we have?
	private double GetCurrentScore()
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble points = 0;
		_keyToScore.TryGetValue(_model._data.key, out points);
		return points;
	}

	public double GetTournamentPointsModel()
	{
		return GetCurrentScore() + _pendingPoints;
	}

	public long GetCurrentPlayerRank()
	{
		if(_currentPlayerRank != null)
		{
			return _currentPlayerRank.r;
		}

		return 0;
	}

	/// <summary>
	/// Points are scaled by the passive gem buff and added to the pending total, and that total is
	/// copied into the player's leaderboard row. Example: stored 1000, nothing pending, 50 points
	/// with a modifier of 2 gives pending 100 and a shown total of 1100.
	/// </summary>
	public void AddPointsToModel(double points, bool updateUI = false)
	{
		if(_model._data == null)
		{
			ZENLANIX.Debug.LogError("Not adding points to a tournament that doesn't exist!");
			return;
		}

		points *= PromoAction.GetPassiveBuffMod(PromoAction.GiftType.Gems);

		_pendingPoints += points;

		double totalPoints = GetCurrentScore();
		totalPoints += _pendingPoints;

		if(_currentPlayerRank != null)
		{
			_currentPlayerRank.s = totalPoints;	
		}
		if(updateUI)
		{
			SetPointsInView(totalPoints);
		}
	}

	/// <summary>
	/// Changes only the displayed score, not the model or anything that gets posted.
	/// </summary>
	public void AddPointsToView(double points)
	{
		if(_data != null)
		{
			_displayedPoints += points;
			ZENLANIX.Debug.Log(Time.time.ToString("N0") + ": TDM.AddPointsToView: added=" + points.ToString("N0") + " total=" + _displayedPoints.ToString("N0") + " tourney=" + _data.key);
			if(TournamentGameUiFCE.instance != null)
			{
				TournamentGameUiFCE.instance.UpdatePlayerScore(_displayedPoints);
			}
		}
	}

	public void SetPointsInView(double points)
	{
		ZENLANIX.Debug.Log("TDM.SetPointsInView: points=" + points.ToString("N0"));
		_displayedPoints = points;

		if(TournamentGameUiFCE.instance != null)
		{
			TournamentGameUiFCE.instance.UpdatePlayerScore(_displayedPoints);
		}
	}

	/// <summary>
	/// Returns 0 when there is no current tournament or no bet entry; otherwise the stored bet plus
	/// bets not yet posted.
	/// </summary>
	private double GetBetScore()
	{
		double bet = 0;
		if(_model._data != null && _keyToBetAmount.ContainsKey(_model._data.key))
		{
			bet = _keyToBetAmount[_model._data.key] + _pendingBet;
		}
		return bet;
	}

	public void AddBetScore(double bet)
	{
		_pendingBet += bet;
		ZENLANIX.Debug.Log("TDM.AddBetScore: bet=" + bet.ToString("N0") + " totalPending=" + _pendingBet.ToString("N0"));
	}

	/// <summary>
	/// Linear search of _tournaments, which must not be null; returns -1 when no tournament has the
	/// key.
	/// </summary>
	public double GetPrizePool(string key)
	{
		for(int index = 0; index < _tournaments.Length; index++)
		{
			if(_tournaments[index].key == key)
			{
				return _tournaments[index].prizePool;
			}
		}

		return -1;
	}

	/// <summary>
	/// The stored statistic object is changed in place: its score becomes the stored score plus
	/// pending points, and its total bet is taken from _keyToBetAmount, which must hold the key.
	/// </summary>
	public TournamentStatistic GetTournamentStatistic(string key)
	{
		if(_keyToTournamentStatistic.ContainsKey(key))
		{
			TournamentStatistic statistic = _keyToTournamentStatistic[key];
			statistic.score = _keyToScore[key] + _pendingPoints;
			statistic.totalBet = _keyToBetAmount[key];
			return statistic;
		}

		return null;
	}

	/// <summary>
	/// Each counter below creates the current tournament's statistic on first use and does nothing
	/// when there is no current tournament.
	/// </summary>
	public void AddSpin()
	{
		if(CreateTournamentStatistic())
		{
			_keyToTournamentStatistic[_model._data.key].numSpins++;
		}
	}

	public void AddBigWin()
	{
		if(CreateTournamentStatistic())
		{
			_keyToTournamentStatistic[_model._data.key].numBigWins++;
		}
	}

	public void AddBonusGameDiamonds(double diamonds)
	{
		if(CreateTournamentStatistic())
		{
			_keyToTournamentStatistic[_model._data.key].bonusGameDiamonds += diamonds;
		}
	}

	/// <summary>
	/// Returns false only when no tournament is current; otherwise it makes sure a zeroed statistic
	/// exists for the current key.
	/// </summary>
	public bool CreateTournamentStatistic()
	{
		if(_model._data == null)
		{
			ZENLANIX.Debug.LogError("No data when trying to add a tournament statistic!");
			return false;
		}

		if(!_keyToTournamentStatistic.ContainsKey(_model._data.key))
		{
			TournamentStatistic statistic = new TournamentStatistic();
			statistic.bonusGameDiamonds = 0;
			statistic.numBigWins = 0;
			statistic.numSpins = 0;
			statistic.totalBet = 0;
			statistic.score = 0;
			_keyToTournamentStatistic.Add(_model._data.key, statistic);
		}

		return true;
	}

	/// <summary>
	/// A key already waiting keeps its first result; later copies for the same key are ignored.
	/// </summary>
	public void TournamentGiftsReceived(Dictionary<string, TournamentUserScore> dict)
	{
		foreach(KeyValuePair<string, TournamentUserScore> pair in dict)
		{
			if(!_unclaimedTournamentResults.ContainsKey(pair.Key))
			{
				_unclaimedTournamentResults.Add(pair.Key, pair.Value);
			}
		}
	}

	public void RemoveTournamentFromCheckingList(string key, bool removeKeyToEndDate = false)
	{
		if(removeKeyToEndDate && _keyToEndTime.ContainsKey(key))
		{
			_keyToEndTime.Remove(key);
		}
		if(_unclaimedTournamentResults.ContainsKey(key))
		{
			_unclaimedTournamentResults.Remove(key);
		}
	}

	/// <summary>
	/// Walks the unclaimed results and opens the results screen for the first one that passes,
	/// returning true. Entries are not removed here, so a result can be shown again until
	/// RemoveTournamentFromCheckingList drops it.
	/// </summary>
	public bool TryShowTournamentResults()
	{
		// Don't show twice
		if(_showingResults)
		{
			return false;
		}

		// Check for claimable gifts
		if(_unclaimedTournamentResults != null && _unclaimedTournamentResults.Count > 0)
		{
			foreach(KeyValuePair<string, TournamentUserScore> pair in _unclaimedTournamentResults)
			{
				List<FreeGifts> gifts = pair.Value.giftList;
				bool claimableGifts = true;
				if(!pair.Value.final)
				{
					ZENLANIX.Debug.LogError("Server sent back a tournament gift that isn't final! : " + pair.Value.ToString());
				}
				else
				{
					// A result with no XP and no coin prize has its gifts marked claimed, and
					// claimableGifts stays true, so the screen is still shown.
					if(pair.Value.xpPrize == 0 && pair.Value.coinPrize == 0)
					{
						// Nothing won, just mark the gifts as claimed
						if(gifts != null && gifts.Count > 0)
						{
							for(int index = 0; index < gifts.Count; index++)
							{
								FreeGifts gift = gifts[index];
								if(gift != null)
								{
									gift.ClaimGiftComplete(true, true);
								}
							}
						}
					}
					else if(gifts != null && gifts.Count > 0)
					{
						// With a gift list, every gift must be claimable; one that fails blocks
						// the screen.
						for(int index = 0; index < gifts.Count; index++)
						{
							if(!FreeGiftManager.instance.IsGiftClaimable(gifts[index], true))
							{
								if(FreeGiftManager.Ready)
								{
									ZENLANIX.Debug.LogError("GIFT IS NOT CLAIMABLE");
								}
								claimableGifts = false;
							}
						}
					}
					else if(!string.IsNullOrEmpty(pair.Value.gifts))
					{
						// A gift string must parse to exactly two gifts, and at least one of them
						// must be claimable.
						FreeGiftResponse giftResponse = pair.Value.ParseGifts();
						if(giftResponse.freeGifts.Count == 2)
						{
							claimableGifts = false;
							for(int index = 0; index < 2; index++)
							{
								if(giftResponse.freeGifts[index] != null && FreeGiftManager.instance.IsGiftClaimable(giftResponse.freeGifts[index], false))
								{
									claimableGifts = true;
								}
							}
							if(!claimableGifts)
							{
								ZENLANIX.Debug.LogError("no claimable gifts!");
							}
						}
						else
						{
							claimableGifts = false;
							ZENLANIX.Debug.LogError("Gift response has incorrect length");
						}
					}
					else
					{
						claimableGifts = false;
						ZENLANIX.Debug.LogError("GIFTS ARE BAD");
					}

					if(claimableGifts)
					{
						UiManager.instance.ShowTournamentResultsScreen(pair.Value);
						return true;
					}
				}
			}
		}

		return false;
	}

	public ulong GetCurrentWinnings()
	{
		return _currentWinnings;
	}

	public TournamentPayoutLevel[] GetPayouts()
	{
		return _model._payouts;
	}

	/// <summary>
	/// Finds the payout level whose inclusive range p[0]..p[1] holds the player's rank. Example:
	/// rank 7 against ranges [1,1], [2,5], [6,10] returns the third level; it returns null without
	/// payouts or a rank.
	/// </summary>
	public TournamentPayoutLevel GetCurrentPayoutLevel()
	{
		TournamentPayoutLevel[] payouts = GetPayouts();
		if (payouts == null || _currentPlayerRank == null)
		{
			return null;
		}

		ulong currentRank = (ulong)_currentPlayerRank.r;
		for(int index = 0, len = payouts.Length; index < len; ++index)
		{
			if(currentRank >= payouts[index].p[0]
			   && currentRank <= payouts[index].p[1])
			{
				return payouts[index];
			}
		}
		return null;
	}

	/// <summary>
	/// Key of the last payout request; PayoutsReturned ignores replies once the current tournament
	/// key no longer matches.
	/// </summary>
	public string _getPayoutsKey;

	public void GetPayoutForTournament()
	{
		if(_model._data == null)
		{
			ZENLANIX.Debug.LogError("No data object in GetPayoutForTournament!");
			return;
		}

		// A new request goes out when the tournament changed or 5 seconds have passed since the
		// last one; other calls do nothing.
		if(_getPayoutsKey != _model._data.key
		   || _model._timeLastPayoutsSent.AddSeconds(5) < DateTime.Now)
		{
			_getPayoutsKey = _model._data.key;
			_model._timeLastPayoutsSent = DateTime.Now;

			// PayoutsReturned sets this to -1 after reporting, so the == 0 test fails afterwards
			// and only the first payout request is ever timed.
			if(_firstPayoutTime == 0)
			{
				_firstPayoutTime = HelperMethods.ConvertToUnixTimestamp(DateTime.Now);
			}
			RemoteSaves.instance.GetPayoutWithKeyForTournament(PayoutsReturned, _model._data.key);
		}
	}

	private double _firstPayoutTime;

	private void PayoutsReturned(TournamentPayoutLevel[] payouts)
	{
		if(_firstPayoutTime > 0)
		{
			double timeTaken = HelperMethods.ConvertToUnixTimestamp(DateTime.Now) - _firstPayoutTime;
			var trackingEvent = new TrackingEvent(TrackingEventCategory.tournament)
					{
						sub1 = TrackingEventSub1.dialog,
						sub2 = TrackingEventSub2.top_bar,
						sub5 = TrackingEventSub5.tournament_load_time.ToString(),
						cnt = 1,
						val = timeTaken,
					};
			TrackingEngine.UploadEvent(trackingEvent, true);
			_firstPayoutTime = -1;
		}

		// The tournament may have changed or ended while the request was in flight; a reply for
		// another key is dropped.
		if(_model._data == null || _model._data.key != _getPayoutsKey)
		{
			ZENLANIX.Debug.Log("Payouts returned but not updating");
			return;
		}

		_model._payouts = payouts;
		if (OnPayoutsUpdated != null) 
			OnPayoutsUpdated(payouts);
	}

	/// <summary>
	/// Clears the old ranks, opens the ranking screen, then asks the server for ranks around the
	/// player. A second call within a minute of a request still in progress is dropped;
	/// _downloadingRanks is cleared only by the reply.
	/// </summary>
	public void ShowRankingScreen(string key = "", bool avoidCache = false, int playerRank = -1)
	{
		// If we're already downloading and it's been less than a minute, don't stack the request
		if(_downloadingRanks)
		{
			if(_lastRankRequestTime > DateTime.Now.AddMinutes(-1))
			{
				return;
			}
		}

		_leaderboardRanks = null;
		ZENLANIX.Debug.Log("SHOWING THE TOURNAMENT RANKING SCREEN");

		if(string.IsNullOrEmpty(key))
		{
			key = _model._data.key;
		}
		// Without an explicit rank, the current leaderboard row is used, then the tournament's own
		// rank; an empty key or this fallback needs a current tournament.
		if(playerRank == -1)
		{
			if(_currentPlayerRank != null)
			{
				playerRank = (int)_currentPlayerRank.r;
			}
			else
			{
				playerRank = (int)_model._data.yourRank;
			}
		}
		UiManager.instance.ShowTournamentRankingScreen();

		// Query for the ranks around the player
		// If the player is near the top, we want to adjust the overlap so the chart starts at 1
		_tournamentRankKey = key;
		_lastRankRequestTime = DateTime.Now;
		_downloadingRanks = true;
		int beforeHighest = 3;
		int afterLowest = 3;
		// Near the top the window is moved so the chart starts at rank 1 and holds ten rows.
		// Example: rank 2 asks for 2 before and 7 after; rank 10 asks for 3 and 3.
		if(playerRank < 6)
		{
			beforeHighest = playerRank;
			afterLowest = 10 - beforeHighest - 1;
		}
		RemoteSaves.instance.GetResultsForTournament((LeaderboardRank[] ranks) =>
		{
			ZENLANIX.Debug.Log("TOURNAMENT RANKS RECEIVED");
			_model.GotTournamentRanks(ranks);
			_downloadingRanks = false;
		}, key, beforeHighest, afterLowest);
	}

	/// <summary>
	/// Stores the history even when it is null or empty; only a warning is logged.
	/// </summary>
	private void TournamentScoresReturned(TournamentUserScore[] scores) 
	{
		if(scores == null || scores.Length <= 0)
		{
			ZENLANIX.Debug.LogWarning("No tournament scores returned!");
		}
		_model._tournamentHistory = scores;
	}

	/// <summary>
	/// Posts the server-known score unchanged to open the session, with no progressive callback.
	/// Recording it as last sent means the next PostTournamentScore only sends once something has
	/// changed.
	/// </summary>
	public void PostFirstScore()
	{
		// First trigger is from post first score
		if (_model == null || _model._data == null || string.IsNullOrEmpty(_model._data.key))
		{
			return;
		}

		if(_keyToScore == null || !_keyToScore.ContainsKey(_model._data.key))
		{
			ZENLANIX.Debug.LogError("NO KEY FOUND IN TOURNAMENT DATA MANAGER! " + _model._data.ToString());
			return;
		}

		ZENLANIX.Debug.Log("TDM.PostScoreFirst: " + _model._data.key);

		CreateTournamentStatistic();
		_model._lastSentScore = _keyToScore[_model._data.key];
		_lastSentScoreTime = Time.time;
		ObscuredDouble bet = 0;
		_keyToBetAmount.TryGetValue(_model._data.key, out bet);
		RemoteSaves.instance.PostTournamentScore(TournamentScoreResponse, _model._data.key, _keyToScore[_model._data.key], bet, null);
	}

	public void PostScore(bool postFinalScore = false, bool forceSendSameScore = false) 
	{
		PostTournamentScore(postFinalScore, forceSendSameScore);
	}

	/// <summary>
	/// Flushes pending points into the stored score and posts it, or a final score, but only when
	/// something changed or a flag forces it. The score is rounded to a whole number through a
	/// float conversion before it is stored.
	/// </summary>
	public void PostTournamentScore(bool postFinalScore = false, bool forceSendSameScore = false) 
	{
		if(_keyToScore == null || _model._data == null)
		{
			ZENLANIX.Debug.LogError("SendTournamentScore: bad");
			return;
		}

		double currentScore = 0;
		if(!_keyToScore.ContainsKey(_model._data.key))
		{
			_keyToScore.Add(_model._data.key, 0.0);
		}

		currentScore = _keyToScore[_model._data.key] + _pendingPoints;
		currentScore = Mathf.Round((float)currentScore);
		_keyToScore[_model._data.key] = currentScore;
		_pendingPoints = 0;

		ObscuredDouble currentBet = 0;

		// If no bet entry exists for the key, _pendingBet is not folded in or cleared and stays
		// pending until one does.
		if(!_keyToBetAmount.TryGetValue(_model._data.key, out currentBet))
		{
			ZENLANIX.Debug.Log("TDM: TOURNAMENT KEY NOT FOUND FOR BET AMOUNT!" + _model._data.key.ToString());
		}
		else 
		{
			currentBet = currentBet + _pendingBet;
			_keyToBetAmount[_model._data.key] = currentBet;
			_pendingBet = 0;
		}

		// Any positive score marks the player as having played and registers the end time, so
		// Update later posts a final score for this tournament.
		if(currentScore > 0)
		{
			DataPersister.instance._log.playedTournament = true;
			if(!_keyToEndTime.ContainsKey(_model._data.key))
			{
				_keyToEndTime.Add(_model._data.key, _model._data.endTime);
			}
		}

		//only spam the server if our data has changed, OR if we are force posting a final score, OR if we are force posting the same score due to timouts
		if(_model._lastSentScore != currentScore || _model._lastSentBet != currentBet || postFinalScore || forceSendSameScore)
		{
			_model._lastSentScore = currentScore;
			_model._lastSentBet = currentBet;
			_lastSentScoreTime = Time.time;

			if(postFinalScore)
			{
				ZENLANIX.Debug.Log("TDM: POSTING THE FINAL SCORE: " + _model._data.key + ", " + currentScore);
				_finalScoreTime = Time.time;
				PostFinalScore(FinalTournamentScoreResponse, _model._data.key, currentScore, currentBet);
			}
			else 
			{
				// The progressive callback is attached only while a progressive tournament is
				// active, so other tournaments never record progressive wins.
				Action<ProgressiveTournamentResponse> cb = null;
				if(ProgressiveTournamentActive())
				{
					cb = ProgressiveTournamentResponseReturned;
				}
				RemoteSaves.instance.PostTournamentScore(TournamentScoreResponse, _model._data.key, currentScore, currentBet, cb);
			}
		}
	}

	private void PostFinalScore(Action<TournamentUserScore> cb, string key, double score, double totalBetAmount)
	{
		RemoteSaves.instance.PostTournamentScoreFinal(cb, key, score, totalBetAmount);
	}

	/// <summary>
	/// Handles a final reply: the tournament stops being watched for end-time posts, and its result
	/// replaces any earlier one in the unclaimed set so TryShowTournamentResults can show it.
	/// </summary>
	private void FinalTournamentScoreReponseTournamentOver(TournamentUserScore response)
	{
		if(response.final)
		{
			if(_keyToEndTime.ContainsKey(response.key))
			{
				_keyToEndTime.Remove(response.key);
			}
			if(_unclaimedTournamentResults.ContainsKey(response.key))
			{
				_unclaimedTournamentResults[response.key] = response;
			}
			else
			{
				_unclaimedTournamentResults.Add(response.key, response);
			}
			_awaitingFinalResponse = false;
			_model._finalUserScore = response;
		}
		else
		{
			ZENLANIX.Debug.Log("FINAL TOURNAMENT RESPONSE RETURNED BUT THE SHIT AINT FINAL " + response.key);
		}
	}
	
	private float _finalScoreTime;
	/// <summary>
	/// Reports how long the final score took and then hands off to the shared final handler;
	/// replies that are not final are ignored here without a log.
	/// </summary>
	private void FinalTournamentScoreResponse(TournamentUserScore response)
	{
		if(response.final)
		{
			_model._finalUserScore = response;
			_awaitingFinalResponse = false;

			if(_finalScoreTime > 0f)
			{
				float timeTaken = Time.time - _finalScoreTime;
				var trackingEvent = new TrackingEvent(TrackingEventCategory.tournament)
					{
						sub1 = TrackingEventSub1.dialog,
						sub2 = TrackingEventSub2.result,
						sub5 = TrackingEventSub5.tournament_load_time.ToString(),
						cnt = 1,
						val = timeTaken,
					};
				TrackingEngine.UploadEvent(trackingEvent, true);
				_finalScoreTime = 0f;
			}
			FinalTournamentScoreReponseTournamentOver(response);
		}
	}

	/// <summary>
	/// A reply with a gift records a win for the current key unless one is already held; a reply
	/// without a gift clears it. A current tournament is needed because _data.key is read.
	/// </summary>
	private void ProgressiveTournamentResponseReturned(ProgressiveTournamentResponse response)
	{
		if(response != null)
		{
			if(_progressiveWins != null) 
			{
				if(response.g != null && !_progressiveWins.ContainsKey(_data.key))
				{
					_progressiveWins.Add(_data.key, response);
				}
				else if(response.g == null && _progressiveWins.ContainsKey(_data.key))
				{
					_progressiveWins.Remove(_data.key);
				}
			}
		}
		else
		{
			ZENLANIX.Debug.LogError("Progressive response is null wtfuck");
		}
	}

	/// <summary>
	/// A stored win expires s seconds after its time t, compared in UTC, and is removed once it has
	/// expired. It counts only while the gift is unclaimed and the last bet met the tournament
	/// minimum.
	/// </summary>
	public bool IsProgressiveWinner()
	{
		if(_data == null || _progressiveWins == null || !_progressiveWins.ContainsKey(_data.key) || !ProgressiveTournamentActive())
		{
			return false;
		}

		ProgressiveTournamentResponse res = _progressiveWins[_data.key];
		if(res.t.AddSeconds(res.s) < DateTime.UtcNow)
		{
			_progressiveWins.Remove(_data.key);
			return false;
		}

		if (!res.g.claimed && SlotMachine.instance._model._lastBetAmount >= _data.minBetAmount)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Claims the gift, credits its quantity as a slot-machine win and marks it complete, returning
	/// the amount; it returns 0 when IsProgressiveWinner is false.
	/// </summary>
	public double TryClaimProgressiveGift()
	{
		if(!IsProgressiveWinner())
		{ 

			return 0;
		}

		var gift = _progressiveWins[_data.key].g;

		FreeGiftManager.instance.ClaimFreeGift(gift);
		Brain.instance._credits.AddCredits((ulong)gift.quantity, false, CreditBalanceModel.Giver.SlotMachineWin);
		_progressiveWins[_data.key].g.ClaimGiftComplete(true, true);
		return (ulong)gift.quantity;
	}

	/// <summary>
	/// Accepts a leaderboard reply only when it has ranks, no final reply is awaited and it matches
	/// the current tournament key. It then converts the rank rows for display, keeps the reply for
	/// Update to pass to the UI, and raises TournamentUpdated.
	/// </summary>
	public void TournamentScoreResponse(LeaderboardResponse response) 
	{
		if(response == null || response.r == null || response.r.Count == 0)
		{
			string reason = null;
			if (response == null)
				reason = "response is null";
			else if (response.r == null)
				reason = "response.r is null";
			else if (response.r.Count == 0)
				reason = "response.r.Count is 0";

			ZENLANIX.Debug.LogError("TDM.TournamentScoreResponse: " + reason);
			return;
		}

		if(_awaitingFinalResponse)
		{
			return;
		}

		if(_model == null || _model._data == null)
		{
			ZENLANIX.Debug.LogError("TDM.TournamentScoreResponse: model or model._data is null!");
			return;
		}

		// Let's make sure the response is for our current tournament.
		if(!IsTournamentKeyStillValid(response.k))
		{
			var currentTourney = _data != null ? _data.key : String.Empty;
			ZENLANIX.Debug.LogError("TDM.TournamentScoreResponse: Tournament response does not match current tournament key! "
			                  + response.k + " vs " + currentTourney);
			return;
		}

		List<LeaderboardRank> ranks = response.r;

		// Check to see if the posted score generated the current list of ranks
		if(_response != null)
		{
			// Compares raw server scores before they are changed below: if the player's row scores
			// lower than the last accepted reply, this reply was sent earlier and is thrown away.
			for(int index = 0; index < ranks.Count; ++index)
			{
				if(ranks[index].IsCurrentPlayer())
				{
					if(_model._lastUpdateScore > ranks[index].s)
					{
						ZENLANIX.Debug.Log("TDM.TournamentScoreResponse: Old update came before the latest update! Throwing it away");
						return;
					}
				}
			}
		}

		// Update the labels for the leaderboard to go up or down in popularity
		_model._data.numPlayers = response.c;
		_model._data.prizePool = response.p;

		for(int i = 0; i < ranks.Count; i++)
		{
			LeaderboardRank rank = ranks[i];
			if(rank == null)
			{
				ZENLANIX.Debug.LogError("TDM.TournamentScoreResponse: rank " + i + " is null!");
			}
			// Each rank goes up by one here, so a server value of 0 is shown as rank 1.
			rank.r++;
			if(rank.IsCurrentPlayer())
			{
				if(!string.IsNullOrEmpty(DataPersister.instance._FacebookUserId))
				{
					rank.f = DataPersister.instance._FacebookUserId;
				}
				// If we've moved down in position let's update our leaderboard. 
				//If there's a tie let's update the leaderboard but not make a fuss about it. just avoid the poosh
				if(_currentPlayerRank != null && rank.s <= _currentPlayerRank.s)
				{
					_updateLeaderboard = true;
				}
				_currentPlayerRank = rank;
				_model._lastUpdateScore = rank.s;
				if(_keyToScore == null)
				{
					ZENLANIX.Debug.LogError("TDM.TournamentScoreResponse: _keyToScore is null!");
				}
				rank.s = (_keyToScore[_model._data.key] + _pendingPoints);
			}

			// Players without a Facebook id or a name get a guest picture and name derived from
			// their g value.
			if(string.IsNullOrEmpty(rank.f))
			{
				rank.guestPicture = TournamentDataManagerModel.GetGuestPictureName(rank.g);
			}
			if(string.IsNullOrEmpty(rank.n))
			{
				rank.n = TournamentDataManagerModel.GetGuestName(rank.g);
			}
		}

		// And finally save the response
		_response = response;
		_newResponse = true;

		// Update the end time if needed
		if(response.e > 0)
		{
			DateTime endTime = DateTime.UtcNow.AddSeconds(response.e).ToLocalTime();
			if(_keyToScore == null)
			{
				ZENLANIX.Debug.LogError("TDM.TournamentScoreResponse: _keyToEndTime is null!");
			}
			if(_keyToEndTime.ContainsKey(_model._data.key)&& endTime.AddSeconds(10)< _keyToEndTime[_model._data.key])
			{
				_keyToEndTime[_model._data.key] = endTime;
				TournamentGameUiFCE.instance.UpdateTime(endTime);
			}
		}

		_currentWinnings = response.w;
		// Send call back for start
		if(TournamentUpdated != null)
		{
			if(_data != null)
			{
				TournamentUpdated(_data);
			}
		}
	}

	/// <summary>
	/// Does nothing until tuning data exists or while ShouldFetchTournaments is false; the refresh
	/// timestamp moves only when a request goes out.
	/// </summary>
	public void LoadTournaments(bool resetFirstLoad = false) {
		if (TuningDataManager._data == null || ShouldFetchTournaments() == false) 
		{
			return;
		}

		if(resetFirstLoad)
		{
			_firstTournamentLoad = 1;
		}
		_model._timeLastTournamentRefresh = DateTime.Now;
		// The request flag is true until the first list has been processed and
		// _firstTournamentLoad has become -1.
		RemoteSaves.instance.GetTournaments(GotTournaments, _firstTournamentLoad != -1 ? true : false);
		if(_firstTournamentLoad == 1)
		{
			_firstTournamentLoadTime = Time.time;
			_firstTournamentLoad = 0;
		}
	}

	/// <summary>
	/// An empty filtered list marks a refresh as needed, notifies listeners with an empty array and
	/// keeps the old _tournaments. _firstTournamentLoad is not set to -1 in that case, so seeding
	/// waits for a non-empty list.
	/// </summary>
	public void GotTournaments(Tournament[] allTournaments)
	{
		if (allTournaments == null) 
		{
			ZENLANIX.Debug.Log("TournamentDataManager.GotTournaments: null tournaments, returning");
			return;
		}
		_dataLoaded = true;
		_needTournamentsRefresh = false;

		// Filter out tournaments that shouldn't be listed
		var tournamentList = new List<Tournament>();

		foreach(Tournament tournament in allTournaments)
		{
			if (tournament == null)
			{
				ZENLANIX.Debug.Log("TournamentDataManager.GotTournaments: null tournament, skipping");
			}
			else if(tournament.IsLeaderboard())
			{
				_leaderboardTournament = tournament;
			}
			else if(tournament.IsTournamentValidForGame())
			{
				tournamentList.Add(tournament);
			}
		}

		Tournament[] tournaments = tournamentList.ToArray();

		if(tournaments == null || tournaments.Length == 0)
		{
			_needTournamentsRefresh = true;
			if(TournamentListUpdated != null)
			{
				TournamentListUpdated(tournaments);
			}
			return;
		}

		if(_firstTournamentLoadTime > 0)
		{
			float timeTaken = Time.time - _firstTournamentLoadTime;
			var trackingEvent = new TrackingEvent(TrackingEventCategory.tournament)
				{
					sub1 = TrackingEventSub1.dialog,
					sub2 = TrackingEventSub2.lobby,
					sub5 = TrackingEventSub5.tournament_load_time.ToString(),
					cnt = 1,
					val = timeTaken,
				};
			TrackingEngine.UploadEvent(trackingEvent, true);
			_firstTournamentLoadTime = -1;
		}
		
		for(int i = 0; i < tournaments.Length; i++)
		{
			Tournament data = tournaments[i];
			ZENLANIX.Debug.Log(Time.time.ToString("N0") + ": TDM.GotTournaments: " + i.ToString() + " " + data.ToString());

			// The first time, initialize everything
			if(_firstTournamentLoad == 0)
			{
					if(!_keyToScore.ContainsKey(data.key))
				{
					_keyToScore.Add(data.key, data.yourScore);
					if(data.yourScore > 0 && !_keyToEndTime.ContainsKey(data.key))
					{
						_keyToEndTime.Add(data.key, data.endTime);
					}
				}
				else
				{
					_keyToScore[data.key] = data.yourScore;
				}
				if(!_keyToBetAmount.ContainsKey(data.key))
				{
					_keyToBetAmount.Add(data.key, data.yourBet);
				}
				else
				{
					_keyToBetAmount[data.key] = data.yourBet;
				}
				if(!_keyToRank.ContainsKey(data.key))
				{
					_keyToRank.Add(data.key, data.yourRank);
				}
				else
				{
					_keyToRank[data.key] = data.yourRank;
				}
			}

			//  but after that, keep track of updates
			else
			{
				if(_keyToScore.ContainsKey(data.key))
				{
					data.yourScore = _keyToScore[data.key];
				}
				else
				{
					_keyToScore.Add(data.key, 0);
				}
				if(_keyToBetAmount.ContainsKey(data.key))
				{
					data.yourBet = _keyToBetAmount[data.key];
				}
				else
				{
					_keyToBetAmount.Add(data.key, 0);
				}
				if(_keyToRank.ContainsKey(data.key))
				{
					data.yourRank = _keyToRank[data.key];
				}
				else
				{
					_keyToRank.Add(data.key, (long)data.numPlayers);
				}
			}
		}

		_firstTournamentLoad = -1;

		_tournaments = tournaments;
		if(TournamentListUpdated != null)
		{
			TournamentListUpdated(tournaments);
		}
	}

	/// <summary>
	/// Runs only while no tournament is active and the player is inside a slot machine that asked
	/// to enter one; a tournament qualifies when it has not ended on the client, its end time is in
	/// the future and it supports the current theme.
	/// </summary>
	public void PotentiallyStartTournament()
	{
		if(!_tournamentActive)
		{
			// And let's choose a current tournament if the UI is ready
			if (UiManager.instance != null && UiManager.instance._themeConfig != null && UiManager.instance.InSlotMachine && UiManager.instance._enterTournament) 
			{
				if(_tournaments != null && _tournaments.Length > 0)
				{
					for(int i = 0; i < _tournaments.Length; i++)
					{
						if(!_tournaments[i].endedOnClient && _tournaments[i].endTime > DateTime.Now 
						   && _tournaments[i].IsTournamentValidForTheme(UiManager.instance._themeConfig._id))
						{
							StartTournament(_tournaments[i]);
						}
					}
				}
			}
		}
	}

	public string _tournamentRankKey;
	/// <summary>
	/// A new persisted-data load throws away all per-key state. If seeding had finished, a reset
	/// reload is started so the next list seeds the dictionaries again.
	/// </summary>
	private void DataLoaded(PersistedData data)
	{
		// Empty all of our previous data, we'll get it back anyway
		_keyToEndTime.Clear();
		_keyToBetAmount.Clear();
		_keyToRank.Clear();
		_keyToScore.Clear();
		_keyToTournamentStatistic.Clear();
		_unclaimedTournamentResults.Clear();
		RemoteSaves.instance.ResetData();
		if(_firstTournamentLoad == -1)
		{
			LoadTournaments(true);
		}
	}

	private void GotTuningData(TuningData data)
	{
		_tournamentPointMod = data._tournamentPointMod;
		_tournamentsOnTuning = true;
	}

	/// <summary>
	/// Example: rank 5 among 11 players gives 5 / 10 = 0.5; it returns -1 without a current
	/// tournament or rank.
	/// </summary>
	public float YourRankPercent()
	{
		float percent = -1;
		if(_model._data != null && _model._data.numPlayers > 0 && _currentPlayerRank != null)
		{
			percent = ((float)_currentPlayerRank.r) / (((float)_model._data.numPlayers) - 1);
		}
		return percent;
	}

	public int NumPlayersInTournament()
	{
		if(_model._data != null && _model._data.numPlayers > 0)
		{
			return (int)_model._data.numPlayers;
		}
		return 0;
	}

	/// <summary>
	/// _data is set first because AddPointsToModel and PostFirstScore read the model's tournament.
	/// Adding 0 points with updateUI pushes the stored total to the view, and the bet index is
	/// reset to 0 before the first score is posted and listeners are told.
	/// </summary>
	public void StartTournament(Tournament data)
	{
		_data = data;

		AddPointsToModel(0, true);
		_response = null;
		ZENLANIX.Debug.Log("TDM.StartTournament: " + _data.ToString());
		_tournamentEndingMode = false;
		_tournamentActive = true;
		_forceUpdateTime = 5;
		_waitTimeAfterFirstScore = 2.5f;
		if(TournamentGameUiFCE.instance != null)
		{
			TournamentGameUiFCE.instance.UpdateUi(true);
		}
		SlotMachine.instance.ChangeBetIndex(0);
		PostFirstScore();

		if(TournamentStarted != null)
		{
			TournamentStarted.Invoke(_data);
		}
	}

	/// <summary>
	/// Shown only to players who can play at the minimum bet, have no Facebook id and are not under
	/// age.
	/// </summary>
	public void PotentiallyShowFacebookIdentityScreen()
	{
		if (CanPlayInTournament(true) && String.IsNullOrEmpty(DataPersister.instance._FacebookUserId) && !DataPersister.instance._data.IsUnderAge()) 
		{
			UiManager.instance.ShowTournamentFacebookIdentityScreen();
		}	
	}

	/// <summary>
	/// Unlike PotentiallyStartTournament, this ignores endedOnClient and checks only end time and
	/// theme.
	/// </summary>
	public bool IsTournamentLiveOnTheme(string id)
	{
		if(_tournaments != null && _tournaments.Length > 0)
		{
			for(int i = 0; i < _tournaments.Length; i++)
			{
				if(_tournaments[i].endTime > DateTime.Now && _tournaments[i].IsTournamentValidForTheme(id))
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool TournamentActive(bool includeProgressive = true)
	{
		// With includeProgressive false, an active progressive tournament counts as inactive;
		// _data is read only when a tournament is active.
		return _tournamentActive && (includeProgressive || !_data.IsProgressiveTournament());
	}

	public bool ProgressiveTournamentActive()
	{
		return TournamentActive() && _data.IsProgressiveTournament();
	}

	public bool CanWinProgressive()
	{
		return _data != null && ProgressiveTournamentActive() && IsBettingInTournament(true);
	}

	/// <summary>
	/// Needs a current tournament and slot machine; with checkBetAmount, a bet list that has no
	/// valid minimum index also refuses.
	/// </summary>
	public bool CanPlayInTournament(bool checkBetAmount = false)
	{
		if (_data == null || _brain._slotMachine == null)
		{
			return false;
		}
		if(checkBetAmount && GetMinBetIndex() == -1)
		{
			return false;
		}

		return !IsTournamentLocked() && _tournamentActive;
	}
	
	public bool IsTournamentLocked()
	{
		return Brain.instance._xp._expLevel < _model._data.GetLockLevel();
	}

	/// <summary>
	/// Lowest lock level among standard tournaments, skipping progressive, lite progressive and
	/// leaderboard ones; Int32.MaxValue when none qualify.
	/// </summary>
	public int GetUnlockLevel()
	{
		int level = Int32.MaxValue;
		// Iterate backwards so non-progressive tournament goes last.
		for(int index = _tournaments.Length - 1; index >= 0; --index)
		{
			var tournament = _tournaments[index];
			if(!tournament.IsProgressiveTournament() && !tournament.IsLiteProgressive() && !tournament.IsLeaderboard())
			{
				level = System.Math.Min(tournament.GetLockLevel(), level);
			}

		}

		return level;
	}

	public bool HasBetInTournament()
	{
		return _data != null && _keyToBetAmount != null && _keyToBetAmount.ContainsKey(_data.key) && _keyToBetAmount[_data.key] > 0;
	}

	/// <summary>
	/// The current bet, without whatever GetBetAmount's false argument leaves out, must reach the
	/// tournament minimum.
	/// </summary>
	public bool IsBettingInTournament(bool includeProgressive = false)
	{
		return TournamentActive(includeProgressive)
			&& !IsTournamentLocked()
			&& _brain._slotMachine._model.GetBetAmount(false) >= _data.minBetAmount;
	}

	public bool IsTournamentKeyStillValid(string key)
	{
		return _data != null && !string.IsNullOrEmpty(key) && _data.key.Equals(key);
	}

	public double GetTournamentPointsForPayout(double payout)
	{
		return payout;
	}
	
	/// <summary>
	/// Example: a minimum bet of 500 gives a ratio of 0.2, so CheckPointsToCoinsGuam turns a payout
	/// of 1000 during free spins into 1000 / 0.2 = 5000.
	/// </summary>
	public double GetTournamentPointsRatioGuam()
	{
		return 100.0 / GetMinBetAmount();
	}

	public double CheckPointsToCoinsGuam(double payout)
	{
		if((GuamStyleTournamentPoints() && SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins))
		{
			return payout / GetTournamentPointsRatioGuam();
		}

		return payout;
	}

	/// <summary>
	/// Returns a bet index below the tournament minimum: the current index if it is already below,
	/// otherwise the one under the minimum, with the minimum raised to 1 so the result is at least
	/// 0. Example: minimum 3, current 5 gives 2.
	/// </summary>
	public int GetNonValidTournamentBet()
	{
		int curIndex = _brain._slotMachine._model._currentBetAmountIndex;
		int min = GetMinBetIndex();

		if(curIndex < min)
		{
			return curIndex;
		}

		if(min <= 0)
		{
			ZENLANIX.Debug.LogError("MIN BET INDEX IS 0!");
			min = 1;
		}
		return min - 1;
	}

	/// <summary>
	/// Exact value match only; -1 when no bet amount equals the value.
	/// </summary>
	public int GetBetIndexForValue(double value)
	{
		double[] betAmounts = _brain._slotMachine._model._betAmounts;
		for( var i = 0; i < betAmounts.Length; i++)
		{
			if(betAmounts[i] == value)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Get the first bet amount in the list that is at least the given amount.
	/// </summary>
	public double GetValidBet(double betAmount)
	{
		double[] betAmounts = _brain._slotMachine._model._betAmounts;
		for( int i =0, L = betAmounts.Length; i < L; ++i)
		{
			if(betAmounts[i] >= betAmount)
			{
				return betAmounts[i];
			}
		}
		//Else just return what we get
		return betAmount;
	}


	/// <summary>
	/// The sum is halved with integer division before CeilToInt, so the result is rounded down.
	/// Example: min 2, max 9 gives 5; it returns min when the minimum is 0 or sits within one step
	/// of the top.
	/// </summary>
	public int GetMidBetIndex() 
	{
		var betAmounts = _brain._slotMachine._model._betAmounts;

		int min = GetMinBetIndex();
		int max = betAmounts.Length - 1;

		if(min + 1 >= max || min == 0)
		{
			ZENLANIX.Debug.LogError("Bad bet index data in get mid index function. Min: " + min + " Max: " + max);
			return min;
		}
		else
		{
			return Mathf.CeilToInt((max + min) / 2);
		}
	}

	/// <summary>
	/// Scans bet amounts from the top and returns an exact match, or else the smallest amount above
	/// the tournament minimum. Example: amounts [100, 250, 500, 1000] with minimum 300 return 2. It
	/// returns -1 when the minimum lies below the first amount or above all of them.
	/// </summary>
	public int GetMinBetIndex()
	{
		if(_brain != null && _brain._slotMachine != null && _brain._slotMachine._model != null && _brain._slotMachine._model._betAmounts != null) 
		{
			double[] betAmounts = _brain._slotMachine._model._betAmounts;

			if(_data != null && _data.minBetAmount > 0)
			{
				for(int i = betAmounts.Length - 1; i >= 0; i--)
				{
					if(betAmounts[i] == _data.minBetAmount)
					{
						ZENLANIX.Debug.Log("TBI: Returning min bet index ! " + i
								+ " Tourney: " + _data.theme + " " + _data.ToString());
						return i;
					}
					else if(i != 0 && betAmounts[i] > _data.minBetAmount && betAmounts[i - 1] < _data.minBetAmount)
					{
						ZENLANIX.Debug.Log("TBI: No exact bet amount found");
						return i;
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Rounds the tournament minimum up to the first listed bet that reaches it; without a valid
	/// minimum it falls back to the highest bet.
	/// </summary>
	public double GetMinBetAmount()
	{
		if(_data != null && _data.minBetAmount > 0)
		{
			return GetValidBet(_data.minBetAmount);
		}
		else
		{
			// Default to highest possible bet
			ZENLANIX.Debug.LogError("Nooooo! No data to get min bet amount or min bet amount is not valid!");
			double[] betAmounts = _brain._slotMachine._model._betAmounts;
			return betAmounts[betAmounts.Length - 1];
		}
	}

	public string GetTournamentShardNumber()
	{
		if(_model._data != null)
		{
			return Tournament.GetShardFromKey(_model._data.key);
		}
		return String.Empty;
	}
	
	/// <summary>
	/// Guam-style points need big-win points on the tournament, a spin summary tagged with a
	/// tournament key and a qualifying bet.
	/// </summary>
	public bool GuamStyleTournamentPoints()
	{
		return _data != null && _data.bigWinPoints > 0 && SlotMachine.instance._model._currentSpinResultSummary != null
			&& !string.IsNullOrEmpty(SlotMachine.instance._model._currentSpinResultSummary._tournamentKey) && IsBettingInTournament();
	}

	/// <summary>
	/// With checkBet false, the ante is charged whenever a tournament is current, even if the bet
	/// does not qualify.
	/// </summary>
	public double GetBetAnteAmount(double betAmount, bool checkBet = true)
	{
		if(_data != null && (!checkBet || IsBettingInTournament(true))){
			return betAmount * _data.betAnte;
		}
		return 0;
	}

	public string GetProggressiveDescription()
	{
		double minBetAmount = GetMinBetAmount();
		double progressiveMinBetAmount = minBetAmount + GetBetAnteAmount(minBetAmount, false);
		return "Bet " + progressiveMinBetAmount.ToString("N0") + " or above to win Jackpot";
	}

	public bool ShouldGiveTournamentGemsOnReels()
	{
		return _data != null && _data.gemsOnReels > 0 && IsBettingInTournament();
	}

	/// <summary>
	/// The last bet times gemsOnReels is rounded up through a float and then converted by the model
	/// into bonus reel points.
	/// </summary>
	public double GetReelTournamentPointAmount()
	{
		return _data == null || _data.gemsOnReels <= 0 ? 0 : TournamentDataManagerModel.GetBonusReelPointsForBet(Mathf.Ceil((float)(double)SlotMachine.instance._model._lastBetAmount * _data.gemsOnReels));
	}

	public double GetBigWinTournamentPointAmount()
	{
		return 1000;
	}

	#endregion

	#region PRIVATE METHODS

	/// <summary>
	/// Sends the last score before clearing state, because both posting paths read the model's
	/// current tournament. A tournament reaching its end is marked endedOnClient so it is not
	/// started again, and the results screen waits for any running spin. The score is posted only
	/// when both bet and score are positive.
	/// </summary>
	public void EndTournament(bool endOfTournament)
	{
		if(_data == null)
		{
			return;
		}
		ZENLANIX.Debug.Log("TBI: ENDING TOURNAMENT! " + endOfTournament);
		// Post the final score if we need to
		// a) didn't end it on the server
		// b) no final score to send

		if(_tournamentActive && GetBetScore() > 0 && GetCurrentScore() > 0)
		{
			if(endOfTournament)
			{
				_data.endedOnClient = true;
				PostFinalScore();
				if(SlotMachine.instance.IsSpinningOrEndOfSpin)
				{
					SlotMachine.instance.OnEndOfSpinSequenceDone += ShowTournamentResultsScreen;
				}
				else
				{
					ShowTournamentResultsScreen();
				}
			}
			else
			{
				PostTournamentScore();
			}
		}

		TournamentGameUiFCE.EndTournament();
		_tournamentActive = false;
		_tournamentEndingMode = true;
		_data = null;
		_model._data = null;
		_model._payouts = null;
		_response = null;
		_newResponse = false;
		_currentPlayerRank = null;
		_currentWinnings = 0;
		_model._lastSentScore = -1;
		_model._lastSentBet = -1;
		_model._lastUpdateScore = 0;

		if(TournamentEnded != null)
		{
			TournamentEnded();
		}
	}

	/// <summary>
	/// Unsubscribes itself first, so a handler added by EndTournament runs only once.
	/// </summary>
	private void ShowTournamentResultsScreen()
	{
		SlotMachine.instance.OnEndOfSpinSequenceDone -= ShowTournamentResultsScreen;
		UiManager.instance.ShowTournamentResultsScreen(null);
	}

	/// <summary>
	/// While the flag is set, TournamentScoreResponse ignores normal leaderboard replies until the
	/// final reply clears it.
	/// </summary>
	public void PostFinalScore()
	{
		_awaitingFinalResponse = true;
		PostTournamentScore(true);
		// Check for tournament gifts if this is the last tournament and it expires
		_checkTournamentEndForGiftsTime = Time.time + 10f;
	}

	public bool TournamentForThemeExists(string theme)
	{
		return GetTournamentForTheme(theme) != null;
	}

	/// <summary>
	/// Retrieves a Tournament that contains the current theme.
	/// </summary>
	public Tournament GetTournamentForTheme(string theme)
	{
		if(_tournaments == null || _tournaments.Length == 0)
		{
			return null;
		}

		for(int i = 0; i < _tournaments.Length; ++i)
		{
			var item = _tournaments[i];
			// The first tournament in list order wins, matched either on the exact theme name or
			// on the lowercased theme in its supported ids.
			if(theme.Equals(item.theme))
			{
				return item ;
			}

			else if (item.supportedThemeIds.ContainsKey(theme.ToLower()))
			{
				return item;
			}
		}
		return null;
	}

	public Tournament TryGetProgressiveTournament(string theme, bool includeLiteProgressives = false)
	{
		if(_tournaments == null || _tournaments.Length == 0)
		{
			return null;
		}

		for(int i = 0; i < _tournaments.Length; ++i)
		{
			var item = _tournaments[i];
			// The lite flag has to match exactly: false returns only full progressives and true
			// only lite ones.
			if (item.IsLiteProgressive() == includeLiteProgressives
				&& item.supportedThemeIds != null
				&& item.supportedThemeIds.ContainsKey(theme.ToLower())
				&& item.IsProgressiveTournament())
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Seconds until the soonest tracked end time, negative once it has passed; -1 when nothing is
	/// tracked.
	/// </summary>
	public int SecondsUntilNotif()
	{
		if(_keyToEndTime == null || _keyToEndTime.Count == 0)
		{
			return -1;
		}

		DateTime firstDate = DateTime.MinValue;

		foreach(KeyValuePair<string, DateTime> pair in _keyToEndTime)
		{
			if(firstDate == DateTime.MinValue || pair.Value < firstDate)
			{
				firstDate = pair.Value;
			}
		}

		int seconds = (int)firstDate.Subtract(DateTime.Now).TotalSeconds;

		return seconds;
	}

	/// <summary>
	/// Try to read the type of tournament from the Key on this way:
	/// test:ios:0001=Normal tourney
	/// test:ios:0001-pj-xx=Progressive
	/// @param tourneyKey
	/// </summary>
	/// <returns>Type Of Tournament or null</returns>
	internal static string GetTournamentTypeForKey(string tourneyKey){
		if(tourneyKey.IsEmpty())
		{
			return null;
		}

		// Any key containing "-pj-" is treated as progressive; every other non-empty key is a
		// normal tournament.
		if(tourneyKey.Contains("-pj-"))
		{
			return "progressive";
		}
		else
		{
		return "tournament";
		}
	}
	#endregion

	#region getters


	/// <summary>
	/// The same guid lands on the same sprite within a run, at index |hash| mod count; example:
	/// hash -7 with 3 sprites gives index 1.
	/// </summary>
	public Sprite GetGuestSprite(string guid){

		if (_tournamentIcons == null){
			return null;
		}

		Sprite[] sprites = GetGuestSprites();

		int countSprites= sprites.Length;
		if (countSprites > 0) {
			int index = Math.Abs(guid.GetHashCode()) % countSprites;
			return sprites [index];
		}

		return null;
	}

	/// <summary>
	/// Inside a slot machine with a theme, that theme's tournament symbols are used; otherwise the
	/// shared icon set loaded in Init is used.
	/// </summary>
	private	Sprite[] GetGuestSprites() {

		if (UiManager.instance.InSlotMachine) {

			SlotMachineThemeConfig theme	= SlotMachine.instance._themeConfig;
			if (theme != null) {

				var sprites = theme._tournamentSymbols;
				return sprites;
			}
		}

		return _tournamentIcons._tournamentGuestSprites;
	}
		
	/// <summary>
	/// Picks uniformly from the shared guest sprites; the upper bound of Random.Range for ints is
	/// exclusive, so every index is valid.
	/// </summary>
	public Sprite GetRandomGuestSprite(){

		if (_tournamentIcons == null){
			return null;
		}

		var icons = _tournamentIcons;
		if (icons != null && icons._tournamentGuestSprites != null && icons._tournamentGuestSprites.Length > 0) {
			return icons._tournamentGuestSprites[UnityEngine.Random.Range (0, icons._tournamentGuestSprites.Length)];
		} else {
			ZENLANIX.Debug.LogError("Error finding Tournament Guest Sprite");
			return null;
		}
	}

	public Sprite GetDiamondSprite(bool big){

		if (_tournamentIcons != null){
			// Chooses the big or small diamond sprite from the loaded icons.
			return big ? _tournamentIcons._tournamentDiamondBig : _tournamentIcons._tournamentDiamondSmall;
		}

		return null;
	}

	#endregion
}
