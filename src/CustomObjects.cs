/*
 * Creates configured prefabs when the slot-machine UI loads and places each under the chosen
 * parent at zero position. Entries can be limited to phone or tablet layouts. Created instances
 * are shown or hidden with the machine's child rendering switch when flagged, and destroyed when
 * this component is destroyed.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class CustomObjects : MonoBehaviour
{
    [Serializable]
    public class ObjectEntry
    {
        public Transform prefab;
        public TargetParent parent;
        public bool useWidescreenFlag;
        /// <summary>
        /// A layout counted as widescreen uses the phone flag, any other layout the tablet flag.
        /// </summary>
        public bool phone = true;
        public bool tablet = true;
        /// <summary>
        /// Only instances with this set follow the machine's child rendering switch.
        /// </summary>
        public bool renderingObject = true;
    }

    public enum TargetParent
    {
        Default, ReelsHolder, UiFront, UiBack, SlotMachine, Root
    }

    public ObjectEntry[] _objects;

    private SlotMachine _slotMachine;
    /// <summary>
    /// Parallel lists: index i in _instances was created from the entry at index i in
    /// _instanceEntries, and OnSetChildRendering relies on that pairing.
    /// </summary>
    private List<Transform> _instances = new List<Transform>();
    private List<ObjectEntry> _instanceEntries = new List<ObjectEntry>();

    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _slotMachine.AddOnUiLoadCallback(OnLoadUi);
        _slotMachine._OnSetChildRendering += OnSetChildRendering;
    }

    void OnSetChildRendering(bool status)
    {
        for (int i = 0, n = _instances.Count; i < n; i++)
        {
            // Destroyed instances are skipped through Unity's null check.
            if (_instances[i] != null && _instanceEntries[i].renderingObject)
            {
                _instances[i].gameObject.SetActive(status);
            }        
        }        
    }

    private void OnLoadUi(UiManagerSlotMachine uiManagerSlotMachine)
    {
        foreach (var item in _objects)
        {
            if (item.prefab != null)
            {
                // With useWidescreenFlag the Brain flag decides; otherwise an aspect ratio of 1.6
                // or more counts as widescreen.
                var widescreen = item.useWidescreenFlag ? Brain._widescreen : Brain._aspectRatio >= 1.6f;

                //Check if object goes to phone or tablet.
                if (widescreen)
                {
                    if (!item.phone)
                    {
                        continue;
                    }
                }
                else
                {
                    if (!item.tablet)
                    {
                        continue;
                    }
                }

                if (item.prefab == null)
                {
                    FC.Debug.LogWarning("Null found.");
                    continue;
                }

                var instance = Instantiate(item.prefab);

                Transform parent = null;
                switch (item.parent)
                {
                    case TargetParent.Default:
                        parent = this.transform;
                        break;
                    case TargetParent.ReelsHolder:
                        parent = _slotMachine._reelsHolder;
                        break;
                    case TargetParent.UiFront:
                        // Falls back to the main UI root when there is no front root.
                        parent = uiManagerSlotMachine._uiFrontRoot != null ?
                            uiManagerSlotMachine._uiFrontRoot.transform : uiManagerSlotMachine._uiRoot.transform;
                        break;

                    case TargetParent.UiBack:
                        parent = uiManagerSlotMachine._uiBehindRoot.transform;
                        break;
                    case TargetParent.SlotMachine:
                        parent = SlotMachine.instance.transform;
                        break;
                    case TargetParent.Root:
                        parent = SlotMachine.instance.transform;
                        break;
                }

                instance.parent = parent;

                // Root sets the world position to the origin, while every other parent puts the
                // instance at the parent's local origin.
                if (item.parent == TargetParent.Root)
                {
                    instance.position = Vector3.zero;
                }
                else
                {
                    instance.localPosition = Vector3.zero;
                }

                _instances.Add(instance);
                _instanceEntries.Add(item);
            }
        }
    }

    private void OnDestroy()
    {
        _slotMachine.OnLoadUi -= OnLoadUi;
        _slotMachine._OnSetChildRendering -= OnSetChildRendering;
        foreach (var item in _instances)
        {
            // Instances that were already destroyed are skipped.
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        _instances.Clear();
        _instanceEntries.Clear();
    }
}
