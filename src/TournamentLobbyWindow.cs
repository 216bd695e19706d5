/*
 * Fills a leaderboard window from TournamentDataManager while it is open. OnBeforeShow subscribes
 * to TournamentListUpdated and runs the handler once. The handler keeps one
 * TournamentLobbyWindowSlot per theme and fills the player's points, name, rank, avatar and top
 * rows from the leaderboard tournament. OnBeforeHide unsubscribes and queues EnterTheme, so a
 * theme stored in _enterTheme opens only after the window queue has emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FC;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TournamentLobbyWindow : WindowV2
{
    public Image _guestImage;
    public RawImage _fbImage;

    public TextBoxProxy _playerLeaderboardPoints;
    public TextBoxProxy _playerName;
    public TextBoxProxy _playerRank;

    public RectTransform _slotRoot;
    public TournamentLobbyWindowSlot _tournamentSlotPrefab;
    public TournamentRankSlot[] _rows;
    public CountdownTimer _leaderboardTimer;

    /// <summary>
    /// Keyed by Tournament.theme, so two tournaments with the same theme share one slot and the
    /// later Fill wins.
    /// </summary>
    public Dictionary<string, TournamentLobbyWindowSlot> _slots;

    private TournamentDataManager _tdm;

    /// <summary>
    /// Read by EnterTheme after the window closes; null or empty leaves the lobby as it is.
    /// </summary>
    [HideInInspector]
    public string _enterTheme = null;

    protected override void OnBeforeShow()
    {
        _tdm = TournamentDataManager.instance;
        _tdm.TournamentListUpdated += OnTournamentListUpdated;

        _slots = new Dictionary<string, TournamentLobbyWindowSlot>();
        OnTournamentListUpdated(_tdm._tournaments);

        // Starts transparent; OnAfterShow fades it to 1 over 0.35 s.
        _rootCg.alpha = 0;
    }

    private void OnTournamentListUpdated(Tournament[] tournaments)
    {
        TournamentDataManager.instance._needTournamentsRefresh = true;

        // Every existing theme starts as a removal candidate and is struck off when the new list
        // still has it, so only leftover slots are destroyed after the loop.
        List<string> destroyCandidates = _slots.Keys.ToList();
        for (int i = 0; i < tournaments.Length; i++)
        {
            Tournament t = tournaments[i];

            // Skip versions we don't support yet.
            if (t.IsProgressiveTournament() || t.IsLiteProgressive()) 
            {
                continue;
            }

            if (!_slots.ContainsKey(t.theme))
            {
                TournamentLobbyWindowSlot newSlot = Instantiate(_tournamentSlotPrefab);
                newSlot.Init(this);
                newSlot.transform.SetParent(_slotRoot);

                _slots.Add(t.theme, newSlot);
            }

            TournamentLobbyWindowSlot updateSlot = _slots[t.theme];
            updateSlot.Fill(t);
            if (destroyCandidates.Contains(t.theme))
            {
                destroyCandidates.Remove(t.theme);
            }

        }

        for (int i = 0; i < destroyCandidates.Count; i++)
        {
            string theme = destroyCandidates[i];
            Destroy(_slots[theme].gameObject);
            _slots.Remove(theme);
        }

        Tournament leaderboard = TournamentDataManager.instance._leaderboardTournament;
        if (leaderboard != null)
        {
            double playerScore = leaderboard.yourLeaderboardScore;
            // N0 formats with group separators and no decimals for the current culture.
            _playerLeaderboardPoints.text = playerScore.ToString("N0");

            string guid = DataPersister.instance._data.guid;
            _playerName.text = TournamentDataManagerModel.GetGuestName(guid);
            // yourRank is 0-based, so 0 shows as #1; a player with rank 0 and score 0 keeps the
            // previous rank text.
            if (leaderboard.yourRank > 0 || leaderboard.yourLeaderboardScore > 0d)
            {
                _playerRank.text = "#" + (leaderboard.yourRank + 1).ToString("N0");
            }

            string fbId = DataPersister.instance._FacebookUserId;
            if (!string.IsNullOrEmpty(fbId))
            {
                _guestImage.gameObject.SetActive(false);
                _fbImage.gameObject.SetActive(true);

                FCQuadSpriteDownload fsd = _fbImage.GetComponent<FCQuadSpriteDownload>();
                if (fsd == null)
                {
                    fsd = _fbImage.gameObject.AddComponent<FCQuadSpriteDownload>();
                    fsd._image = _fbImage;
                }

                fsd.DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(fbId, true));
                // Facebook players show their first name in place of the guest name set above.
                _playerName.text = DataPersister.instance._FirstName;
            }
            else
            {
                _guestImage.sprite = TournamentDataManager.instance.GetGuestSprite(guid);
                _guestImage.gameObject.SetActive(_guestImage.sprite != null);
                _fbImage.gameObject.SetActive(false);
            }

            LeaderboardRank[] topRanks = leaderboard.topRanks;
            if (topRanks != null)
            {
                for (int i = 0; i < topRanks.Length; i++)
                {
                    LeaderboardRank rank = topRanks[i];
                    // The first entry with the player's guid and a lower score than playerScore is
                    // given playerScore, and the list is re-sorted by score descending.
                    if (rank.g == guid && rank.s < playerScore)
                    {
                        rank.s = playerScore;
                        topRanks = topRanks.OrderByDescending(r => r.s).ToArray();

                        break;
                    }
                }

                // Only as many rows as both arrays allow are filled; rows past that keep whatever
                // they showed before.
                for (int i = 0; i < Math.Min(_rows.Length, topRanks.Length); i++)
                {
                    _rows[i].SetData(topRanks[i]);
                }
            }

            _leaderboardTimer.StartTimer(leaderboard.startTime, leaderboard.endTime, null);
        }
    }

    protected override void OnAfterShow()
    {
        base.OnAfterShow();
        _rootCg.DOFade(1, 0.35f);
    }

    protected override void OnBeforeHide()
    {
        base.OnBeforeHide();

        if (_tdm != null)
        {
            _tdm.TournamentListUpdated -= OnTournamentListUpdated;
        }

        // Registering here defers entering a theme until this window and any queued windows have
        // closed.
        WindowManager.instance._onWindowCloseAndQueueEmpty += EnterTheme;
    }

    private void EnterTheme()
    {
        // Unsubscribes first, so it runs once per hide.
        WindowManager.instance._onWindowCloseAndQueueEmpty -= EnterTheme;
        if (_enterTheme.IsNotEmpty())
        {
            // With a lobby map, that theme's slot machine selection is shown; otherwise the lobby
            // selects the theme directly.
            UILobby.instance._tryEnterTournament = _enterTheme;
            if (UILobbyMap.instance != null)
            {
                UILobbyMap.instance.ShowSlotMachineSelection(-1, false, _enterTheme, true);
            }
            else if (_enterTheme.IsNotEmpty())
            {
                UILobby.instance.SelectTheme(_enterTheme, true);
            }
        }
    }
}
