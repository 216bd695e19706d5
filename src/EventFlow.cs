/*
 * Fires a custom flow event carrying a serialized name with int, float and string values when the
 * flow checks this step, and never asks for a reels-stopped step.
 */
using Sirenix.OdinInspector;

public class EventFlow : FlowMechanics, IRequireSlotMachine {
    public SlotMachine _slotMachine {get; set;}

    [System.Serializable]
    public class Arg {
        public string _name;
        public int _int;
        public float _float;
        public string _string;
    }
    
    [System.Serializable]
    public class Settings {
        public Arg _arg = new Arg();
    }

    public Settings _settings = new Settings();

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);
        _slotMachine = _flow._slotMachine;
    }

    public override bool ShouldRun() {
        // The event goes out during the ShouldRun check itself. It returns false because the class
        // keeps the base ReelsHaveStopped, which yields nothing.
        _slotMachine.EmitCustomFlowEvent(_settings._arg);
       
        return false;
    }
}
