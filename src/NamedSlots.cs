/*
 * Keeps an inspector list of named transforms, each with a default plugin and a runtime active
 * one; lookup returns the first slot with the exact name, or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NamedSlots : MonoBehaviour {
    [Serializable]
    public class Slot {
        public string _name;
        public Transform _t;
        public UIPlugin _default;

        public UIPlugin _active { get; set; }
    }

    public List<Slot> _slots = new List<Slot>();

    public Slot GetNamedSlot(string slotName) {
        return _slots.Find(s => s._name == slotName);
    }
}
