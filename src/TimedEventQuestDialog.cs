/*
 * A dialog that lists a timed event's quests. Init sets the theme sprite and level and switches
 * between the active and complete layouts. It then shows the minimum bet or moves the mission
 * list, and adds one numbered mission node per quest. Awake registers the static instance so other
 * code can call ForceClose. The stored callback runs in OnDestroy only when the dialog was closed
 * through ButtonClicked or was built as complete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TimedEventQuestDialog : WindowV2
{
    public static TimedEventQuestDialog instance;

    [Header("UI")]
    public UnityEngine.UI.Image            _themeImage;
    public TextBoxProxy                    _questNumber;
    public GameObject                      _completeRoot;
    public GameObject                      _activeRoot;
    public Transform                       _missionRoot;
    public TextBoxProxy                    _minBetText;
    public float                           _completedMissionRootY;

    [Header("Linked Stuff")]
    public TimedEventQuestEnterPromo.ThemeSprite[]         _sprites;
    public TimedEventQuestMissionInfoNode                  _missionPrefab;

    private Action OnButtonClicked;
    private bool   _buttonClicked;
    private bool   _complete;

    void Awake()
    {
        instance = this;
    }

    public void Init(List<Quest> quests, string themeId, int level, Action onButtonClicked, bool complete)
    {
        _themeImage.sprite = GetSpriteForId(themeId);
        // The callback is added with +=, so repeated Init calls accumulate handlers.
        OnButtonClicked += onButtonClicked;
        _completeRoot.gameObject.SetActive(complete);
        _activeRoot.gameObject.SetActive(!complete);
        _questNumber.text  = level.ToString();

        if (!complete)
        {
            _minBetText.text = "Minimum Bet: " + TimedEventQuestsManager.instance.GetMinBet().ToString("N0");
        }
        else
        {
            // This keeps x, sets y to _completedMissionRootY and sets z to 0, because the
            // two-argument Vector3 constructor is used.
            _missionRoot.localPosition = new Vector3(_missionRoot.localPosition.x, _completedMissionRootY);
        }

        for (int i = 0, count = quests.Count; i < count; i++)
        {
            Transform      newMissionRoot     = FCUtils.InstantiateAsChild(_missionPrefab.transform, _missionRoot, true);
            TimedEventQuestMissionInfoNode missionInfo = newMissionRoot.GetComponent<TimedEventQuestMissionInfoNode>();

            // Missions are numbered from 1.
            missionInfo.Init(quests[i], complete, i + 1);
        }

        _complete = complete;
    }

    /// <summary>
    /// Returns the first sprite whose theme id matches. If none matches, it logs an error and
    /// returns null.
    /// </summary>
    Sprite GetSpriteForId(string id)
    {
        Sprite sprite = null;

        for (int i = 0, count = _sprites.Length; i < count; i++)
        {
            if (_sprites[i]._themeId == id)
            {
                sprite = _sprites[i]._image;

                break;
            }
        }

        if (sprite == null)
        {
            FC.Debug.LogError("TimedEventQuestDialog.GetSpriteForId: Missing sprite for id: " + id);
        }

        return sprite;
    }

    public void ForceClose()
    {
        // Clearing the flag means the callback runs only if the dialog is complete.
        _buttonClicked = false;

        TryHide(false);
    }

    public void ButtonClicked()
    {
        _buttonClicked = true;

        TryHide(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // This runs after the base teardown.
        if ((_buttonClicked || _complete) && OnButtonClicked != null)
        {
            OnButtonClicked();
        }
    }

}
