/*
 * Drives one treasure node in the quest UI. Init picks closed or opened visuals, fills the reward
 * text, and stores a click callback. OnClick later runs that callback and switches the node to its
 * opened look.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class TimedEventQuestTreasureNode : MonoBehaviour {
    [HeaderAttribute("UI")]
    public SkeletonAnimation             _anim;
    public GameObject                   _openStatic;
    public Button                        _button;
    public GameObject                    _toolTipRoot;
    public TextBoxProxy                  _rewardTextCoins;
    public TextBoxProxy                  _rewardTextCards;
    public string                        _rewardTextPrefix;

    [HeaderAttribute("Animation Names")]
    public string                        _openAnimName;
    public string                        _openLoopAnimName;

    private Action                       _onClickCb;


    /// <summary>
    /// The onClick block at the end sets the button state in both branches, overriding the false
    /// set for complete nodes. The reward is read only when the node is not complete.
    /// </summary>
    public void Init(bool complete, TimedEventQuestsManager.TimedEventQuestMissionReward reward, Action onClick = null) {
        if (complete) {
            _button.interactable = false;
            _openStatic.SetActive(true);
            _anim.gameObject.SetActive(false);
            _toolTipRoot.SetActive(false);
        } else {
            _openStatic.SetActive(false);
            _anim.gameObject.SetActive(true);
            _toolTipRoot.SetActive(true);

            _rewardTextCoins.text = _rewardTextPrefix + reward._coinReward.ToString("N0");

            // A card total of 1500 shows as the prefix plus "1,500" under an en-US culture. A
            // total of zero hides the card line.
            if (reward.GetCardTotal() > 0) {
                _rewardTextCards.gameObject.SetActive(true);
                _rewardTextCards.text = _rewardTextPrefix + reward.GetCardTotal().ToString("N0");
            } else {
                _rewardTextCards.gameObject.SetActive(false);
            }
        }

        if (onClick != null) {
            _onClickCb = onClick;
            _button.interactable = true;
        } else {
            _button.interactable = false;
        }
    }

    public void ShowOpenAnimation() {
        _anim.state.SetAnimation(0, _openAnimName, true);
    }

    public void OnClick() {
        if (_onClickCb != null) {
            _onClickCb();
            // Disabling the button stops the callback from firing again through it.
            _button.interactable = false;
            _openStatic.SetActive(true);
            _anim.gameObject.SetActive(false);
            _toolTipRoot.SetActive(false);
        }
    }
}
