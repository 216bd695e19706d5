/*
 * Attaches this plugin's win-area UI pieces to shared singletons when plugged and detaches them
 * when unplugged. OnPlug hands the bet and free-spin areas to the UI manager and the text boxes
 * and coin animation to the CreditBalance instances. It also hands the last-win images to
 * SwappableBottomBarSprites if present, then stops any running WinAreaAnimator at once. OnUnPlug
 * undoes the same assignments, checking the UI manager, both CreditBalance instances and
 * SwappableBottomBarSprites for null first.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinAreaUIPlugin : UIPlugin
{
    [SerializeField]
    [Header("Custom Parts")]
    CanvasGroup _betArea;
    [SerializeField]
    CanvasGroup _freeSpinArea;
    [SerializeField]
    TextBoxProxy _lastWinTextBox;
    [SerializeField]
    TextBoxProxy _freeSpinTextBox;
    [SerializeField]
    CoinHitAnimation _coinHitAnimation;
    [SerializeField]
    Image _lastWinArea;
    [SerializeField]
    Image[] _lastWinAreaSides;

    protected override void OnPlug()
    {
        // OnPlug does not null-check the UI manager or the CreditBalance instances, so they must
        // exist when the plugin is plugged.
        UiManagerSlotMachine uiManager = SlotMachine.instance._uiManagerSlotMachine;

        uiManager.SetBetArea(_betArea);
        uiManager.SetFSArea(_freeSpinArea);
        CreditBalance.instanceLastWin._addAnimation = _coinHitAnimation;
        CreditBalance.instanceLastWin._textBox = _lastWinTextBox;
        CreditBalance.instanceFreeSpin._textBox = _freeSpinTextBox;

        var swappables = uiManager.GetComponent<SwappableBottomBarSprites>();
        if (swappables != null)
        {
            swappables._lastWinArea = _lastWinArea;
            swappables._lastWinAreaSides = _lastWinAreaSides;
            swappables._lastWinVfx = _coinHitAnimation;
        }
        
        var winAreaAnimator = GetComponent<WinAreaAnimator>();
        if (winAreaAnimator != null)
        {
            winAreaAnimator.StopInstant();
        }
    }

    protected override void OnUnPlug()
    {
        UiManagerSlotMachine uiManager = SlotMachine.instance._uiManagerSlotMachine;
        if (uiManager != null)
        {
            uiManager.SetBetArea(null);
            uiManager.SetFSArea(null);
        }

        if (CreditBalance.instanceLastWin != null)
        {
            CreditBalance.instanceLastWin._addAnimation = null;
            CreditBalance.instanceLastWin._textBox = null;
        }
        if (CreditBalance.instanceFreeSpin != null)
        {
            CreditBalance.instanceFreeSpin._textBox = null;
        }

        if (uiManager != null)
        {
            var swappables = uiManager.GetComponent<SwappableBottomBarSprites>();
            if (swappables != null) {
                swappables._lastWinArea = null;
                // The sides get an empty array rather than null.
                swappables._lastWinAreaSides = new Image[0];
                swappables._lastWinVfx = null;
            }
        }
    }
}
