/*
 * Shows a sliding popup for one daily quest, flies coins toward the total-credits balance, pays
 * the quest reward and then removes itself. ShowPopup raises the static _isBlocked flag and loads
 * the prefab asynchronously, and the loaded object's Init fills the view, slides _root in from the
 * hidden offset and starts an auto-close timer. Update checks that timer about once a second and
 * calls Hide(true), which emits coins, pays on the first coin hit and slides out on the last.
 * Opening the full window instead hides without a reward and skips the completion check that
 * otherwise runs on destroy.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Prime31;

public class DailyChallengePopupWindow : MonoBehaviour
{
    /// <summary>
    /// Pairs a quest type with the icon shown for it; Init looks up the current quest's type in
    /// _questTypes.
    /// </summary>
    [Serializable]
    public class QuestTypes
    {
        public Quest.Type _questType;
        public Sprite _icon;
    }
    public QuestTypes[] _questTypes;
    public DailyChallengeView _view;
    /// <summary>
    /// Added to the resting anchored position to give the off-screen position, used both as the
    /// slide-in start and the slide-out end.
    /// </summary>
    public Vector2 _hideOffset;
    public RectTransform _root;
    public float _animTime;
    public Transform _coinEmit;
    public Projectiles _coins;
    public TextBoxProxy _progressText;
    public TextBoxProxy _progressCompleteText;
    public float _autoCloseSeconds;
    /// <summary>
    /// Raised when a popup is requested and cleared when the slide-out starts, so it is true from
    /// the load request until the popup begins to leave.
    /// </summary>
    public static bool _isBlocked { get; private set; }
    Quest _quest;
    Vector2 _originalPos;
    bool _hiding;
    /// <summary>
    /// Whole seconds of Time.time at the last throttled check in Update.
    /// </summary>
    int _lastUpdateTime;
    DateTime _autoCloseTime;
    /// <summary>
    /// Set only by ShowDailyChallengeWindow; it makes OnDestroy skip
    /// DailyChallengeManager.CheckForComplete.
    /// </summary>
    bool _noCheckForComplete;

    public static void ShowPopup(Quest quest)
    {
        _isBlocked = true;
        // The flag is raised before loading starts, so it is already true while the prefab loads;
        // Init runs in the callback on the loaded object.
        AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.dailyChallengePopup, true, (go) =>
        {
            go.GetComponent<DailyChallengePopupWindow>().Init(quest);
        }, null, false);
    }

    public void Init(Quest currentQuest)
    {
        _quest = currentQuest;
        // Every matching entry initialises the view; if no entry matches, the view is not
        // initialised here.
        foreach (QuestTypes questType in _questTypes)
        {
            if (questType._questType == _quest._type)
            {
                _view.Init(currentQuest, questType._questType, questType._icon);
            }
        }
        transform.SetParent(LobbyTopBar.instance.transform);
        _originalPos = _root.anchoredPosition;
        // Starts at the hidden position and tweens back; if the tween is killed early, OnKill
        // snaps to the resting position so the popup is not left part-way in.
        _root.anchoredPosition = _originalPos + _hideOffset;
        _root.DOAnchorPos(_originalPos, _animTime).OnKill(() => { _root.anchoredPosition = _originalPos; });
        _autoCloseTime = DateTime.UtcNow.AddSeconds(_autoCloseSeconds);
        int total = 0;
        int now = 0;
        DailyChallengeManager.GetCompleteOthersProgress(out total, out now);
        string coins = string.Format("{0:N0}/{1:N0}", now, total);
        // When every other challenge is done, e.g. 5/5, the completed-style text is shown;
        // otherwise, e.g. 3/5, the plain progress text.
        if (now == total)
        {
            _progressCompleteText.text = coins;
            _progressText.gameObject.SetActive(false);
            _progressCompleteText.gameObject.SetActive(true);
        }
        else
        {
            _progressText.text = coins;
            _progressCompleteText.gameObject.SetActive(false);
            _progressText.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        int update = (int)Time.time;
        // Time.time is truncated to whole seconds, so the body runs at most once per second: 4.2
        // and 4.9 both give 4, and only the first passes.
        if (update > _lastUpdateTime)
        {
            _lastUpdateTime = update;
            DailyChallengeManager.GetResetTimeLeft();
            if (DateTime.UtcNow > _autoCloseTime)
            {
                Hide(true);
            }
        }
    }

    public void Hide(bool giveReward = true)
    {
        // Guards against a second call, e.g. auto-close after a button press, which would
        // otherwise emit coins and pay again.
        if (_hiding)
        {
            return;
        }
        _hiding = true;
        if (giveReward)
        {
            Projectiles proj = _coins;
            // Detached from the popup so the coins keep flying while the popup slides out; it is
            // destroyed on its own at the last hit.
            proj.transform.SetParent(null);
            proj.Emit(_coinEmit.transform.position, CreditBalance.instanceTotalCredits._coinTarget.position,
                new Projectiles.EmitParams()
                    .SetEmitCount(10)
                    .SetEmitRate(10f)
                    .OnStart(() =>
                    {
                        SpriteRenderer sr = proj.gameObject.GetComponentInChildren<SpriteRenderer>();
                        FCUtils.SafeSetStatus(sr, false);
                    })
                    .OnFirstHit(GiveReward)
                    .OnLastHit(() =>
                    {
                        // After the last of the 10 coins lands, the block is released and the
                        // popup slides out; the object is destroyed on completion, and
                        // ranOnComplete stops OnKill from destroying it a second time.
                        _isBlocked = false;
                        bool ranOnComplete = false;
                        _root.DOAnchorPos(_originalPos + _hideOffset, _animTime).OnComplete(() =>
                        {
                            ranOnComplete = true;
                            Destroy(gameObject);
                        }).OnKill(() =>
                        {
                            if (ranOnComplete)
                            {
                                return;
                            }
                            Destroy(gameObject);
                        });
                        Destroy(proj.gameObject);
                    }));
        }
        else
        {
            // Same slide-out as the reward path, but started at once with no coins or payout.
            bool ranOnComplete = false;
            _isBlocked = false;
            _root.DOAnchorPos(_originalPos + _hideOffset, _animTime).OnComplete(() =>
            {
                ranOnComplete = true;
                Destroy(gameObject);
            }).OnKill(() =>
            {
                if (ranOnComplete)
                {
                    return;
                }
                Destroy(gameObject);
            });
        }
    }
    void GiveReward()
    {
        // Credits are added only when the manager reports success.
        bool success = DailyChallengeManager.GiveRewardForQuest(_quest);
        if (success)
        {
            CreditBalance.instanceTotalCredits.AddCredits(_quest.GetCoinWinnings(), false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, 1f, false, false);
        }
    }

    public void ShowDailyChallengeWindow()
    {
        if (_hiding)
        {
            return;
        }
        DailyChallengeWindow.TryShowWindow();
        // Set before Hide(false) so OnDestroy, which runs after the slide-out, skips the
        // completion check.
        _noCheckForComplete = true;
        Hide(false);
    }

    void OnDestroy()
    {
        if (_noCheckForComplete)
        {
            return;
        }
        DailyChallengeManager.CheckForComplete();
    }
}
