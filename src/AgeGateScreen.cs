/*
 * Runs an age-entry window where the player either types up to two digits and confirms with OK, or
 * taps a range button that submits its stored age at once. OkOnClick validates the parsed age. On
 * a first visit, an age under 13 shows an error, and a second such attempt locks input for four
 * hours. The lock is a saved timestamp compared with server time, and Awake, Update and the click
 * handlers share it through _lockedOut. A valid submission stores age and gender, marks the gate
 * as seen, uploads a tracking event and hides the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class AgeGateScreen : WindowV2 {
    private const int AGE_REQ = 13;
    private const int MIN_AGE = 1;
    private const int MAX_AGE = 100;

    public static AgeGateScreen instance;

    [System.Serializable]
    public class DigitButton
    {
        public string _digit;
        public Button _button;
    }

    [SerializeField] TextBoxProxy _ageText;
    [SerializeField] List<DigitButton> _digitButtons = new List<DigitButton>();
    [SerializeField] Button _okButton;
    [SerializeField] Button _closeButton;
    [SerializeField] Button _clearButton;
    [SerializeField] Toggle _maleToggle;
    [SerializeField] Toggle _femaleToggle;
    [SerializeField, Header("Error")] string _errorMessage;
    [SerializeField] string _errorMessageUnderage;
    [SerializeField] RectTransform _errorPanel;
    [SerializeField] TextBoxProxy _errorText;
    [SerializeField] bool _useAgeRanges;

    string _ageString = string.Empty;
    bool _okEnabled;
    int _tries;
    bool _lockedOut;
    bool _resetNextInput;

    private void Awake()
    {
        instance = this;

        // An unset lockout time becomes DateTime.MinValue, so the server-time comparison below
        // cannot lock out a player who has never failed.
        if (!HelperMethods.IsSet(DataPersister.instance._log.canSelectAgeAgainTime))
        {
            DataPersister.instance._log.canSelectAgeAgainTime = DateTime.MinValue;
        }

        // In range mode OK and Clear get no listeners; each range button submits directly through
        // RangeButtonOnClick.
        if (!_useAgeRanges)
        {
            _okButton.onClick.AddListener(OkOnClick);
            _clearButton.onClick.AddListener(ClearOnClick);
        }
        foreach (var digitButton in _digitButtons)
        {
            // Each lambda captures its own foreach variable, so every button passes its own
            // _digit.
            if (_useAgeRanges)
                digitButton._button.onClick.AddListener(() => RangeButtonOnClick(digitButton._digit));
            else
                digitButton._button.onClick.AddListener(() => DigitOnClick(digitButton._digit));
        }
        SetOkStatus(false);

        // Because the lockout time is saved, a lockout still applies when the window is created
        // again.
        if (ServerTimeManager.instance.GetServerTimeUtcNow() < DataPersister.instance._log.canSelectAgeAgainTime)
        {
            _lockedOut = true;
            FC.Debug.Log("AgeGate: you're already locked out until " + DataPersister.instance._log.canSelectAgeAgainTime);
            ShowErrorMessage(_errorMessageUnderage);
        }
    }

    private void Update()
    {
        // Only the flag is cleared here; the error panel stays visible until the next digit press
        // hides it.
        if (_lockedOut && ServerTimeManager.instance.GetServerTimeUtcNow() >= DataPersister.instance._log.canSelectAgeAgainTime)
            _lockedOut = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        instance = null;

        DeviceNotifs.RegisterForPushNotifications();
    }

    /// <summary>
    /// Shows the close button when showCloseButton is true and hides it otherwise.
    /// </summary>
    public void Fill(bool showCloseButton)
    {
        if (showCloseButton)
        {
            _closeButton.gameObject.SetActive(true);
        }
        else
        {
            _closeButton.gameObject.SetActive(false);
        }
    }

    void ClearOnClick()
    {
        _ageString = string.Empty;
        SetOkStatus(false);
        TextChanged();
    }

    void OkOnClick()
    {
        if (_lockedOut)
        {
            ShowErrorMessage(_errorMessageUnderage);
            return;
        }
        // Range mode skips this check because digit presses, which are the only thing that set
        // _okEnabled to true, never happen there.
        if (!_useAgeRanges && !_okEnabled)
        {
            ShowErrorMessage(_errorMessage);
            return;
        }

        var age = ParseAge();
        if (age == -1)
        {
            SetOkStatus(false);
            return;
        }
        // The underage path applies only before the gate has been passed once; after
        // seenAgeGateScreen is set, any valid age goes through.
        if (age < AGE_REQ && !DataPersister.instance._log.seenAgeGateScreen)
        {
            ShowErrorMessage(_errorMessageUnderage);
            _tries++;
            _resetNextInput = true;
            // The first underage submit sets _tries to 1, stores the age and lets the player
            // retry. The second sets _tries to 2 and locks until server time plus four hours.
            // _tries is not saved, so a new window starts counting at 0.
            if (_tries >= 2)
            {
                FC.Debug.Log("AgeGate: < " + AGE_REQ + " years old, locking out for 4 hours");
                _lockedOut = true;

                DataPersister.instance._log.canSelectAgeAgainTime = ServerTimeManager.instance.GetServerTimeUtcNow().AddHours(4);
            }
            else
            {
                DataPersister.instance._data.age = age;
                FC.Debug.Log("AgeGate: < " + AGE_REQ + " years old, try again");
            }
            return;
        }

        var gender = "unknown";
        if (_maleToggle != null && _femaleToggle != null)
        {
            if (_maleToggle.isOn)
                gender = "male";
            else if (_femaleToggle.isOn)
                gender = "female";
        }
        //in case it was changed from < 13 after 1 tries
        if (_tries == 0)
            DataPersister.instance._data.age = age;

        DataPersister.instance._data.gender = gender;
        DataPersister.instance._log.seenAgeGateScreen = true;
        
        SocialNetworkFacebook.OnSetAge();
        // If the stored age counts as underage, a two-hour re-selection time is saved even though
        // the gate is passed.
        if (DataPersister.instance._data.IsUnderAge())
        {
            DataPersister.instance._log.canSelectAgeAgainTime = ServerTimeManager.instance.GetServerTimeUtcNow().AddHours(2);
        }

        // sub3 is the stored age, which after a failed try is the first underage value, sub4 is
        // the age just submitted, and cnt is the number of failed tries.
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.ftue, TrackingEventType.lobby)
        {
            sub1 = TrackingEventSub1.age_gate,
            sub3 = DataPersister.instance._data.age.ToString(),
            sub4 = age.ToString(),
            sub5 = gender,
            sub6 = name,
            val = Time.time,
            cnt = _tries
        }, true);
        TryHide(false);
    }

    void DigitOnClick(string digit)
    {
        if (_lockedOut)
        {
            ShowErrorMessage(_errorMessageUnderage);
            return;
        }
        if (_resetNextInput)
        {
            _resetNextInput = false;
            _ageString = string.Empty;
        }
        // For example, pressing 1 then 2 gives "12", and a third digit is ignored until Clear or a
        // reset after an error.
        if (_ageString.Length >= 2)
            return; //two-digit limit
        _ageString += digit;
        var age = ParseAge();
        SetOkStatus(age > -1);
        TextChanged();
        HideErrorMessage();
    }

    void RangeButtonOnClick(string lowestAge)
    {
        _ageString = lowestAge;
        OkOnClick();
    }

    void TextChanged()
    {
        _ageText.text = _ageString;
    }

    /// <summary>
    /// If TryParse fails, as on an empty string, age becomes 0, which is below MIN_AGE, so -1 is
    /// returned. Valid results are 1 to 99, so "00" yields -1 and "99" yields 99.
    /// </summary>
    int ParseAge()
    {
        var age = -1;
        int.TryParse(_ageString, out age);
        if (age >= MIN_AGE && age < MAX_AGE)
            return age;
        else
            return -1;
    }

    /// <summary>
    /// Only the button tint changes; the button stays clickable, so OkOnClick rejects a disabled
    /// state itself through _okEnabled.
    /// </summary>
    void SetOkStatus(bool val)
    {
        if (_okButton == null)
            return;
        _okEnabled = val;
        if (!val)
            _okButton.targetGraphic.color = _okButton.colors.disabledColor;
        else
            _okButton.targetGraphic.color = _okButton.colors.normalColor;
    }

    void ShowErrorMessage(string msg)
    {
        _errorText.text = msg;
        _errorPanel.gameObject.SetActive(true);
    }

    void HideErrorMessage()
    {
        _errorPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Range mode always allows hiding; digit mode allows it only while a valid age is entered.
    /// </summary>
    protected override bool CanHide()
    {
        return _useAgeRanges || _okEnabled;
    }
}
