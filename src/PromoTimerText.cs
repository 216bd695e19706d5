/*
 * Shows a countdown to the nearest parent PromoV2's end in a TextMeshPro label, putting the
 * formatted time in place of _replaceText in the label's starting text every frame. Start chooses
 * the end time: the event end date when the promo has an EventTimer action or _eventTime is
 * already set, otherwise its show end time. With no promo, the countdown shows zero.
 */
using UnityEngine;
using System;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class PromoTimerText : MonoBehaviour
{
    /// <summary>
    /// Seconds and Minutes show only that component. Hours and All use total hours, so days fold
    /// into hours.
    /// </summary>
    public enum TimeType
    {
        Seconds,
        Minutes,
        Hours,
        All
    }

    public TimeType TypeOfTime = TimeType.Seconds;
    public bool _eventTime = false;
    private TextMeshProUGUI _text;
    public string _replaceText = string.Empty;
    private string _originalText = "";
    private PromoV2 _promo;
    private DateTime _endTime;

    private void Start()
    {
        _promo = UITools.FindInParents<PromoV2>(transform);
        _text = GetComponent<TextMeshProUGUI>();
        // Captured once so each frame replaces into the unchanged template.
        _originalText = _text.text;

        if (_promo == null)
            return;
        
        if(_promo._info.HasActionType(PromoAction.ActionType.EventTimer))
        {
            _eventTime = true;
        }

        _endTime = _eventTime ? _promo._info._endDateUTC : _promo._info.GetShowEndTime();
    }

    private void Update()
    {
        UpdateLabel();
    }

    private void UpdateLabel()
    {
        if (_promo == null)
        {
            SetText(new TimeSpan(0));
            return;
        }

        // Measured against server time rather than the device clock.
        SetText(_endTime.Subtract(ServerTimeManager.instance.GetServerTimeUtcNow(false)));
    }

    private void SetText(TimeSpan timeLeft)
    {
        //Ensure that we don't get negative time spans
        if (timeLeft.TotalMilliseconds < 0)
            timeLeft = TimeSpan.Zero;

        // "99" remains only when TypeOfTime matches no case.
        string displayTime = "99";
        switch(TypeOfTime)
        {
            case TimeType.Seconds:
                displayTime = timeLeft.Seconds.ToString("00");
                break;
            case TimeType.Minutes:
                displayTime = timeLeft.Minutes.ToString("00");
                break;
            case TimeType.Hours:
                displayTime = Math.Floor(timeLeft.TotalHours).ToString("00");
                break;
            case TimeType.All:
                // 1 day 2h 3m 4s gives "26:03:04".
                displayTime = string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(timeLeft.TotalHours), timeLeft.Minutes, timeLeft.Seconds);
                break;
        }
        if(_text != null)
            _text.text = _originalText.Replace(_replaceText, displayTime);
    }
}
