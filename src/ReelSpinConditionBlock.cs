/*
 * Holds data for a reel-spin condition block: an array of conditions on symbols, reels, free-spin
 * state, win type and chance, plus nested blocks and negate/or flags for combining them. Only
 * MechanicTriggered carries logic. It looks up a custom mechanic on the slot machine model by the
 * name in _triggeredMechanic and reports whether that mechanic fired.
 */
using UnityEngine;

[System.Serializable]
public class ReelSpinConditionBlock : MonoBehaviour
{
    [System.Serializable]
    public class ReelSpinCondition
    {
        [Header("Symbols required")]
        public SymbolValue[] _values;
        public int _min;
        public int _max;
        public bool _none;
        public bool _checkInitialBoard;
        public bool _tallSymbol;
        public bool _bigSymbolMatch;
        public bool _allSymbolsMatch;

        [Header("Reel Options")]
        public bool _anyReel;
        public bool _thisReel;
        public int[] _reelIds;
        public bool _matchesReelId;

        [Header("Logic options")]
        public bool _negate;

        [Header("Misc")]
        public ReelSpinFreeSpinEnum _freeSpinLogic;
        public ReelSpinWinTypeEnum _winType;
        public bool _willFeatureAnticipate;
        public float _percentChance;
        public int _numSpinsTriggerScatter;
        public int _numSpinsTriggerScatterDuringFreeSpins;

        public bool _cancelSpinBasedOnMidSpinOutcomes = false;

        public bool _cancelSpinHardcore = false;

        public string _triggeredMechanic;
        public int _mechanicArg;

        /// <summary>
        /// Allocated with five slots for every condition and hidden from the inspector.
        /// </summary>
        [HideInInspector]
        public int[] _globalFlags = new int[5];

        /// <summary>
        /// Restores only the listed fields. _none, _checkInitialBoard, the symbol-shape flags,
        /// _willFeatureAnticipate, the cancel flags, the mechanic fields and _globalFlags keep
        /// their current values.
        /// </summary>
        public void Reset()
        {
            _values = null;
            _min = 0;
            _max = 0;
            _anyReel = false;
            _thisReel = false;
            _reelIds = null;

            _matchesReelId = false;
            _negate = false;
            _freeSpinLogic = ReelSpinFreeSpinEnum.DontCare;
            _winType = ReelSpinWinTypeEnum.DontCare;
            _percentChance = 0;
            _numSpinsTriggerScatter = 0;
            _numSpinsTriggerScatterDuringFreeSpins = 0;
        }

        /// <summary>
        /// Returns false for an unknown name, after logging an error. A null name also reaches the
        /// default case. "WildDuel" uses the mechanic's own _triggered flag. The buffalo cases
        /// compare a count against _mechanicArg.
        /// </summary>
        public bool MechanicTriggered()
        {
            CustomMechanics mechanics = null;

            bool triggered = false;

            switch (_triggeredMechanic)
            {
                case "WildDuel":
                    mechanics = SlotMachine.instance._model.GetCustomMechanics<CustomRandomSymbolsWithConditions>();
                    break; 
                case "BuffaloWildReel":
                    CustomBuffaloWilds buffaloWilds = SlotMachine.instance._model.GetCustomMechanics<CustomBuffaloWilds>();
                    if (buffaloWilds != null)
                    {
                        int numWildReels = buffaloWilds.NumWildReels();
                        // && binds tighter than ||. A non-negative _mechanicArg needs an exact
                        // count, so an arg of 2 passes only with 2 wild reels. A negative arg
                        // passes on any count above zero, so -1 passes with 1 wild reel.
                        if (_mechanicArg >= 0 && numWildReels == _mechanicArg || _mechanicArg < 0 && numWildReels > 0)
                        {
                            triggered = true;
                        }
                    }
                    break;
                case "BuffaloExtraWild":
                    CustomBuffaloWilds buffaloWilds1 = SlotMachine.instance._model.GetCustomMechanics<CustomBuffaloWilds>();
                    if (buffaloWilds1 != null)
                    {
                        int numExtraWilds = buffaloWilds1.NumExtraWilds();
                        if (_mechanicArg >= 0 && numExtraWilds == _mechanicArg || _mechanicArg < 0 && numExtraWilds > 0)
                        {
                            triggered = true;
                        }
                    }
                    break;
                default:
                    Debug.LogError("ReelSpinConditionBlock: Mechanic not found: " + _triggeredMechanic);
                    return false;
            }

            // Only the WildDuel branch sets mechanics. If that lookup gives null, the result falls
            // back to triggered, which is still false.
            return mechanics != null ? mechanics._triggered : triggered;
        }
    }

    public ReelSpinCondition[] _conditions;

    public ReelSpinConditionBlock[] _nestedConditions;

    [Header("Logic options")]
    public bool _negate;

    public bool _or;
}
