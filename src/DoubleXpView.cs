/*
 * Shows the time left on the quest-experience passive buff in a long and a short text format, and
 * toggles a scaling tooltip. Setup waits until tuning data exists, then reads the buff and reads
 * it again whenever passive actions change; Update does nothing before setup or while there is no
 * buff.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class DoubleXpView : MonoBehaviour 
{
    public TextBoxProxy _timerText;
    public TextBoxProxy _timerTextSmall;
    public Transform _tooltipRoot;
    public GameObject _tooltipButton;
    PromoAction _buff;
    bool _tooltipShown;
    bool _setup;

    void Awake()
    {
        HelperMethods.CallAfterCondition(Init, () => { return TuningDataManager._data != null; });
    }

    void OnDisable()
    {
        if (_tooltipShown)
        {
            // Runs the close path so _tooltipShown is false when the object is enabled again.
            OnClick();
        }
    }

    void Init()
    {
        PromoAction.OnPassiveActionsUpdated += GetBuff;
        GetBuff();
        _setup = true;
    }

    void OnDestroy()
    {
        PromoAction.OnPassiveActionsUpdated -= GetBuff;
    }

    void GetBuff()
    {
        _buff = PromoAction.GetPassiveBuff(PromoAction.GiftType.QuestExp);
    }

    void Update()
    {
        if (!_setup || _buff == null)
        {
            return;
        }
        TimeSpan timeLeft = _buff.GetTimeLeft();
        // A negative time left means the buff has run out, so the manager is asked to verify
        // passives again.
        if (timeLeft.TotalSeconds < 0)
        {
            PromoAction.VerifyPassives();
        }
        if (_timerText != null)
        {
            _timerText.text = String.Format("Only {0:00}:{1:00}:{2:00} left", Math.Floor(timeLeft.TotalHours), timeLeft.Minutes, timeLeft.Seconds+1);
        }
        if (_timerTextSmall != null)
        {
            _timerTextSmall.text = HelperMethods.GetTimerTextSmall(timeLeft);
        }
    }

    public void OnClick()
    {
        if (_tooltipRoot != null)
        {
            if (!_tooltipShown)
            {
                _tooltipShown = true;
                // Grows from 1% scale; the close button is enabled only after the 0.25 s grow
                // finishes and is disabled as soon as shrinking starts.
                _tooltipRoot.localScale = new Vector3(0.01f, 0.01f, 1f);
                _tooltipRoot.gameObject.SetActive(true);
                _tooltipRoot.DOScale(Vector3.one, 0.25f).OnComplete(() =>
                {
                    _tooltipButton.SetActive(true);
                });;
            }
            else
            {
                _tooltipShown = false;
                _tooltipButton.SetActive(false);
                _tooltipRoot.DOScale(new Vector3(0.01f, 0.01f, 1f), 0.25f).OnComplete(() =>
                {
                    _tooltipRoot.gameObject.SetActive(false);
                });;
            }
        }
    }
}
