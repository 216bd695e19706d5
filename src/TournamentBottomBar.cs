/*
 * Shows a lobby bar that cycles pages describing tournaments. Once Brain reports loading done,
 * WaitForLoaded subscribes to tournament list updates and lobby shows, which refresh the stored
 * tournament array and the highest prize pool. Update rebuilds the page every _pageMinStaySeconds:
 * it picks the locked page when the lowest unlock level among regular tournaments is above the
 * player's level, or else a prize pool or new tournament message, and ShowPage crossfades to it
 * with DOTween. OnClick either toggles the tournament side bar or, on the locked page, shows an
 * unlock tooltip and shakes the lock icon.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;


public class TournamentBottomBar : MonoBehaviour {

    public enum PageType {
        None,
        Locked,
        Message
    };

    public CanvasGroup _rootCg;

#region Locked State
    [Header("Locked State")]
    public CanvasGroup _lockedCg;
    public TextBoxProxy _lockedText;
    public GameObject _lockedRoot;
    [SerializeField] Transform _lockIcon;
    [SerializeField] Transform _tooltipParent;
#endregion

    public CanvasGroup _messageCg;
    public TextBoxProxy _messageText;
    public GameObject _joinRoot;

    public Transform _lightsT;
    public RectTransform _lightsCanvas;
    public float _lightOriginalWidth; // since the script will automatically scale the lights on show, we need to store the original width.
    CanvasGroup _currentCg;
    PageType _currentPage = PageType.None;

#region Active State
    [Header("Active State")]
    public float _pageFageTime = .35f;
    public float _pageMinStaySeconds = 5f;
#endregion

    TournamentDataManager _tdm;
    /// <summary>
    /// Starts at MinValue so the first Update after tournaments arrive builds a page at once.
    /// </summary>
    System.DateTime _lastPageSwitch = DateTime.MinValue;
    Tournament[] _tournaments; // Ordered by level unlock

    /// <summary>
    /// Keeps its last positive value; it stays 0, shown as "0!", until a prize pool above zero is
    /// seen.
    /// </summary>
    double _highestPrizePool;

    void Awake() {
        _tdm = TournamentDataManager.instance;
        _rootCg.alpha = 0;
        _rootCg.gameObject.SetActive(false);
        // Runs on Brain.instance instead of this component, so the wait keeps going even if the
        // object deactivated just above is this one.
        Brain.instance.StartCoroutine(WaitForLoaded());
    }

    void UpdateShown() {
        bool show = false;
        if (_tournaments != null) {
            for (int i = 0; i < _tournaments.Length; i++) {
                Tournament t = _tournaments[i];
                // Lite progressive tournaments still count here, unlike in IsValidTournament.
                if (t.IsProgressiveTournament()) {
                    continue;
                }
                show = true;
                break;
            }
        }

        _rootCg.gameObject.SetActive(show);
        // The alpha check fades in and rescales the lights only on the change from hidden to
        // shown; a canvas 600 wide with an original width of 400 gives an x scale of 1.5.
        if (show && _rootCg.alpha < 1) {
            _rootCg.DOFade(1, _pageFageTime);
            float xScale = _lightsCanvas.sizeDelta.x / _lightOriginalWidth;
            if(_lightsT != null)
				_lightsT.localScale = new Vector3(xScale, 1f, 1f);
        }
    }

    IEnumerator WaitForLoaded() {
        // Polls once per frame until loading ends.
        while (!Brain.FullyLoaded) { yield return 1; }
        _tdm.TournamentListUpdated += OnTournamentListUpdated;
        UILobby.instance._onAfterShow += UpdatePrizePool;
        if (_tdm._tournaments != null && _tdm._tournaments.Length > 0) {
            OnTournamentListUpdated(_tdm._tournaments);
        }
    }

    void OnTournamentListUpdated(Tournament[] tournaments) {
        _tournaments = tournaments;
        // Inside a slot machine the pool is left alone; the _onAfterShow hook refreshes it when
        // the lobby next shows.
        if (!UiManager.instance.InSlotMachine) {
            UpdatePrizePool();
        }
        UpdateShown();
    }

    void Update() {
        if (_tournaments != null && _lastPageSwitch.AddSeconds(_pageMinStaySeconds) < System.DateTime.UtcNow) {
            PageType page = PageType.Message;
            string messageTitle = "PRIZE POOL:";
            string messageText = _highestPrizePool.ToString("N0") + "!";
            // Stays int.MaxValue when no regular tournament exists, which keeps the message page.
            int lowestLocked = int.MaxValue;
            for (int i = 0; i < _tournaments.Length; i++) {
                Tournament t = _tournaments[i];
                if (!IsValidTournament(t))
                {
                    continue;
                }
                lowestLocked = Math.Min(t.GetLockLevel(), lowestLocked);
                var timeLeftPercent = t.GetTimeLeftPercent();
                // A tournament with more than 95% of its time left replaces the prize pool text
                // with the new tournament message.
                if (timeLeftPercent > .95f) {
                    page = PageType.Message;
                    messageTitle = "NEW TOURNAMENT";
                    messageText = "STARTING NOW!";
                }
            }

            // The locked page wins over any message, and the locked and join roots switch to
            // match.
            if (lowestLocked < int.MaxValue && lowestLocked > (int)DataPersister.instance._data.xpLevel) {
                page = PageType.Locked;
                messageTitle = "Tournaments";
                messageText = string.Format("Unlock at Level {0:N0}", lowestLocked);
                _lockedRoot.SetActive(true);
                _joinRoot.SetActive(false);
            }
            else {
                _lockedRoot.SetActive(false);
                _joinRoot.SetActive(true);
            }

            _lastPageSwitch = DateTime.UtcNow;
            ShowPage(page, messageTitle, messageText);
        }
    }


    CanvasGroup GetCanvasGroupForPage(PageType page) {
        switch (page) {
            case PageType.Locked:
                return _lockedCg;
            case PageType.Message:
                return _messageCg;
            default:
                return null;
        }
    }

    void ShowPage(PageType page, string messageTitle, string messageText) {
        _currentPage = page;

        CanvasGroup pageCg = GetCanvasGroupForPage(page);
        // Only the Locked page uses the locked text box; the Message page uses the message box.
        TextBoxProxy textbox = page == PageType.Locked ? _lockedText : _messageText;

        // not the initial show
        if (_currentCg != null) {
            // Crossfade: the old page fades out, the title fades in and holds one second, then the
            // same page fades out and back in with the message text, about 2.4 seconds at the
            // default fade time and inside the five-second stay.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(
                    _currentCg.DOFade(0, _pageFageTime)
                ).AppendCallback(() => {
                        _currentCg.gameObject.SetActive(false);
                        // _currentCg is swapped only once the old page has faded out, so until
                        // then it names the outgoing page.
                        _currentCg = pageCg;
                        textbox.text = messageTitle;
                        pageCg.alpha = 0;
                        pageCg.gameObject.SetActive(true);
                    }
                ).Append(
                    pageCg.DOFade(1, _pageFageTime)
                ).AppendInterval(1f).Append(
                    // animate out
                    pageCg.DOFade(0, _pageFageTime)
                ).AppendCallback(() => textbox.text = messageText)

                // animate in
                .Append(pageCg.DOFade(1, _pageFageTime));
        }
        else {
            // The first show has no old page to fade, so the new page is set up at once and plays
            // only the title-then-message half of the sequence.
            _currentCg = pageCg;
            pageCg.alpha = 0;
            textbox.text = messageTitle;
            pageCg.gameObject.SetActive(true);

            var sequence = DOTween.Sequence();
            sequence.Append(
                pageCg.DOFade(1, _pageFageTime)
            ).AppendInterval(1f).Append(
                // animate out
                pageCg.DOFade(0, _pageFageTime)
            ).AppendCallback(() => textbox.text = messageText)

            // animate in
            .Append(pageCg.DOFade(1, _pageFageTime));
        }
    }

    void UpdatePrizePool() {
        if (_tournaments == null || _tournaments.Length == 0) {
            return;
        }

        double highestPrizePool = 0;
        for (int i = 0; i < _tournaments.Length; i++) {
            Tournament t = _tournaments[i];
            if (!IsValidTournament(t))
            {
                continue;
            }

            if (t.prizePool > highestPrizePool) {
                highestPrizePool = t.prizePool;
            }
        }

        // A list with no positive prize pool leaves the earlier value in place.
        if (highestPrizePool > 0) {
            _highestPrizePool = highestPrizePool;
        }
    }

    public void OnClick() {
        if (_currentPage != PageType.Locked) {
            TournamentLobbySideBar.instance.ToggleExpanded();
        }
        else {
            ShowTooltip();
            AnimateLock();
        }
    }

    void ShowTooltip() {
        // get the lowest lock level
        int lowestLock = int.MaxValue;
        if (_tournaments != null) {
            for (int i = 0; i < _tournaments.Length; i++) {
                Tournament lobbyT = _tournaments[i];
                if (!IsValidTournament(lobbyT))
                {
                    continue;
                }

                lowestLock = Math.Min(lobbyT.GetLockLevel(), lowestLock);
            }
        }
        // Returns without a tooltip when no regular tournament exists.
        if (lowestLock == int.MaxValue) return;

        SmallTooltipBox.SetupAndShow("tbb-unlock", "UNLOCKS AT\nLEVEL " + lowestLock, (GameObject go) => {
            // Parents the tooltip under _tooltipParent, keeping its local layout rather than its
            // world position.
            go.transform.SetParent(_tooltipParent, false);
        }, null);

    }

    void AnimateLock() {
        if (_lockIcon != null) {
            float time = .1f;
            // Kills any running shake by its id without completing it, so repeated clicks restart
            // from the current angle.
            DOTween.Kill(_lockIcon.GetInstanceID(), false);
            DOTween.Sequence()
                .Append(_lockIcon.DORotate(new Vector3(0f, 0f, 20f), time))
                .Append(_lockIcon.DORotate(new Vector3(0f, 0f, -20f), time).SetLoops(5, LoopType.Yoyo))
                .Append(_lockIcon.DORotate(new Vector3(0f, 0f, 0f), time))
                .SetId(_lockIcon.GetInstanceID());
        }
    }

    /// <summary>
    /// Regular tournaments only: both lite progressive and progressive ones are excluded.
    /// </summary>
    bool IsValidTournament(Tournament t) {
        return !t.IsLiteProgressive() && !t.IsProgressiveTournament();
    }
}
