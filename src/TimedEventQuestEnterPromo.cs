/*
 * A window for a timed quest event with two views: a promo of islands and a map of quest nodes.
 * OnBeforeShow makes sure TimedEventQuestsManager exists, reads the event end time, assigns quests
 * if none are in progress and finds the map that holds the player's level. It then opens either
 * the last map or the promo and starts a timer that ticks once per second. Two flags, _animating
 * and _mapAnimating, block showing the map, exiting and hiding. Hiding ends the quests unless the
 * player is leaving through the machine. Destruction restores the overlay order, unloads the event
 * assets and can queue the trophy card window.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;

public class TimedEventQuestEnterPromo : WindowV2
{
    /// <summary>
    /// This key pairs the back-to-lobby loading shown in OnAfterHide with the hide that runs once
    /// the assets are unloaded.
    /// </summary>
    private const string LOAD_BLOCK = "TimedEventQuestEnterPromo";

    [Serializable]
    public class ThemeSprite
    {
        public string _themeId;
        public Sprite _image;
    }

    [Serializable]
    public class MapInfo
    {
        /// <summary>
        /// The highest player level covered by this map. GetPlayerMapPosition expects these values
        /// to rise with the map order.
        /// </summary>
        public int _maxNodeIndex;
        public TimedEventQuestMap _map;
        public SkeletonAnimation _islandAnimation;
        public GameObject _islandShowEffectObject;
        public string _islandAnimationPrefix;
    }

    [Header("UI")]
    public MapInfo[] _maps;
    public TimedEventQuestEnterPromo.ThemeSprite[] _spritesForEvent;
    public TimedEventQuestMapNode _nodePrefab;
    public TimedEventQuestTreasureNode[] _treasurePrefabs;
    public TextBoxProxy[] _mapNameTexts;
    public Sprite[] _mapNameImageAssets;
    public GameObject _promoRoot;
    public GameObject _mapRoot;
    public TextBoxProxy _mapNameText;
    public UnityEngine.UI.Image _mapNameImage;
    public CanvasGroup _enterButtonCanvasGroup;
    public CanvasGroup _closeButtonCanvasGroup;
    public TextBoxProxy _mainPromoTimer;
    public TextBoxProxy _mainPromoTimerNumber;
    public TextBoxProxy _mapTimer;
    public CanvasGroup _incompleteObjects;
    public CanvasGroup _completeObjects;
    public string _mapNamePrefix;
    public string _eventId;

    [Header("Animation Config")]
    public SkeletonAnimation _wholeScreenAnim;
    public string _shownIdle;
    public string _showAnim;
    public string _gemIdle;
    public string _showGem;
    public string _hidden;
    public float _gemShowTime;
    public float _islandShowTime;
    public float _textFadeTime;

    [Header("Sounds")]
    public FCMusicClip _backgroundMusic;

    /// <summary>
    /// Static and read in OnBeforeShow, which clears it on every show.
    /// </summary>
    public static bool _showMapImmediately;

    /// <summary>
    /// Static, so the last map opened carries over between window instances.
    /// </summary>
    private static int _lastMapIndex;

    public bool EventOver { get; private set; }

    private int _mapIndex;
    private bool _animating;
    private bool _mapAnimating;
    private DateTime _eventEndTime;
    private TextBoxProxy _timerText;
    private TextBoxProxy _timerNumberText;
    private bool _showTrophyCards;
    private bool _leavingThroughMachine;

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();

        PromoManager.ToggleNoPromos(true);
        MusicController.instance.Play(_backgroundMusic);

        // The manager is added to QuestManager's GameObject when it does not exist yet.
        if (TimedEventQuestsManager.instance == null)
        {
            QuestManager.instance.gameObject.AddComponent<TimedEventQuestsManager>();
        }

        _eventEndTime = TimedEventQuestsManager.instance.GetEventEndDate(_eventId);

        if (!TimedEventQuestsManager.instance.QuestsInProgress)
        {
            TimedEventQuestsManager.instance.SetQuestsForLevel(_eventId);
        }

        GetPlayerMapPosition();

        // The check uses the current map index, but the map opened is the last one shown.
        if (_showMapImmediately && _mapIndex < _maps.Length)
        {
            ShowMap(_lastMapIndex);
            _showMapImmediately = false;
        }
        else
        {
            _showMapImmediately = false;
            _promoRoot.SetActive(true);
            _mapRoot.SetActive(false);
            SetUpIslandAnimations();
            _timerText = _mainPromoTimer;
            _timerNumberText = _mainPromoTimerNumber;
        }

        UiManager.instance.HideBackToLobbyLoading("TimedEventQuests: loading promo");

        // The loop runs for the life of this component's coroutines.
        StartCoroutine(TimerCor());

        //Make sure the dark overlay doesn't block all of our UI
        UiManager.instance.SetBlackLayerOrder("Minigame", 15);
    }

    IEnumerator TimerCor()
    {
        while (true)
        {
            SetTimerText();
            yield return new WaitForSeconds(1f);
        }
    }

    void SetTimerText()
    {
        // Once time runs out and no reward is pending, the event exits. Exit may return early
        // while animating, so each later tick tries again.
        TimeSpan timeLeft = _eventEndTime - ServerTimeManager.instance.GetServerTimeUtcNow();
        if (timeLeft <= TimeSpan.Zero)
        {
            timeLeft = TimeSpan.Zero;
            EventOver = true;
            if (TimedEventQuestsManager.instance.Reward == null)
            {
                if (TimedEventQuestDialog.instance != null)
                {
                    TimedEventQuestDialog.instance.ForceClose();
                }
                Exit(false);
            }
        }

        // On the map view _timerNumberText is null, so the single-string timer form is used.
        if (_timerNumberText != null)
        {
            string time;
            string timeText;
            HelperMethods.GetTimerText(timeLeft, out time, out timeText);
            _timerNumberText.text = time;
            _timerText.text = timeText + " left";
        }
        else
        {
            _timerText.text = HelperMethods.GetTimerText(timeLeft) + " left";
        }        
    }

    void SetUpIslandAnimations(bool showingNewIslandAnim = false)
    {
        // While a new island is being revealed, the previous island stays in the shown state.
        // After moving to map 2, index 1 is used until NewIslandAnimation plays.
        int newIndex = showingNewIslandAnim ? _mapIndex - 1 : _mapIndex;
        if (_wholeScreenAnim != null)
        {
            // When every map is complete the index equals the array length, and the whole-screen
            // animation is left unchanged.
            if (newIndex >= _maps.Length)
            {
                return;
            }

            _wholeScreenAnim.state.SetAnimation(0, _maps[newIndex]._islandAnimationPrefix + _shownIdle, true);

            return;
        }

        // Islands before the index idle with their gem, the island at the index idles as shown,
        // and later ones stay hidden. With index 1, island 0 shows its gem, island 1 is shown and
        // island 2 is hidden.
        for (int i = 0, count = _maps.Length; i < count; i++)
        {
            string animToPlay = string.Empty;

            if (i < newIndex)
            {
                animToPlay = _gemIdle;
            }
            else if (i == newIndex)
            {
                animToPlay = _shownIdle;
            }
            else
            {
                animToPlay = _hidden;
            }

            if (_maps[i]._islandAnimation != null)
            {
                _maps[i]._islandAnimation.state.SetAnimation(0, _maps[i]._islandAnimationPrefix + animToPlay, true);
            }
        }
    }

    IEnumerator NewIslandAnimation()
    {
        _animating = true;

        // This waits until this window is the only one open.
        while (WindowManager.instance._currentWindows.Count > 1)
        {
            yield return null;
        }
        
        _closeButtonCanvasGroup.alpha = 0f;
        _enterButtonCanvasGroup.alpha = 0f;
        yield return new WaitForSeconds(0.5f);

        // The gem animation indexes the previous map, so _mapIndex must be at least 1 here.
        if (_wholeScreenAnim == null)
        {
            if (_maps[_mapIndex - 1]._islandAnimation != null)
            {
                _maps[_mapIndex - 1]._islandAnimation.state.SetAnimation(0, _maps[_mapIndex - 1]._islandAnimationPrefix + _showGem, false);
            }

            yield return new WaitForSeconds(_gemShowTime);
        }

        // When a next island exists it is revealed and the enter button fades in. Otherwise the
        // incomplete objects and map names fade out and the complete objects fade in.
        if (_mapIndex < _maps.Length)
        {
            if (_wholeScreenAnim != null)
            {
                _wholeScreenAnim.state.SetAnimation(0, _maps[_mapIndex]._islandAnimationPrefix + _showAnim, false);
                _wholeScreenAnim.state.AddAnimation(0, _maps[_mapIndex]._islandAnimationPrefix + _shownIdle, true, 0f);
            }
            else if (_maps[_mapIndex]._islandAnimation != null)
            {
                _maps[_mapIndex]._islandAnimation.state.SetAnimation(0, _maps[_mapIndex]._islandAnimationPrefix + _showAnim, false);

                if (_maps[_mapIndex]._islandShowEffectObject != null)
                {
                    _maps[_mapIndex]._islandShowEffectObject.SetActive(true);
                }
            }
            
            yield return new WaitForSeconds(_islandShowTime);

            _enterButtonCanvasGroup.DOFade(1f, 0.3f);
        }
        else
        {
            _incompleteObjects.DOFade(0f, _textFadeTime).OnComplete(() =>
            {
                _incompleteObjects.gameObject.SetActive(false);
            });

            if (_mapNameTexts != null)
            {
                for (int i = 0, count = _mapNameTexts.Length; i < count; i++)
                {
                    _mapNameTexts[i].DOFade(0f, _textFadeTime);
                }
            }

            yield return new WaitForSeconds(_textFadeTime);
            _completeObjects.gameObject.SetActive(true);
            // From() animates alpha from 0 up to the current value.
            _completeObjects.DOFade(0f, _textFadeTime).From();
        }

        // The close button returns in both branches, but the enter button returns only when there
        // is a next island.
        _closeButtonCanvasGroup.DOFade(1f, 0.3f);

        _animating = false;
    }

    void GetPlayerMapPosition(bool forAnimation = false)
    {
        // With _maxNodeIndex values of 9 and 19, level 12 selects map 1 and level 25 falls through
        // to the completed state.
        int playerNodeIndex = TimedEventQuestsManager.instance.GetLevelInEvent(_eventId);
        for (int i = 0, count = _maps.Length; i < count; i++)
        {
            if (playerNodeIndex <= _maps[i]._maxNodeIndex)
            {
                _mapIndex = i;

                return;
            }
        }

        _mapIndex = _maps.Length;
        // During the animation the completed layout is left to NewIslandAnimation, which fades it
        // in.
        if (!forAnimation)
        {
            _completeObjects.gameObject.SetActive(true);
            _incompleteObjects.gameObject.SetActive(false);
            if (_mapNameTexts != null)
            {
                for (int i = 0, count = _mapNameTexts.Length; i < count; i++)
                {
                    _mapNameTexts[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void ShowMap(int overrideIndex = -1)
    {
        // Nothing opens while the animation runs or once all maps are done.
        if (_animating || _mapIndex == _maps.Length)
        {
            return;
        }

        _promoRoot.SetActive(false);
        _mapRoot.SetActive(true);

        int mapIndex = overrideIndex != -1 ? overrideIndex : _mapIndex;
        int prevMaxNodeIndex = 0;
        if (mapIndex > 0)
        {
            // A map's first node follows the previous map's last node, so a previous maximum of 9
            // gives 10.
            prevMaxNodeIndex = _maps[mapIndex - 1]._maxNodeIndex + 1;
        }

        // Each map is initialised only once.
        if (!_maps[mapIndex]._map.Initialized)
        {
            _maps[mapIndex]._map.Init(prevMaxNodeIndex, this, mapIndex);
        }

        // Map names are numbered from 1.
        _mapNameText.text = _mapNamePrefix + " " + (mapIndex + 1);
        _maps[mapIndex]._map.gameObject.SetActive(true);
        if (_mapNameImage != null)
        {
            _mapNameImage.sprite = _mapNameImageAssets[mapIndex];
        }

        if (TimedEventQuestsManager.instance.AreCurrentQuestsComplete())
        {
            StartCoroutine(_maps[mapIndex]._map.ShowRewardAnimCor());
        }

        // Switches the timer to the map view's single text and refreshes it at once instead of
        // waiting for the next tick.
        _lastMapIndex = mapIndex;
        _timerText = _mapTimer;
        _timerNumberText = null;
        SetTimerText();
    }

    public void ToggleMapAnimatingStatus(bool status)
    {
        _mapAnimating = status;
    }

    public void BackButton()
    {
        if (_mapAnimating)
        {
            return;
        }
        
        _promoRoot.SetActive(true);
        _mapRoot.SetActive(false);
        SetUpIslandAnimations();
        _timerText = _mainPromoTimer;
        _timerNumberText = _mainPromoTimerNumber;
        SetTimerText();
    }

    public void Exit(bool showTrophyCard)
    {
        // The flag is stored even when the hide is blocked, and OnDestroy reads it.
        _showTrophyCards = showTrophyCard;

        if (_animating || _mapAnimating)
        {
            return;
        }

        TryHide(false);
    }

    public void LeaveThroughMachine()
    {
        _leavingThroughMachine = true;

        TryHide(false);
    }

    /// <summary>
    /// Hiding is refused while either animation flag is set, matching the early returns in Exit and
    /// ShowMap.
    /// </summary>
    protected override bool CanHide()
    {
        return !_animating && !_mapAnimating;
    }

    public void ShowPromoAndPlayNewIslandAnimation()
    {
        // This hides the map that was opened last.
        _maps[_lastMapIndex]._map.gameObject.SetActive(false);
        _promoRoot.SetActive(true);
        _mapRoot.SetActive(false);
        _timerText = _mainPromoTimer;
        _timerNumberText = _mainPromoTimerNumber;
        // Passing true keeps the completed layout for NewIslandAnimation to fade in.
        GetPlayerMapPosition(true);
        SetUpIslandAnimations(true);

        StartCoroutine(NewIslandAnimation());
    }

    protected override void OnAfterHide()
    {
        base.OnAfterHide();

        // Leaving through the machine keeps the quests and skips the loading screen.
        if (!_leavingThroughMachine)
        {
            TimedEventQuestsManager.instance.EndQuests();

            UiManager.instance.ShowBackToLobbyLoading(LOAD_BLOCK);
        }
        UiManager.instance.PlayFirstMusic();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        UiManager.instance.RestoreBlackLayerOrder();
        // The loading screen is hidden only after the asset unload finishes.
        TimedEventQuestsManager.instance.UnloadEventAssets(_eventId, () =>
        {
            UiManager.instance.HideBackToLobbyLoading(LOAD_BLOCK);
        });

        if (_showTrophyCards)
        {
            UiManager.instance.ShowCollectableCardWindow(BusyBehaviour.Queue);
        }
    }

    /// <summary>
    /// This window always allows being closed for a cloud sync.
    /// </summary>
    public override bool CanCloseForCloudSync()
    {
        return true;
    }
}
