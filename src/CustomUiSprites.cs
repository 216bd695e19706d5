/*
 * Each time the slot machine loads a theme, puts this component's sprite sets on the lobby top bar
 * and the machine's bottom bar, where a swapper exists. On destroy it unsubscribes and restores
 * the default sprites of the top bar only.
 */
using UnityEngine;

public class CustomUiSprites : MonoBehaviour
{
    public TopBarSprites _topBarSprites;
    public BottomBarSprites _bottomBarSprites;
    
    private void Awake()
    {
        SlotMachine.instance.OnLoad += OnMachineLoad;
    }

    private void OnMachineLoad(SlotMachineThemeConfig theme)
    {
        if (LobbyTopBar.instance._spriteSwapper != null)
        {
            LobbyTopBar.instance._spriteSwapper.SwapSprites(_topBarSprites);
        }
        
        if (SlotMachine.instance._uiManagerSlotMachine._spriteSwapper != null)
        {
            SlotMachine.instance._uiManagerSlotMachine._spriteSwapper.SwapSprites(_bottomBarSprites);
        }
    }

    private void OnDestroy()
    {
        SlotMachine.instance.OnLoad -= OnMachineLoad;
        if (LobbyTopBar.instance._spriteSwapper != null)
        {
            LobbyTopBar.instance._spriteSwapper.RestoreDefault();
        }
    }
}
