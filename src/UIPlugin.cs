/*
 * Moves this object under a named slot of a chosen UI holder and records itself as that slot's
 * occupant. GetSlots finds the holder object and reads its NamedSlots component; the holder is
 * found by singleton, by object name or by component type. Plug looks up the slot by name, runs a
 * one-shot OnBeforePlugTrigger, reparents according to the PlugBehaviour, calls the OnPlug hook
 * and marks the slot active. With auto-plug on, Start plugs automatically and deactivates the
 * object when no slot can be taken. UnPlug and OnDestroy clear the slot's occupant.
 */
using System;
using UnityEngine;

public class UIPlugin : MonoBehaviour
{
    public enum TargetUI
    {
        SlotMachineUI,
        TopBar,
        BottomBar,
        NamedGameObject,
        GameObjectWithMonoBehaviour
    }

    public enum PlugBehaviour
    {
        ResetTransform,
        ResetTransformStretched,
        KeepWorldPosition,
        Custom
    }

    [SerializeField] private TargetUI _targetUI;
    [SerializeField] private string _targetUIParam;
    [SerializeField] private PlugBehaviour _plugBehaviour;
    [SerializeField] private string _slotName;
    [SerializeField] private bool _autoPlug;

    public NamedSlots.Slot _slot { get; private set; }

    /// <summary>
    /// Invoked with the slot just before reparenting and then cleared, so a handler runs for a
    /// single plug only.
    /// </summary>
    public Action<NamedSlots.Slot> OnBeforePlugTrigger;

    protected virtual void Start()
    {
        if (_autoPlug)
        {
            // Plug returns false when the holder or slot is missing or the slot is already
            // occupied, so in those cases the object is hidden.
            bool isPlugNeeded = Plug();
            if (!isPlugNeeded)
                gameObject.SetActive(false);
        }
    }

    protected virtual void OnDestroy()
    {
        if (_slot != null)
            _slot._active = null;
    }

    public bool Plug()
    {
        NamedSlots slots = GetSlots();

        if (slots != null)
        {
            var slot = slots.GetNamedSlot(_slotName);

            return Plug(slot);
        }

        return false;
    }

    private bool Plug(NamedSlots.Slot slot)
    {
        if (slot == null)
        {
            ZENLANIX.Debug.LogError("Slot not found: " + _slotName, this);
            return false;
        }

        // Only auto-plugging refuses an occupied slot. An explicit Plug call takes the slot over
        // and replaces its _active occupant.
        if (_autoPlug && slot._active != null)
            return false;

        if (OnBeforePlugTrigger != null)
        {
            OnBeforePlugTrigger(slot);
            OnBeforePlugTrigger = null;
        }

        _slot = slot;

        // Reparenting happens before OnPlug, so overrides already see the new parent and
        // transform.
        Parent(transform, _slot._t);
        OnPlug();

        _slot._active = this;

        return true;
    }

    /// <summary>
    /// Does not reparent or clear _slot. The transform stays under the slot; only the slot's
    /// occupant is released and the OnUnPlug hook runs.
    /// </summary>
    public void UnPlug()
    {
        if (_slot != null)
            _slot._active = null;

        OnUnPlug();
    }

    protected virtual void OnPlug() { }
    protected virtual void OnUnPlug() { }

    protected virtual void CustomPlugBehavoiur(Transform child, Transform parent)
    {
        //if you are custom you must override to do something
    }

    protected NamedSlots GetSlots()
    {
        GameObject targetUI = null;

        if (_targetUI == TargetUI.SlotMachineUI)
            targetUI = SlotMachine.instance._uiManagerSlotMachine.gameObject;
        else if (_targetUI == TargetUI.TopBar)
            targetUI = LobbyTopBar.instance.gameObject;
        else if (_targetUI == TargetUI.BottomBar)
            targetUI = LobbyBottomBar.instance.gameObject;
        else if (_targetUI == TargetUI.NamedGameObject)
            targetUI = GameObject.Find(_targetUIParam);
        else if (_targetUI == TargetUI.GameObjectWithMonoBehaviour)
        {
            // _targetUIParam is resolved as a type name, and the first object found of that type
            // is used. If that object is not a MonoBehaviour, the holder stays null and the error
            // below is logged.
            var objectsOfType = FindObjectOfType(Type.GetType(_targetUIParam));
            if (objectsOfType != null)
            {
                var monoBehaviourOfType = objectsOfType as MonoBehaviour;
                if (monoBehaviourOfType != null)
                    targetUI = monoBehaviourOfType.gameObject;
            }
        }

        // A holder without a NamedSlots component yields null here, and no error is logged.
        if (targetUI != null)
            return targetUI.GetComponent<NamedSlots>();

        ZENLANIX.Debug.LogError("Couldn't find holder GameObject: " + _targetUI, this);
        return null;
    }

    protected void Parent(Transform child, Transform parent)
    {
        switch (_plugBehaviour)
        {
            case PlugBehaviour.ResetTransform:
                // Passing false ignores the old world pose, and the local reset then places the
                // child at the slot origin with unit scale and no rotation.
                child.SetParent(parent, false);
                child.localPosition = Vector3.zero;
                child.localScale = Vector3.one;
                child.localRotation = Quaternion.identity;
                break;

            case PlugBehaviour.ResetTransformStretched:
                child.SetParent(parent, false);
                child.localPosition = Vector3.zero;
                child.localScale = Vector3.one;
                child.localRotation = Quaternion.identity;

                var rect = child as RectTransform;
                if (rect != null)
                {
                    // For UI elements, anchors spanning 0 to 1 with zero offsets make the child
                    // fill the slot's rect.
                    rect.anchoredPosition = Vector2.zero;
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.one;
                    rect.offsetMin = Vector2.zero;
                    rect.offsetMax = Vector2.zero;
                }
                break;

            case PlugBehaviour.KeepWorldPosition:
                child.SetParent(parent, true);
                break;

            case PlugBehaviour.Custom:
                // The base implementation does nothing, so in Custom mode the child is not
                // reparented unless a subclass overrides this method.
                this.CustomPlugBehavoiur(child, parent);
                break;
        }
    }
}
