/*
 * Accumulates a slot theme's progressive-tournament score from spins and posts it to the
 * tournament server, keeping the local prize pool and tournament key in step with the server's
 * answers. Init looks up the theme's tournament and hooks OnEndOfSpin. Each paid spin then adds to
 * _pendingScore. A post starts when the spin-count threshold is reached, or from Update when the
 * time threshold passes. PostScore hands a copy of the pending score to the PostScoreCor coroutine
 * and clears the pending one, and _postingScore keeps at most one request in flight. A failed post
 * folds its score back into _pendingScore, so it is sent with the next one.
 */
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;


public class ProgressiveLite : CustomMechanics
{    
    /// <summary>
    /// Spin-count gap between posts; UpdateNextPostScoreTime adds it to the persisted spin count.
    /// </summary>
    public int _spinsBetweenScorePosts;
    /// <summary>
    /// Gap in seconds between time-triggered posts, measured against Time.time.
    /// </summary>
    public int _minSecondsBetweenScorePosts;

    /// <summary>
    /// Set from the tournament lookup, or to NO_TOURNEY_PRIZE_POOL when none is found, then
    /// replaced by each successful post response.
    /// </summary>
    public ObscuredULong _prizePool;
    /// <summary>
    /// Copy of _prizePool taken when a spin result carries the DP_JACKPOT flag.
    /// </summary>
    public ObscuredULong _prizePoolWinnings;

    /// <summary>
    /// Null or empty until a tournament is found. PostScore retries the lookup while it is empty,
    /// and a server response can replace it.
    /// </summary>
    public string _tourneyKey { get; private set; }

    string _themeID;

    public static double PRIZEPOOL_MOD = 1000;


    /// <summary>
    /// Post when the persisted spin count reaches this value.
    /// </summary>
    int _nextScoreUpdateSpinsCount;
    /// <summary>
    /// Post from Update once Time.time reaches this value; zeroing it forces an early retry.
    /// </summary>
    float _nextScoreUpdateTime;
    /// <summary>
    /// Score gathered since the last post started; a failed post adds its values back into it.
    /// </summary>
    Score _pendingScore;
    /// <summary>
    /// True while PostScoreCor waits on a request. While it is set, PostScore only reschedules.
    /// </summary>
    bool _postingScore;
    public const ulong NO_TOURNEY_PRIZE_POOL = 1000000;

    /// <summary>
    /// Order matters here: _themeID must be set before the tournament lookup. The end-of-spin
    /// handler hooked here is removed in Unload.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        _pendingScore = new Score();
        _themeID = _model._themeConfig._id;
        FindTournamentForTheme();        
        _model.OnEndOfSpin += OnEndOfSpin;
        // Arms both thresholds from now, so the first post waits a full spin gap or time gap.
        UpdateNextPostScoreTime();
    }

    void FindTournamentForTheme()
    {
        var progressiveTournament = TournamentDataManager.instance.TryGetProgressiveTournament(_themeID, true);
        if (progressiveTournament != null)
        {
            _prizePool = progressiveTournament.prizePool;
            _tourneyKey = progressiveTournament.key;
            if (JackpotCounterManager.instance != null)
            {                
                // Pushes the found pool to the jackpot display under this tournament key, but only
                // when that display exists.
                JackpotCounterManager.instance.UpdatePrizePool(_tourneyKey, _prizePool, _themeID);
            }            
            ZENLANIX.Debug.Log("ProgressiveLite.FindTournamentForTheme: tourney=" + _tourneyKey + " pp=" + _prizePool.ToString("N0"));
        }
        else
        {
            ZENLANIX.Debug.Log("ProgressiveLite.FindTournamentForTheme: failed, couldn't find tournament for theme " + _themeID);
            // _prizePool still gets a fixed value, but _tourneyKey stays unset, so PostScore will
            // look again.
            _prizePool = NO_TOURNEY_PRIZE_POOL;
            // The warning event is uploaded only when the persisted shady flag is false.
            if (!DataPersister.instance._data.shady)
            {
                TrackingEvent evt = new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.warning);
                evt.sub1 = TrackingEventSub1.error;
                evt.sub3 = "progressive-lite";
                evt.txt_val = "tourney not found";
                evt.success = false;
                evt.cnt = 1;
                TrackingEngine.UploadEvent(evt, true);
            }
        }
    }

    public override void Unload()
    {
        base.Unload();
        _model.OnEndOfSpin -= OnEndOfSpin;
    }

    void OnEndOfSpin()
    {
        // Simulated spins add nothing and never trigger a post.
        if (SlotMachine.instance._gameplaySimulator)
            return;
        
        // Each paid spin adds a fixed 1000 to the score and its bet to the bet total. Other spin
        // types add nothing here, but they can still count a jackpot or trigger a post below.
        if (_model._currentSpinResultSummary._spinType == SlotMachineModel.SpinType.Paid)
        {
            _pendingScore._score += (ObscuredInt)1000;
            _pendingScore._bets += (double)_model._lastBetAmount;
            if (!SlotMachine.instance._simulatorAnyRunning)
                ZENLANIX.Debug.Log("ProgressiveLite.OnEndOfSpin: added to score. new score: " + _pendingScore);
        }

        if (_model._currentSpinResultSummary.GetMechanicData<bool>("DP_JACKPOT"))
        {
            _pendingScore._jp += 1;
            // Records the pool value at the moment of the jackpot hit.
            _prizePoolWinnings = _prizePool;
            JackpotCounterManager.instance._showingWin = true;
        }

        // Example: a threshold set at 50 spins with a gap of 10 is 60, so the spin that brings
        // numSpins to 60 starts a post.
        if (DataPersister.instance._data.numSpins >= _nextScoreUpdateSpinsCount)
            PostScore();
    }

    void Update()
    {
        // Checks run only on every tenth frame and need a tournament key. With no tournament, only
        // the spin-count path in OnEndOfSpin retries the lookup.
        if (Time.frameCount % 10 == 0 && Time.time >= _nextScoreUpdateTime && _tourneyKey.IsNotEmpty())
        {
            PostScore();
        }
    }

    void UpdateNextPostScoreTime()
    {
        _nextScoreUpdateTime = Time.time + _minSecondsBetweenScorePosts;
        _nextScoreUpdateSpinsCount = DataPersister.instance._data.numSpins + _spinsBetweenScorePosts;
    }

    /// <summary>
    /// Runs even when the pending score is all zero; the response still refreshes the prize pool
    /// and key.
    /// </summary>
    void PostScore()
    {
        if (_tourneyKey.IsEmpty())
        {
            FindTournamentForTheme();
            if (_tourneyKey.IsEmpty())
                return;
        }

        if (_postingScore)
        {
            // A post is already running. Zeroing the time threshold makes a following tenth-frame
            // Update try again, and the pending score keeps growing meanwhile.
            _nextScoreUpdateTime = 0;
            return;
        }

        _postingScore = true;

        // Rescheduled before the request starts, so both thresholds count from when this post
        // began.
        UpdateNextPostScoreTime();

        // Score is a struct, so the coroutine receives a copy, and the reset below doesn't alter
        // what gets sent.
        StartCoroutine(PostScoreCor(_pendingScore));

        // reset pending score since we are creating a new one and really just need the last one to complete
        _pendingScore.Reset();
    }

    /// <summary>
    /// Running totals for one post: score points, summed bets and jackpot count. ToString leaves
    /// out the jackpot count.
    /// </summary>
    struct Score
    {
        public ObscuredInt _score;
        public ObscuredDouble _bets;
        public ObscuredInt _jp;

        public void Reset()
        {
            _score = 0;
            _bets = 0;
            _jp = 0;
        }

        public override string ToString()
        {
            return "score=" + _score.ToString("N0") + " bets=" + _bets.ToString("N0");
        }
    }

    /// <summary>
    /// Sends one score to the tournament endpoint, then either applies the response or returns the
    /// score to _pendingScore.
    /// </summary>
    IEnumerator PostScoreCor(Score score)
    {
        if (_pendingScore._score > 0)
            ZENLANIX.Debug.Log("ProgressiveLite.PostScoreCor: score: " + _pendingScore);

        var themeId = GameGenieHelper.RestoreTournamentTheme(_themeID);
        var tourneyKey = GameGenieHelper.RestoreTournamentTheme(_tourneyKey);

        // rid is a random request id. The response must validate against it before any of its
        // values are used.
        var ls = new LeaderboardScore
        {
            t = themeId,
            b = score._bets,
            d = HelperMethods.DeviceId,
            g = DataPersister.instance._data.guid,
            j = score._jp,
            k = tourneyKey,
            m = "sga",
            s = score._score,
            v = 146,
            rid = UnityEngine.Random.Range(int.MinValue, int.MaxValue)
        };

        // Called after every field is set; ls.hash is sent below as the hash form field.
        ls.SetHash();

        WWWForm form = new WWWForm();
        form.AddField("t", ls.t);
        // Doubles use the round-trip format, so the server receives the exact value.
        form.AddField("b", ls.b.ToString("r"));
        form.AddField("d", ls.d);
        form.AddField("g", ls.g);
        form.AddField("j", ls.j.ToString());
        form.AddField("k", ls.k);
        form.AddField("m", ls.m);
        form.AddField("s", ls.s.ToString("r"));
        form.AddField("v", ls.v.ToString());
        form.AddField("rid", ls.rid.ToString());
        form.AddField("hash", ls.hash);
        
        WWW post = new WWW(RemoteSaves.TOURNAMENTS_URL + "/PostProgressiveScore", form);
        // Suspends until the request completes; the rest runs on a later frame.
        yield return post;

        string error = null;

        // error?
        if (post.error.IsNotEmpty())
        {
            error = post.error;
        }
        else if ( post.text.IsEmpty() )
        {
            error = "empty response";
        }
        else
        {
            var response = post.text;
            
            var postTourneyResponse = HelperMethods.ParseJson<ProgressiveTournamentResponse>( response );
            // A response that doesn't validate against this request's rid counts as a failure and
            // changes nothing.
            if ( postTourneyResponse.ValidateMessage( ls.rid ) == false )
                error = "validate failed";
            else
            {
                error = null;
                // Cleared here on success and below on failure, so PostScore can start the next post.
                _postingScore = false;
                ZENLANIX.Debug.Log("ProgressiveLite.PostScoreCor: done! newPp=" + postTourneyResponse.p.ToString("N0"));                
                // The server value replaces the local pool outright.
                _prizePool = postTourneyResponse.p;

                // if a new tourney was created, we need to change the key!
                if ( postTourneyResponse.k.IsNotEmpty() )
                {
                    ZENLANIX.Debug.Log("ProgressiveLite.PostScoreCor: changed tourney key! " + postTourneyResponse.k);
                    // Later posts and the display update just below use the new key.
                    _tourneyKey = postTourneyResponse.k;
                }

                if (JackpotCounterManager.instance != null)
                {
                    JackpotCounterManager.instance.UpdatePrizePool(_tourneyKey, _prizePool, themeId);
                }
            }
        }

        // On any failure the score is returned to the pending score and sent with the next post.
        if (error.IsNotEmpty())
        {
            _pendingScore._score += score._score;
            _pendingScore._bets += (double)score._bets;
            _pendingScore._jp += score._jp;
            _postingScore = false;
        }
    }
}
