/*
 * A serialized registry of one table's parts that PinballGame and PinballPlunger read, including
 * flippers, ball start, launch direction, plunger, lane trigger, drop targets and prize groups.
 */
using System.Collections.Generic;
using UnityEngine;

public class PinballObjects : MonoBehaviour
{
    [System.Serializable]
    public class PrizeGroup
    {
        public string _name;
        public PinballPrize[] _prizes;
        public PinballPrize _groupPrize;
    }

    public PinballFlipper[] _leftFlippers;
    public PinballFlipper[] _rightFlippers;
    public Transform _ballStart;
    public Transform _ballForce;
    public PinballPlunger _plunger;
    public PinballPlungerTrigger _trigger;
    public PinballDropTarget[] _dropTargets;
    public List<PrizeGroup> _groups;

    public PrizeGroup GetGroup(string grName)
    {
        // Returns the first group with a matching name, or null if none matches.
        return _groups.Find(g=> g._name == grName);
    }
}
