/*
 * Displays one quest as a row with description, progress text and bar, reward amount and a collect
 * button, in one of three states: in progress, complete but not collected, or collected. The
 * three-argument Init stores type and icon and then calls the one-argument Init, which caches the
 * bar's full width and calls UpdateProgress. Pressing collect asks DailyChallengeManager for the
 * reward, sprays coins on success and notifies the owner through OnCollect. GetDescriptionText
 * builds the label from _questType, so that field must be set before Init(quest) runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeView : MonoBehaviour 
{
    /// <summary>
    /// Set in the inspector or by the three-argument Init; DailyChallengeWindow uses it to find
    /// this view's quest.
    /// </summary>
    public Quest.Type _questType;
    public RectTransform _progressBarFill;
    public TextBoxProxy _descriptionText;
    public TextBoxProxy _progressBarText;
    public TextBoxProxy _progressBarTextCollected;
    public TextBoxProxy _rewardText;
    public GameObject _rewardCollected;
    public Button _collectButton;
    public TextBoxProxy _buttonText;
    public Transform _spewStartT;

    public Image _icon;
    /// <summary>
    /// Bar width at zero progress; UpdateProgress scales from here up to the cached full width.
    /// </summary>
    public float _minBarWidth;
    Quest _quest;
    /// <summary>
    /// Full bar width read from sizeDelta in Init, before UpdateProgress resizes the bar.
    /// </summary>
    float _progressBarFillWidth;
    /// <summary>
    /// Raised on every collect press, whether or not the grant succeeded.
    /// </summary>
    public Action OnCollect;

    public void Init(Quest quest, Quest.Type questType, Sprite icon)
    {
        _questType = questType;
        if (_icon != null)
        {
            _icon.sprite = icon;
        }
        Init(quest);
    }

    public void Init(Quest quest)
    {
        _quest = quest;
        _descriptionText.text = GetDescriptionText();
        if (_progressBarFill != null)
        {
            _progressBarFillWidth = _progressBarFill.sizeDelta.x;
        }
        UpdateProgress();
        if (_collectButton != null)
        {
            _collectButton.onClick.AddListener(OnCollectPressed);
        }
    }

    void OnCollectPressed()
    {
        bool success = DailyChallengeManager.GiveRewardForQuest(_quest);
        if (success)
        {
            // Coins are sprayed only when the grant succeeds; the button is disabled and the row
            // marked collected either way.
            SpewManager.instance.SpewCoinsLoop(0.75f, _spewStartT, Vector3.zero, CreditBalance.instanceTotalCredits, Vector3.zero, _quest.GetCoinWinnings(), false, true, string.Empty, false);
        }
        if (OnCollect != null)
        {
            OnCollect();
        }
        if (_buttonText != null)
        {
            _buttonText.text = "Complete";
        }
        if (_collectButton != null)
        {
            _collectButton.interactable = false;
        }
        FCUtils.SafeSetStatus(_rewardCollected, true);
        if (_progressBarTextCollected != null)
        {
            // The collected-style label takes over the current progress text and the normal label
            // is hidden.
            _progressBarTextCollected.text = _progressBarText.text;
            _progressBarText.gameObject.SetActive(false);
        }
    }

    public void UpdateProgress()
    {
        _rewardText.text = _quest.GetCoinWinnings().ToString("N0");
        if (_progressBarText != null)
        {
            _progressBarText.text = String.Format("{0}/{1}", _quest._progress, _quest._quantity);
        }
        if (_progressBarFill != null)
        {
            // Width grows linearly from _minBarWidth to the full width: with min 20, full 300 and
            // 40% progress, 20 + 280 × 0.4 = 132. The bar is hidden while progress is 0.
            _progressBarFill.sizeDelta = new Vector2(_minBarWidth + (_progressBarFillWidth - _minBarWidth) * (float)_quest.GetProgressPercent(), _progressBarFill.sizeDelta.y);
            _progressBarFill.gameObject.SetActive(_quest._progress > 0);
        }
        // Complete and collected gives a disabled "Complete" button and the collected marker;
        // complete but not collected shows the button for collecting; incomplete hides the button
        // and the marker.
        bool isComplete = _quest.IsComplete();
        if (isComplete)
        {
            if (DailyChallengeManager.IsCollected(_quest))
            {
                if (_buttonText != null)
                {
                    _buttonText.text = "Complete";
                }
                if (_collectButton != null)
                {
                    _collectButton.interactable = false;
                }
                FCUtils.SafeSetStatus(_rewardCollected, true);
                if (_progressBarTextCollected != null)
                {
                    _progressBarTextCollected.text = _progressBarText.text;
                    _progressBarText.gameObject.SetActive(false);
                }
            }
            else
            {
                FCUtils.SafeSetStatus(_collectButton, true);
            }
        }
        else
        {
            if (_collectButton != null)
            {
                _collectButton.gameObject.SetActive(false);
            }
            FCUtils.SafeSetStatus(_rewardCollected, false);
        }
    }

    public string GetDescriptionText()
    {
        // Quest types without a case get the label "Not Supported".
        switch (_questType)
        {
            case Quest.Type.SpinX:
            {
                return string.Format("Spin {0:N0} Times", _quest.GetQuantity());
            }
            case Quest.Type.BigWinX:
            {
                return string.Format("{0:N0} Big Wins", _quest.GetQuantity());
            }
            case Quest.Type.FreeSpinXTriggers:
            {
                return string.Format("{0:N0} Free Spins", _quest.GetQuantity());
            }
            case Quest.Type.PinataX:
            {
                return string.Format("Collect Pinata {0:N0} Times", _quest.GetQuantity());
            }
            case Quest.Type.CompleteOthers:
            {
                return string.Format("Complete {0:N0} Challenges", _quest.GetQuantity());
            }
            default:
                return "Not Supported";
        }
    }

    /// <summary>
    /// Opens the same footprint window as DailyChallengeWindow.TryShowWindow, but without its
    /// tuning-data check.
    /// </summary>
    public static void TryShowWindow()
    {
        WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.dailyChallengeWindow, null, BusyBehaviour.Queue, 0);
    }
}
