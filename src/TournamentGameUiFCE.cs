/*
 * Drives the in-game tournament sidebar on a slot machine. At start it decides whether to show the
 * tournament panel, hide it, or register a progressive jackpot counter. Leaderboard responses are
 * held in _cachedResponse until UpdateUi applies them to the ranking section, player count, prize
 * pool and countdown, then clears them. The _firstUpdate flag makes the first response after start
 * or reset refresh the UI at once. Bet changes switch between the gem points area and the
 * tournament info area. When the countdown finishes, or EndTournament is called, the sidebar
 * resets and the panel hides.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using TMPro;

public class TournamentGameUiFCE : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// The {0:N0} placeholder formats the minimum bet with the current culture's group separators.
    /// This text is the same as BET_TO_JOIN_TEXT, so both overlay branches show the same message.
    /// </summary>
    public const string BET_TO_GAIN_RANK_TEXT = "Bet {0:N0} or higher to qualify for TOURNAMENT BONUSES!";
    public const string BET_TO_JOIN_TEXT = "Bet {0:N0} or higher to qualify for TOURNAMENT BONUSES!";
    public const string LEVEL_TO_JOIN_TEXT = "Reach level {0} to qualify for TOURNAMENT BONUSES!";
    public const string WAITING_FOR_TOURNAMENT = "No TOURNAMENT currently active on this machine.";
    #endregion

    #region Public Vars

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; EndTournament reaches the sidebar only through this
    /// field.
    /// </summary>
    public static TournamentGameUiFCE instance;

    public TournamentGameUiRankingSection _rankingSection;
    public RectTransform _tournamentParent;
    public GameObject _tournamentPanel;
    public TextBoxProxy _tournamentPlayers;
    public TextBoxProxy _tournamentPrizePool;
    public CountdownTimer _tournamentTime;

    public GameObject _progressivePanel;
    public JackpotCounter _progressiveCounter;

    public Vector2 _activeReelsOffset;
    Vector3 _originalReelPos;
    public bool _movedReels {get; private set;}

    public GameObject _tournamentInfoArea;
    public GameObject _gemInfoArea;
    public TextBoxProxy _spinText;
    public TextBoxProxy _bonusText;
    public TextBoxProxy _bigWinText;
    /// <summary>
    /// Written with Time.time each time SetGemAreaEnabled switches areas.
    /// </summary>
    float _lastInfoToggle = 0;
    public PrizePoolSlideout _prizePoolSlideout;
    
    public CanvasGroup _slotsGroup;
    public Transform _overlay;
    public TextBoxProxy _overlayText;

    public CanvasGroup _extraTimerRoot;
    public TextBoxProxy _extraTimerText;

    #endregion
    
    /// <summary>
    /// Static entry point for other code; it does nothing when no sidebar instance exists.
    /// </summary>
    public static void EndTournament() {
        if (instance != null) {
            instance.ResetUI();
        }
    }

    private void ResetUI() {
        // Clearing the flag makes the next CacheResponse refresh the UI even when updateUi is
        // false.
        _firstUpdate = false;

        // Dropping the cached response stops a leaderboard from the ended tournament being applied
        // by a later UpdateUi.
        _cachedResponse = null;

        // The prize pool text is optional in the layout and is null-checked here and in UpdateUi;
        // the player count text is not.
        if ( _tournamentPrizePool != null )
            _tournamentPrizePool.text = "0";
        _tournamentPlayers.text = "0";

        _tournamentTime.Reset();
        _rankingSection.ResetUi();
        
        HideTournamentInformationSection();
    }

    #region Unity Methods

    //=======================================================
    // Unity Methods
    //=======================================================
    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;

        // These unsubscriptions undo the ones made in Start, so the timer and slot machine stop
        // calling into a destroyed component.
        _tournamentTime._onTimerTick -= OnTimerTick;

        SlotMachine.instance.OnBeforeDisable -= OnSlotMachineDisable;
        SlotMachine.instance.OnBetChange -= OnBetButtonPressed;
    }

    void OnSlotMachineDisable()
    {
        // Deactivates the sidebar just before the slot machine itself is disabled.
        gameObject.SetActive(false);
    }

    void Start()
    {
        SlotMachine.instance.OnBeforeDisable += OnSlotMachineDisable;
        // A bet change shows the gem area with the new bet's points, or the tournament info.
        SlotMachine.instance.OnBetChange += OnBetButtonPressed;

        _tdm = TournamentDataManager.instance;

        _tournamentTime._onTimerTick += OnTimerTick;

        _firstUpdate = false;

        _prizePoolSlideout.HideImmediate();

        // This runs before the progressive and eligibility checks below, so they read whatever
        // tournament state it leaves.
        TournamentDataManager.instance.PotentiallyStartTournament();
        if (!TournamentDataManager.instance.ProgressiveTournamentActive())
        {
            // For a non-progressive tournament the panel is shown only when tuning data is loaded
            // and the player may play. Bet amounts are then rebuilt and index 0 is selected before
            // the identity screen check.
            if (TuningDataManager._data != null && TournamentDataManager.instance.CanPlayInTournament())
            {
                if (TuningDataManager._data.showTourneyBetInterstitial)
                {
                    UiManager.instance.ShowTournamentBetDialog();
                }
                ShowTournamentInformationSection();

                SlotMachine.instance._model.UpdateBetAmounts();
                SlotMachine.instance.ChangeBetIndex(0);

                TournamentDataManager.instance.PotentiallyShowFacebookIdentityScreen();
            }
            else
            {
                HideTournamentInformationSection();
            }
        } else
        {
            // In a progressive tournament the regular panel stays hidden. The jackpot counter is
            // registered under the tournament key instead.
            HideTournamentInformationSection();
            if (_progressiveCounter != null)
            {
                JackpotCounterManager.instance.SetCounter(TournamentDataManager._data.key, _progressiveCounter, -1);
            }
        }
    }

    void OnTimerTick(System.TimeSpan timeLeft)
    {
        // The banner shows only while 1 to 30 seconds remain, both ends included. For example,
        // 12.7 seconds left passes the check and shows "12s Left!". At 0.5 or 45 seconds left the
        // banner is hidden.
        double remainingSeconds = timeLeft.TotalSeconds;
        if (remainingSeconds >= 1 && remainingSeconds <= 30)
        {
            _extraTimerText.text = string.Format("{0:N0}s Left!", timeLeft.Seconds);

            // The 0.3 second fade runs only on the tick that first activates the banner; later
            // ticks only change its text.
            if (!_extraTimerRoot.gameObject.activeSelf)
            {
                _extraTimerRoot.alpha = 0;
                _extraTimerRoot.gameObject.SetActive(true);
                _extraTimerRoot.DOFade(1, 0.3f);
            }
        } else if (_extraTimerRoot.gameObject.activeSelf)
        {
            _extraTimerRoot.gameObject.SetActive(false);
        }
    }
    #endregion
    
    #region Public Methods

    //=======================================================
    // Public Methods
    //=======================================================
    public void OnBetButtonPressed()
    {
        // The gem area appears when the tournament manager reports Guam-style points. Otherwise,
        // including when there is no manager, the tournament info area is shown.
        SetGemAreaEnabled(ValidGuamBet());
    }

    bool ValidGuamBet()
    {
        TournamentDataManager tdm = TournamentDataManager.instance;
        return tdm != null && tdm.GuamStyleTournamentPoints();
    }

    public void ShowTournamentInformationSection()
    {
        if (_tournamentPanel != null)
        {
            _tournamentPanel.SetActive(true);
            // Showing or hiding the panel always collapses the prize pool slideout.
            _prizePoolSlideout.Hide();
        }
    }

    public void HideTournamentInformationSection()
    {
        if (_tournamentPanel != null)
        {
            _tournamentPanel.SetActive(false);
            _prizePoolSlideout.Hide();
        }
    }

    /// <summary>
    /// Assigned in Start; until then UpdateSidebarOverlay returns without doing anything.
    /// </summary>
    TournamentDataManager _tdm;
    public void UpdateSidebarOverlay()
    {
        if (_tdm == null)
        {
            return;
        }

        // With no active tournament, the overlay stays visible with empty text while the parent is
        // hidden. When the player is eligible and betting, the overlay is hidden. When eligible
        // but not betting, it shows the minimum bet message. When not eligible, it shows the lock
        // level message and the loading slot is hidden.
        bool overlayVisible = true;
        string overlayText = string.Empty;
        if (_tdm.TournamentActive(false))
        {
            _tournamentParent.gameObject.SetActive(true);
            if (_tdm.CanPlayInTournament(false))
            {
                if (_tdm.IsBettingInTournament(false))
                {
                    overlayVisible = false;
                }
                else
                {
                    if (_tdm.HasBetInTournament())
                    {
                        overlayText = string.Format(BET_TO_GAIN_RANK_TEXT, _tdm.GetMinBetAmount());
                    }
                    else
                    {
                        overlayText = string.Format(BET_TO_JOIN_TEXT, _tdm.GetMinBetAmount());
                    }
                }
            }
            else
            {
                _rankingSection._loadingSlot.gameObject.SetActive(false);
                overlayText = string.Format(LEVEL_TO_JOIN_TEXT, TournamentDataManager._data.GetLockLevel());
            }
        }
        else
        {
            _tournamentParent.gameObject.SetActive(false);
        }

        UpdateSidebarOverlay(overlayVisible, overlayText);
    }

    public void SetGemAreaEnabled(bool enabled)
    {
        if (enabled)
        {
            // Gem point texts are filled before the area becomes visible, so it never shows values
            // from the previous bet.
            SetBonusGemData();
        }
        // The two areas are mutually exclusive: exactly one is active after this call.
        _tournamentInfoArea.SetActive(!enabled);
        _gemInfoArea.SetActive(enabled);

        _lastInfoToggle = Time.time;
    }

    public void SetBonusGemData()
    {
        double betAmount = SlotMachine.instance._model.GetBetAmount();

        // All three values come from the current bet. N0 formatting rounds them to whole numbers,
        // so 1234.6 shows as "1,235".
        double spinPoints = TournamentDataManagerModel.GetNormalPointsForBet(betAmount);
        double bonusPoints = TournamentDataManagerModel.GetBonusReelPointsForBet(betAmount);
        double bigWinPoints = TournamentDataManagerModel.GetBigWinPointsForBet(betAmount);

        _spinText.text = spinPoints.ToString("N0");
        _bonusText.text = bonusPoints.ToString("N0");
        _bigWinText.text = bigWinPoints.ToString("N0");
    }

    public LeaderboardResponse _cachedResponse; // response from service request
    public void CacheResponse(LeaderboardResponse response, bool updateUi = false)
    {
        _cachedResponse = response; // cache it for when timer is ready!
        
        // Only the first response after start, reset or timer end refreshes on its own. Later
        // responses stay cached until a caller passes updateUi or calls UpdateUi.
        if (updateUi || !_firstUpdate)
        {
            _firstUpdate = true;
            UpdateUi(true);
        }
    }

    public bool _firstUpdate = false;
    public void UpdateUi(bool force = false)
    {
        // Without force, nothing happens when no response is cached. With force, the tournament
        // fields still refresh from TournamentDataManager._data, and the loading slot appears if
        // the player is eligible.
        if (!force && _cachedResponse == null)
            return;

        if (_cachedResponse != null && _cachedResponse.r != null)
            _rankingSection.UpdateUi(_cachedResponse.r);

        Tournament data = TournamentDataManager._data;
        
        if (data != null && !data.IsProgressiveTournament())
        {
            if (_cachedResponse == null && TournamentDataManager.instance.CanPlayInTournament() )
                _rankingSection._loadingSlot.gameObject.SetActive(true);

            if ( _tournamentPrizePool != null )
                _tournamentPrizePool.text = data.prizePool.ToString("N0");

            // The count is the largest of: own rank plus one, the tournament's player count, the
            // response count c, and every rank r in the response. For example, yourRank 41,
            // numPlayers 30, c 38 and a top r of 45 give 45.
            ulong numPlayers = Math.Max((ulong)(data.yourRank + 1), data.numPlayers);
            if ( _cachedResponse != null )
            {
                numPlayers = Math.Max(numPlayers, _cachedResponse.c);
                for (int i = 0; i < _cachedResponse.r.Count; i++)
                {
                    LeaderboardRank slot = _cachedResponse.r[i];
                    numPlayers = Math.Max(numPlayers, (ulong)slot.r);
                }
            }
            _tournamentPlayers.text = numPlayers.ToString("N0");
            // The countdown restarts from the tournament's start and end times on every update.
            // When it runs out it calls OnTimerFinished.
            _tournamentTime.StartTimer(data.startTime, data.endTime, OnTimerFinished);

            ShowTournamentInformationSection();
        }

        // Each cached response is applied only once; a later unforced UpdateUi with no new
        // response returns early.
        _cachedResponse = null;
    }

    void OnTimerFinished()
    {
        // Clearing the flag lets the first response of the next tournament refresh the sidebar
        // immediately.
        _firstUpdate = false;

        TournamentDataManager.instance.EndTournament(true);
        HideTournamentInformationSection();
    }

    public Transform GetPointsHitTransform()
    {
        return _rankingSection.GetPointsHitTransform();
    }
    #endregion

    public void ConnectedToFacebook(string fbId)
    {
    }

    public void ShowPaytablePage()
    {
        // The paytable layout follows the tournament type: the progressive layout for a
        // progressive tournament, the regular layout otherwise.
        UiManager.instance.ShowPaytable((TournamentDataManager.instance.ProgressiveTournamentActive() ? PaytablePage.Layout.ProgressiveTournament : PaytablePage.Layout.Tournament));
    }

    public void TryShowPaytablePage()
    {
        // The paytable opens only when the player is eligible, including the bet amount check.
        if (TournamentDataManager.instance.CanPlayInTournament(checkBetAmount: true))
        {
            ShowPaytablePage();
        }
    }

    public void UpdateSidebarOverlay(bool visible, string text)
    {
        if (_slotsGroup != null)
        {
            // While the overlay is visible the slot views are dimmed to 30% opacity; otherwise
            // they return to full opacity.
            _slotsGroup.alpha = visible ? 0.3f : 1;
        }

        if (_overlay != null)
        {
            _overlay.gameObject.SetActive(visible);
            _overlayText.text = text;
        }
    }

    #region() Requesting Methods
    // =========================================
    // Requesting Methods
    // =========================================
    public void SetData(LeaderboardResponse response, Tournament data)
    {
        if (data == null)
        {
            FC.Debug.LogError("Null data in TournamentGameUiTopBar.SetData!");
            return;
        }


    }

    void CalculateTournamentEndingPercent()
    {
    }
    #endregion

#region() Updating Methods
    // =========================================
    // Updating Methods
    // =========================================

    public void UpdateTime(DateTime newTime)
    {
        // Forwards the time to the countdown before the ending percent step.
        _tournamentTime.UpdateTime(newTime);
        CalculateTournamentEndingPercent();
    }


    public void UpdatePlayerScore(double score)
    {
        // The ranking section decides whether the score goes to the loading slot or the player's
        // slot, or is dropped during a rank-up animation.
        _rankingSection.UpdatePlayerScore(score);
    }
    #endregion
    public void InfoButtonPressed()
    {
        // Opens or closes the prize pool slideout; showing or hiding the panel also collapses it.
        _prizePoolSlideout.Toggle();
    }
}
