/*
 * Sets the information bar's alpha every frame. A forced value from ForceHide or ForceShow wins
 * until VisibleReset restores -1. Otherwise, and only under the game-settings flag, the bar shows
 * when neither the last-win nor the free-spin display has text and hides when either does; if
 * either display is missing, the bar stays hidden.
 */
using ZENLANIX;
using Sirenix.OdinInspector;
using UnityEngine;

public class InformationMessagesSwitcher : MonoBehaviour
{
    //created this to handle dorbetor edge case swith it's back

    float _overrideAlpha = -1;

    public void ForceHide()
    {
        _overrideAlpha = 0;
    }

    public void ForceShow()
    {
        _overrideAlpha = 1;
    }

    public void VisibleReset()
    {
        _overrideAlpha = -1;
    }

    private void Update()
    {
        if (_overrideAlpha >= 0)
        {
            var infoMsg = SlotMachine.instance._uiManagerSlotMachine._informationMessages;
            if (infoMsg != null)
                infoMsg.alpha = _overrideAlpha;
            return;
        }

        if (GameSettings.instance._isSegaOrAtlanta)
        {
            float visibility = 0;

            var LW = CreditBalance.instanceLastWin;
            var FSW = CreditBalance.instanceFreeSpin;
            if (LW != null && FSW != null)
            {
                // A null text box and an empty one both count as showing nothing.
                if (LW._textBox == null || (LW._textBox != null && LW._textBox.text == string.Empty))
                {
                    if (FSW._textBox == null || (FSW._textBox != null && FSW._textBox.text == string.Empty))
                    {
                        visibility = 1;
                    }
                    else
                    {
                        visibility = 0;
                    }
                }
                else
                {
                    visibility = 0;
                }
            }

            var infoMsg = SlotMachine.instance._uiManagerSlotMachine._informationMessages;
            if (infoMsg != null)
                infoMsg.alpha = visibility;
        }
    }
}
