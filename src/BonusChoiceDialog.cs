/*
 * Presents the choice between free spins and a bonus respin, and applies the picked option to the
 * slot machine state. Awake caches the respin mechanic, the optional free-spins-end flow and the
 * big-win sound view, and hides the timed quest UI; Close shows that UI again before destroying
 * the dialog. RespinChoice can subscribe ResetSpins to the machine's end-of-spin event, and that
 * handler then runs after every spin sequence until the mechanic reports that its bonus reels were
 * used.
 */
using UnityEngine;

public class BonusChoiceDialog : MonoBehaviour
{
    public ReelSpinSequence _respinSequence;

    private SingleSymbolReelRespinsBase _mechanic;
    private FreeSpinsEndFlow _freeSpinsEndFlow;
    private GenericBigWinSounds _bigWinSounds;

    private void Awake()
    {
        _mechanic = SlotMachine.instance._model.GetCustomMechanics<SingleSymbolReelRespinsBase>();
        
        SlotMachineFlow slotMachineFlow = Core.Get<SlotMachineFlow>();
        if(slotMachineFlow != null)
        {
            _freeSpinsEndFlow = slotMachineFlow.GetMechanics<FreeSpinsEndFlow>();
        }        
        
        _bigWinSounds = SlotMachine.instance.GetMechanicsView<GenericBigWinSounds>();

        if (TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests())
        {
            TimedEventQuestsManager.instance.HideUI();
        }
    }

    public void FreeSpinChoice()
    {
        // Writes the same free spin count into both the current spin summary and the model's
        // count, then turns on the free spin UI areas.
        SlotMachine.instance._model._currentSpinResultSummary._freeSpins = _mechanic._freeSpinsAmount;
        SlotMachine.instance._model._numFreeSpins = _mechanic._freeSpinsAmount;
        SlotMachine.instance._uiManagerSlotMachine._useFreeSpinAreas = true;
        SlotMachine.instance._uiManagerSlotMachine.SetFreeSpinUiEnabled(true);
    }

    public void RespinChoice()
    {
        if (ServerSpinsManager.UseServerSpins)
        {
            ServerSpinsManager.AddToIndex(1);
            ServerSpinsManager._useServerSpinsOverride = false;
            // ResetSpins stays subscribed until it sees the bonus reels used, so the server-spin
            // override stays off across every sequence before that.
            SlotMachine.instance.OnEndOfSpinSequenceDone += ResetSpins;
        }
        
        _mechanic._useBonusRespinReels = true;
        CustomSlotMachineButtonSound._skipStartSoundOnce = true;
        ReelSpinManager.instance._forcedReelSpinSequence = _respinSequence;
        
        if(_freeSpinsEndFlow != null)
        {
            _freeSpinsEndFlow._disableBannerThisSequence = true;
        }
   
        if(_bigWinSounds != null)
        {
            _bigWinSounds._disableFreeSpinSoundThisSequence = true;
        }
    }

    private void ResetSpins()
    {
        if (_mechanic._usedBonusReels)
        {
            ServerSpinsManager._useServerSpinsOverride = true;
            SlotMachine.instance.OnEndOfSpinSequenceDone -= ResetSpins;
        }
    }

    public void Close()
    {
        if (TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests())
        {
            TimedEventQuestsManager.instance.ShowUI();
        }
        Destroy(gameObject);
    }
}
