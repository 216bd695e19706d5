/*
 * Lets bet menu buttons move the bet up to the respins mechanic's respin-assist threshold, or back
 * just below it. In Awake, an assist button is disabled, relabelled and resized to _newButtonWidth
 * when its threshold does not match the bet at the looked-up index.
 */
using UnityEngine;
using UnityEngine.UI;

public class RespinAssistBetChanger : MonoBehaviour {
    public bool _assistButton;
    public TextBoxProxy _text;
    public Button _button;
    public float _newButtonWidth;

    CustomInstaPayRespins _mechanic;

    void Awake() 
    {
        _mechanic = SlotMachine.instance._model.GetCustomMechanics<CustomInstaPayRespins>();
        if(_mechanic == null)
        {
            FC.Debug.LogError("RespinAssistBetChanger.Awake: Missing CustomInstaPayRespins mechanic.");
        }

        if(_assistButton)
        {
            // Round-trips the threshold through a bet index. If the bet at that index differs from
            // the threshold, the button is disabled.
            int betIndex = SlotMachine.instance._model.GetBetIndexForAmount(_mechanic._respinAssistBetThreshold);
            double betForRespinAssist = SlotMachine.instance._model.GetBetAmountForIndex(betIndex);

            if(betForRespinAssist != _mechanic._respinAssistBetThreshold)
            {
                _button.interactable = false;
                _text.text = "LEVEL UP TO UNLOCK THIS BET";
                RectTransform rt = _button.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(_newButtonWidth, rt.sizeDelta.y);
            }
        }
    }

    public void SetBetForRespinAssist()
    {
        double trueBetAmount = SlotMachine.instance._model._currentBetAmount;

        // At or above the threshold there is nothing to change.
        if(trueBetAmount >= _mechanic._respinAssistBetThreshold)
            return;

        SlotMachine.instance.SetBetIndexByAmount(_mechanic._respinAssistBetThreshold);
    }

    public void SetBetForRegularPlay()
    {
        double trueBetAmount = SlotMachine.instance._model._currentBetAmount;

        // Already below the threshold, so the bet stays as it is.
        if(trueBetAmount < _mechanic._respinAssistBetThreshold)
            return;

        int requiredBetIndex = SlotMachine.instance._model.GetBetAmountIndexForBet(
            _mechanic._respinAssistBetThreshold);

        // -1 because we need the bet BEFORE respin assist bet so that our ChangeBetIndex goes down one index
        SlotMachine.instance.ChangeBetIndex(
            -(SlotMachine.instance._model._currentBetAmountIndex - (requiredBetIndex - 1)),
            false);
    }
}
