/*
 * Runs the trophy window's three pages: the scrollable list of all trophies, a single trophy with
 * its required cards, and the star chest. OnBeforeShow builds the ordered trophy list and one
 * TrophyPrefab per entry, then scrolls toward an incomplete trophy. The list index is shared by
 * trophy clicks, arrow buttons and swipes to move through the single-trophy page. Page switches
 * toggle the same root objects. The single-trophy page reuses one trophy view and a pool of card
 * tiles across visits. The season prize, timer and star counts are read from CardManagerModel and
 * DataPersister.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectableCardTrophyWindow : WindowV2
{
    /// <summary>
    /// Assigned on every OnBeforeShow, so it refers to the most recently shown window.
    /// </summary>
    public static CollectableCardTrophyWindow instance;

    [Header("Prefabs")]
    public TrophyPrefab _trophyPrefab;
    public CollectableCardPrefab _cardPrefab;
    public Transform _bgVfx;

    [Header("All Trophies Page")]
    public GameObject _allTrophiesRoot;
    public TextBoxProxy _starCount;
    public RectTransform _scrollRect;
    public Transform _trophiesRoot;
    public Transform _bgVfxRoot;
    public TextBoxProxy _seasonPrizeText;
    public GameObject _timerRoot;
    public TextBoxProxy _seasonTimerText;

    [Header("Trophy Page")]
    public GameObject _trophiesPanel;
    public Transform _displayedTrophyRoot;
    public Transform _cardsNeededRoot;
    public GameObject _trophyIncompleteRoot;
    public TextBoxProxy _trophyRewardText;
    public TextBoxProxy _trophyNameText;
    public GameObject _trophyCompleteRoot;
    public GameObject _leftArrow;
    public GameObject _rightArrow;
    /// <summary>
    /// Anchored x for the left arrow, applied only when letterboxing is enabled.
    /// </summary>
    public float _leftArrowSafePos;
    public SwipeListener _swipeListener;

    [Header("Star Chest Page")]
    public GameObject _starChestRoot;
    public ProgressBarControl _progressBar;
    public TextBoxProxy _progressBarText;
    public string _starTextPrefix;
    /// <summary>
    /// Hidden on the star chest page and shown again by the other two pages.
    /// </summary>
    public GameObject[] _starChestPageDisabledObjects;

    private List<TrophyPrefab> _allTrophies;
    /// <summary>
    /// Display order. Its indices are the ones the trophy tiles report on click and that the arrows
    /// step through.
    /// </summary>
    private List<Trophy> _trophyModels;

    private TrophyPrefab _selectedTrophy;
    /// <summary>
    /// Pool of card tiles under _cardsNeededRoot. It grows to the largest required-card count shown
    /// and is never trimmed.
    /// </summary>
    private List<CollectableCardPrefab> _selectedTrophyCards;
    private int _currentShownTrophy;

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();

        instance = this;
        _allTrophiesRoot.SetActive(true);
        _starChestRoot.SetActive(false);
        _trophiesPanel.SetActive(false);

        _allTrophies = new List<TrophyPrefab>();
        // SeasonTrophies holds indices into AllTrophies. Those trophies come first in display
        // order, followed by every other trophy in its original order. For example, four trophies
        // with season list [2,0] display as 2, 0, 1, 3.
        var collectedTrophies = CardManagerModel.SeasonTrophies;
        var allTrophies = CardManagerModel.AllTrophies;
        _trophyModels = new List<Trophy>();
        for (int i = 0, end = collectedTrophies.Count; i < end; i++)
        {
            _trophyModels.Add(allTrophies[collectedTrophies[i]]);
        }
        for (int i = 0, end = allTrophies.Count; i < end; i++)
        {
            if (!collectedTrophies.Contains(i))
            {
                _trophyModels.Add(allTrophies[i]);
            }
        }
        // Stays 0 if no trophy after the first is found incomplete; CenterOnTrophy ignores index
        // 0.
        int firstIncomplete = 0;
        for (int i = 0, end = _trophyModels.Count; i < end; i++)
        {
            var tr = FCUtils.InstantiateAsChild(_trophyPrefab.transform, _trophiesRoot);
            var prefab = tr.GetComponent<TrophyPrefab>();
            var completed = CardManagerModel.IsTrophyCompleted(_trophyModels[i]._number);
            if (!completed && firstIncomplete == 0)
            {
                firstIncomplete = i;
            }
            // i is passed as the display index, which a click hands back to ShowTrophyPage(int).
            prefab.SetTrophy(_trophyModels[i], completed, CardManagerModel.GetTrophyProgress(_trophyModels[i]), i, true, true);
            prefab._onTrophyClick += ShowTrophyPage;
            _allTrophies.Add(prefab);
        }
        _selectedTrophyCards = new List<CollectableCardPrefab>();
        FCUtils.InstantiateAsChild(_bgVfx, _bgVfxRoot, false);

        // The "N0" format adds group separators and no decimals, so 12500 becomes "12,500" under
        // an English culture.
        _seasonPrizeText.text = "<sprite=0> " + CardManagerModel.GetSeasonPrizeAmount().ToString("N0");
        if (CardManagerModel.ShowSeasonEndTimer())
        {
            _timerRoot.SetActive(true);
            string value, modifier;
            HelperMethods.GetTimerText(CardManagerModel.GetTimeRemainingInSeason(), out value, out modifier);
            _seasonTimerText.text = value + " " + modifier;
        }
        else
        {
            _timerRoot.SetActive(false);
        }
        UpdateStarText();

        if (_swipeListener != null)
        {
            _swipeListener.OnSwipe += OnSwipe;
        }
        // Must run after the trophy tiles are instantiated, since it measures their positions.
        CenterOnTrophy(firstIncomplete);

        //Makes arrows visible for aspect ratio wider than allowed safe area
        if (LetterboxWidescreen.IsEnabled)
        {
            _leftArrow.GetComponent<RectTransform>().anchoredPosition = new Vector3(_leftArrowSafePos, _leftArrow.GetComponent<RectTransform>().anchoredPosition.y);
        }
    }

    public void UpdateStarText()
    {
        _starCount.text = _starTextPrefix + DataPersister.instance._data._recycleStarCount + "/" + CardManagerModel.StarChestStarsNeeded;
    }

    public void UpdateTrophyStatus()
    {
        for (int i = 0, end = _allTrophies.Count; i < end; i++)
        {
            _allTrophies[i].UpdateCollectedStatus();
        }
    }

    /// <summary>
    /// Out-of-range indices are ignored, which lets ShowNextTrophy and ShowLastTrophy run at either
    /// end of the list without their own checks.
    /// </summary>
    void ShowTrophyPage(int trophyNumber)
    {
        if (trophyNumber >= 0 && trophyNumber < _trophyModels.Count)
        {
            ShowTrophyPage(_trophyModels[trophyNumber], trophyNumber);
        }
    }

    void ShowTrophyPage(Trophy trophy, int displayIndex)
    {
        _allTrophiesRoot.SetActive(false);
        _starChestRoot.SetActive(false);
        for (int i = 0, end = _starChestPageDisabledObjects.Length; i < end; i++)
        {
            _starChestPageDisabledObjects[i].SetActive(true);
        }
        _trophiesPanel.SetActive(true);

        // The view is created on the first visit and refreshed by SetTrophy on later ones.
        if (_selectedTrophy == null)
        {
            var tr = FCUtils.InstantiateAsChild(_trophyPrefab.transform, _displayedTrophyRoot);
            _selectedTrophy = tr.GetComponent<TrophyPrefab>();
        }
        var completed = CardManagerModel.IsTrophyCompleted(trophy._number);
        _selectedTrophy.SetTrophy(trophy, completed, CardManagerModel.GetTrophyProgress(trophy), 0, false, false);
        _trophyNameText.text = trophy._trophyName;
        if (completed)
        {
            _trophyCompleteRoot.SetActive(true);
            _trophyIncompleteRoot.SetActive(false);
        }
        else
        {
            _trophyCompleteRoot.SetActive(false);
            _trophyIncompleteRoot.SetActive(true);
            _trophyRewardText.text = "<sprite=0> " + trophy._completionReward.ToString("N0");
        }

        var allCards = CardManagerModel.AllCards;
        // For a completed trophy, completed is passed as forceActive, so its cards show their art
        // even if none are owned now.
        for (int i = 0, end = trophy._requiredCards.Count; i < end; i++)
        {
            CollectableCardPrefab prefab;
            if (_selectedTrophyCards.Count <= i)
            {
                var tr = FCUtils.InstantiateAsChild(_cardPrefab.transform, _cardsNeededRoot);
                prefab = tr.GetComponent<CollectableCardPrefab>();
                _selectedTrophyCards.Add(prefab);
            }
            else
            {
                prefab = _selectedTrophyCards[i];
            }

            var cardIndex = trophy._requiredCards[i];
            prefab.Set(allCards[cardIndex], CardManagerModel.GetCardCount(cardIndex), completed, false);
            prefab.gameObject.SetActive(true);
        }
        // Hides leftover pooled tiles when the previous trophy needed more cards than this one.
        for (int i = trophy._requiredCards.Count, end = _selectedTrophyCards.Count; i < end; i++)
        {
            _selectedTrophyCards[i].gameObject.SetActive(false);
        }

        bool showLeft = false;
        bool showRight = false;
        if (displayIndex > 0)
        {
            showLeft = true;
        }
        if (displayIndex < _trophyModels.Count - 1)
        {
            showRight = true;
        }
        _leftArrow.SetActive(showLeft);
        _rightArrow.SetActive(showRight);
        _currentShownTrophy = displayIndex;
    }

    public void ShowAllTrophiesPage()
    {
        _trophiesPanel.SetActive(false);
        _allTrophiesRoot.SetActive(true);
        _starChestRoot.SetActive(false);
        for (int i = 0, end = _starChestPageDisabledObjects.Length; i < end; i++)
        {
            _starChestPageDisabledObjects[i].SetActive(true);
        }
    }

    public void ShowStarChestPage()
    {
        _allTrophiesRoot.SetActive(false);
        _starChestRoot.SetActive(true);
        for (int i = 0, end = _starChestPageDisabledObjects.Length; i < end; i++)
        {
            _starChestPageDisabledObjects[i].SetActive(false);
        }
        var current = DataPersister.instance._data._recycleStarCount;
        // For example, 3 stars of 10 needed fills the bar to 0.3.
        _progressBar.SetValue((float)current / (float)CardManagerModel.StarChestStarsNeeded);
        _progressBarText.text = _starTextPrefix + current + "/" + CardManagerModel.StarChestStarsNeeded;
    }

    public void BackButtonPressed()
    {
        // From the single-trophy page, this returns to the list; from any other page, it closes
        // the window.
        if (_trophiesPanel.gameObject.activeSelf)
        {
            ShowAllTrophiesPage();
        }
        else
        {
            TryHide(false);
        }
    }

    public void ShowNextTrophy()
    {
        ShowTrophyPage(_currentShownTrophy + 1);
    }

    public void ShowLastTrophy()
    {
        ShowTrophyPage(_currentShownTrophy - 1);
    }

    /// <summary>
    /// A left swipe advances and a right swipe goes back. Any other direction is ignored.
    /// </summary>
    void OnSwipe(SwipeListener.Direction direction)
    {
        if (direction == SwipeListener.Direction.Left)
        {
            ShowNextTrophy();
        }
        else if (direction == SwipeListener.Direction.Right)
        {
            ShowLastTrophy();
        }
    }

    public void ShowTutorialWindow()
    {
        UiManager.instance.ShowTrophyCardTutorialWindow();
    }

    public void ShowRecycleWindow()
    {
        UiManager.instance.ShowTrophyCardRecycleWindow();
        // Resets this window to the all-trophies page behind the recycle window.
        ShowAllTrophiesPage();
    }

    void CenterOnTrophy(int trophyIndex)
    {
        // Index 0, an out-of-range index or a completed season leaves the scroll position
        // unchanged.
        if (trophyIndex > 0 && !CardManagerModel.IsSeasonComplete && trophyIndex < _allTrophies.Count)
        {
            // Forces layout so the freshly instantiated tiles have current world positions before
            // they are measured.
            Canvas.ForceUpdateCanvases();
            // Distance the content must move so the trophy lines up with the scroll rect's
            // position on x.
            var diff = _scrollRect.transform.position.x - _allTrophies[trophyIndex].transform.position.x;
            Vector3[] contentCorners = new Vector3[4];
            Vector3[] scrollCorners = new Vector3[4];
            _trophiesRoot.GetComponent<RectTransform>().GetWorldCorners(contentCorners);
            _scrollRect.GetWorldCorners(scrollCorners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. A rightward
            // move (diff > 0) is limited by the left edges and a leftward move by the right edges.
            // For example, with the scroll's left edge at 0, the content's left edge at -300 and
            // diff 500, maxDiff is 300, so the content moves only 300.
            var cornerIndex = diff > 0 ? 1 : 2;
            var maxDiff = scrollCorners[cornerIndex].x - contentCorners[cornerIndex].x;
            if (System.Math.Abs(diff) > System.Math.Abs(maxDiff))
            {
                diff = maxDiff;
            }
            _trophiesRoot.position = new Vector3(_trophiesRoot.position.x + diff, _trophiesRoot.position.y, _trophiesRoot.position.z);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unloads UI assets when the window is destroyed.
        UiManager.instance.UnloadAssets(0f);
    }

    public void DebugGetCards()
    {
        // Grants five random cards, then opens the grant window to show them.
        CardManagerModel.GetRandomCards(5);
        UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.SpinCards);
    }
}
