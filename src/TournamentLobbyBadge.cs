/*
 * Shows a lobby badge with the highest prize pool of all tournaments. Four seconds after loading,
 * it moves under the lobby top bar, subscribes to list updates and lobby shows, and hides whenever
 * a slot machine loads. The first positive pool resets the credit display and pops the badge in
 * with Show; later pools are added as the difference from the displayed amount.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;


public class TournamentLobbyBadge : MonoBehaviour {
    public CanvasGroup _rootCg;
    public Vector2 _anchorPos;
    public CreditBalance _prizePool;
    public RectTransform _slider;
    public CanvasGroup _sliderCg;

    TournamentDataManager _tdm;
    bool _shown = false;
    Tournament[] _tournaments;


    void Awake() {
        Hide();
        _tdm = TournamentDataManager.instance;
        StartCoroutine(WaitForLoaded());
    }

    IEnumerator WaitForLoaded() {
        while (!Brain.FullyLoaded) { yield return 1; }
        // Extra wait; only after it is the badge reparented, positioned and subscribed.
        yield return new WaitForSeconds(4f);
        // Keeps world position while reparenting, then anchoredPosition places the badge in the
        // top bar's space.
        transform.SetParent(LobbyTopBar.instance.transform, true);
        GetComponent<RectTransform>().anchoredPosition = _anchorPos;
        _tdm.TournamentListUpdated += OnTournamentListUpdated;
        UILobby.instance._onAfterShow += UpdatePrizePool;
        SlotMachine.instance.OnLoad += (SlotMachineThemeConfig config) => {
            Hide();
        };
        if (_tdm._tournaments != null && _tdm._tournaments.Length > 0)
        {
            OnTournamentListUpdated(_tdm._tournaments);
        }
    }

    void OnTournamentListUpdated(Tournament[] tournaments) {
        _tournaments = tournaments;
        if (!UiManager.instance.InSlotMachine) {
            UpdatePrizePool();
        }
    }

    void UpdatePrizePool() {
        if (_tournaments == null || _tournaments.Length == 0) {
            return;
        }
        float highestPrizePool = 0;
        for (int i = 0; i < _tournaments.Length; i++) {
            Tournament t = _tournaments[i];
            // Unlike the bottom bar, every tournament counts here, progressive ones included, and
            // pools are compared as float.
            if ((float)t.prizePool > highestPrizePool) {
                highestPrizePool = (float)t.prizePool;
            }
        }
        if (highestPrizePool > 0) {
            double prev = (double)this._prizePool._actualCredits;
            if (_shown) {
                // Passes the difference from the current credits, which is negative when the pool
                // dropped.
                _prizePool.AddCredits(highestPrizePool - prev, highestPrizePool < prev, false, CreditBalanceModel.Giver.SlotMachineWin);
            }
            else {
                _prizePool.Reset();
                _prizePool.AddStartCredits(highestPrizePool);
                _prizePool.AddCredits(highestPrizePool, true, false, CreditBalanceModel.Giver.SlotMachineWin);
                Show();
            }
        }
    }

    void Hide() {
        _rootCg.gameObject.SetActive(false);
        _shown = false;
    }

    void Show() {
        _shown = true;

        var t = _rootCg.transform;
        // Starts at half scale with the slider squeezed to width 110 and hidden; the sequence
        // grows the scale, then widens the slider back to its stored width, then fades the slider
        // in.
        t.localScale = Vector3.one * .5f;
        Vector2 width = _slider.sizeDelta;
        _slider.sizeDelta = new Vector2(110, width.y);
        _sliderCg.alpha = 0;
        _rootCg.alpha = 0;
        _rootCg.gameObject.SetActive(true);
        _rootCg.DOFade(1, .35f);
        float time = .5f;
        DOTween.Sequence()
            .Append(t.DOScale(Vector3.one, time).SetEase(Ease.OutBack))
            .Append(_slider.DOSizeDelta(width, .35f))
            .Append(_sliderCg.DOFade(1, .35f));
    }

    public void OnClick() {
        UiManager.instance.ShowTournamentLobbyWindow();
    }

}
