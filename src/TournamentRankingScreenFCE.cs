/*
 * Window that lists leaderboard rows in two sections: the first _numTopSlots entries under a TOP
 * PRIZES title, and the next _numAllSlots entries under ALL PRIZES. Data comes from SetData before
 * showing. When none was set, a coroutine waits for TournamentDataManager to load the ranks.
 * Hiding clears those shared ranks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TournamentRankingScreenFCE : WindowV2
{
    public static TournamentRankingScreenFCE instance;

    public RectTransform _contentPanel;
    public TextBoxProxy _titleSlot;
    public TournamentRankSlot _rankSlot;
    public GameObject _divider;

    [HideInInspector]
    public List<TournamentRankSlot> _topSlots;
    [HideInInspector]
    public List<TournamentRankSlot> _allSlots;
    public LeaderboardRank[] _playerData;
    public int _numTopSlots;
    public int _numAllSlots;

    protected override void OnBeforeShow()
    {
        // The static instance and fresh slot lists are set each time the window is shown.
        instance = this;
        _topSlots = new List<TournamentRankSlot>();
        _allSlots = new List<TournamentRankSlot>();
    }

    protected override void OnAfterShow()
    {
        if (_playerData == null)
        {
            StartCoroutine(SetDataCor());
        }
        else
        {
            Initialize();
        }
    }

    void Initialize()
    {
        if (_playerData == null || _playerData.Length == 0)
        {
            ZENLANIX.Debug.LogError("NO LEADERBOARD RANKING DATA IN TOURNAMENT RANKING SCREEN!");
            return;
        }

        CreateTitleSlot("TOP PRIZES");
        // Each section stops early when the data runs out. The last index of a section gets no
        // divider, so with _numTopSlots of 3, dividers follow rows 0 and 1 only.
        for (int i = 0, numForTop = _numTopSlots; i < numForTop; i++)
        {
            if (i < _playerData.Length)
            {
                _topSlots.Add(CreateSlot(_playerData[i], i < (numForTop - 1)));
            }
        }

        CreateTitleSlot("ALL PRIZES");
        // Starts where the top section ended, so no entry is listed twice; with 3 top and 10 all
        // slots, indices 3 to 12 are used.
        for (int i = _numTopSlots, numForAll = (_numAllSlots + _numTopSlots); i < numForAll; i++)
        {
            if (i < _playerData.Length)
            {
                _allSlots.Add(CreateSlot(_playerData[i], i < numForAll - 1));
            }
        }
    }

    public void SetData(LeaderboardRank[] ranks)
    {
	_playerData = ranks;
    }

    IEnumerator SetDataCor()
    {
        // Checks once per frame until the ranks are loaded.
        while (TournamentDataManager.instance._leaderboardRanks == null)
        {
            yield return 1;
        }

        SetData(TournamentDataManager.instance._leaderboardRanks);
        Initialize();
    }

    TournamentRankSlot CreateSlot(LeaderboardRank data, bool divider)
    {
        var slot = Instantiate(_rankSlot);
        slot.SetData(data);
        // Passing false keeps the prefab's local layout under the content panel.
        slot.transform.SetParent(_contentPanel.transform, false);
        if (divider == true)
        {
            GameObject divider_clone = Instantiate(_divider);
	        divider_clone.transform.SetParent(_contentPanel.transform);
            divider_clone.SetActive(true);
        }
        return slot;
    }

    void CreateTitleSlot(string title)
    {
        var slot = Instantiate(_titleSlot);
        slot.text = title;
        slot.transform.SetParent(_contentPanel.transform, false);
    }

    protected override void OnBeforeHide()
    {
	    // Clearing the shared ranks makes a later SetDataCor wait for TournamentDataManager to
	    // load them again.
	    TournamentDataManager.instance._leaderboardRanks = null;
    }
}
