/*
 * Lists the daily quests in their own views, counts collected quests into a row of prize images
 * and unlocks a chest reward once all are collected, while counting down to the next reset.
 * OnBeforeShow binds each view to the quest of its type, counts collections, subscribes to the
 * manager's reset event and adjusts the credits canvas sorting; OnBeforeHide undoes the
 * subscription and the sorting. Collect presses in the views come back through OnRewardCollect,
 * which lights the next prize image and rechecks the chest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyChallengeWindow : WindowV2 
{
    public DailyChallengeView[] _views;
    public TextBoxProxy _timerText;
    public TextBoxProxy _vaultPrizeText;
    public GameObject _collectAllPrizeButton;
    public GameObject _closedChest;
    public GameObject _openedChest;
    public GameObject[] _claimedPrizeImages;
    DateTime _endDate;
    int _lastUpdateTime;
    /// <summary>
    /// Number of collected quests; it also picks the next prize image to light.
    /// </summary>
    int _totalQuestsCollected;
    Quest _completeAllQuest;
    Coroutine _waitForCoinsCor;

    protected override void OnBeforeShow()
    {
        Dictionary<Quest.Type, Quest> questDict = DailyChallengeManager._questDict;
        _totalQuestsCollected = 0;
        for (int index = 0, length = _views.Length; index < length; index++)
        {
            DailyChallengeView view = _views[index];
            Quest quest;
            // Views whose type has no quest in the dictionary are left untouched.
            if (questDict.TryGetValue(view._questType, out quest))
            {
                if (DailyChallengeManager.IsCollected(quest))
                {
                    _totalQuestsCollected++;
                }
                view.Init(quest);
                // Any handler added by an earlier show is removed first, so each view keeps a
                // single handler.
                view.OnCollect -= OnRewardCollect;
                view.OnCollect += OnRewardCollect;
            }
        }
        // The complete-others quest is the chest prize; if it is absent, TryGetValue leaves
        // _completeAllQuest null.
        if (questDict.TryGetValue(Quest.Type.CompleteOthers, out _completeAllQuest))
        {
            _vaultPrizeText.text = "<sprite=0> " + HelperMethods.ConvertToShortNumberNotation(_completeAllQuest.GetCoinWinnings());
        }

        for (int index = 0, length = _claimedPrizeImages.Length; index < length; index++)
        {
            // With 2 collected and 3 images, images 0 and 1 show and image 2 stays hidden.
            _claimedPrizeImages[index].SetActive(index < _totalQuestsCollected);
        }
        CheckForAllComplete();
        DailyChallengeManager.OnChallengesReset += UpdateViewProgress;
        LobbyTopBar.instance.SetCreditsCanvasSorting(GetComponent<Canvas>(), 0);
    }

    void OnRewardCollect()
    {
        _totalQuestsCollected++;
        // With 3 images, a count of 4 lights nothing, since index 3 would be past the end.
        if (_totalQuestsCollected <= _claimedPrizeImages.Length)
        {
            _claimedPrizeImages[_totalQuestsCollected - 1].SetActive(true);
        }
        CheckForAllComplete();
    }

    void CheckForAllComplete()
    {
        // The chest opens once the count reaches the number of prize images; the collect-all
        // button appears only while its quest is not collected.
        if (_totalQuestsCollected >= _claimedPrizeImages.Length)
        {
            _closedChest.SetActive(false);
            _openedChest.SetActive(true);
            if (!DailyChallengeManager.IsCollected(_completeAllQuest))
            {
                _collectAllPrizeButton.SetActive(true);
            }
        }
    }

    public void CollectAllCompleteReward()
    {
        bool success = DailyChallengeManager.GiveRewardForQuest(_completeAllQuest);
        if (success)
        {
            SpewManager.instance.SpewCoinsLoop(0.75f, _collectAllPrizeButton.transform, Vector3.zero, CreditBalance.instanceTotalCredits, Vector3.zero, _completeAllQuest.GetCoinWinnings(), false, true, string.Empty, false);
        }
        // Hidden whether or not the grant succeeded.
        _collectAllPrizeButton.gameObject.SetActive(false);
    }

    protected override void OnBeforeHide()
    {
        DailyChallengeManager.OnChallengesReset -= UpdateViewProgress;
        LobbyTopBar.instance.ResetCreditsCanvasSorting();
    }

    void UpdateViewProgress()
    {
        foreach (DailyChallengeView view in _views)
        {
            view.UpdateProgress();
        }
    }

    void Update()
    {
        int update = (int)Time.time;
        if (update > _lastUpdateTime)
        {
            _lastUpdateTime = update;
            TimeSpan timeLeft = DailyChallengeManager.GetResetTimeLeft();
            // Hours come from TotalHours so spans over a day still show in full: 26 h 5 min 3 s
            // gives 26:05:03.
            _timerText.text = String.Format("{0:00}:{1:00}:{2:00}", Math.Floor(timeLeft.TotalHours), timeLeft.Minutes, timeLeft.Seconds);
        }
    }

    public static void TryShowWindow()
    {
        // Nothing opens until tuning data has been downloaded.
        if (TuningDataManager.instance == null || !TuningDataManager.instance._tuningDataDownloaded)
        {
            return;
        }
        WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.dailyChallengeWindow, null, BusyBehaviour.Queue, 0);
    }
}
