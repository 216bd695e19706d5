/*
 * Creates a background instance as a custom mechanics view and destroys it on unload. Init uses
 * the tablet prefab only on non-widescreen screens and only when one is assigned. It picks the
 * parent from _parent, instantiates the prefab there, and keeps the instance's
 * FreeSpinsBackgroundChangeController. ToggleFreeSpinsBackground forwards free-spin state to that
 * controller.
 */
using UnityEngine;



public class CustomBackgroundChanger : CustomMechanicsView
{
	Transform _instance;
	FreeSpinsBackgroundChangeController _background;
	public Transform _customBackground;
	public Transform _customBackgroundTablet;
	public CustomObjects.TargetParent _parent;

	protected override void Init()
	{
		Transform prefab = Brain._widescreen || _customBackgroundTablet == null ? _customBackground : _customBackgroundTablet;
		var uiSlotMachine = SlotMachine.instance._uiManagerSlotMachine;

        Transform parent = null;
        switch (_parent)
        {
            case CustomObjects.TargetParent.Default:
                parent = transform;
                break;

            case CustomObjects.TargetParent.ReelsHolder:
                parent = SlotMachine.instance._reelsHolder;
                break;

            case CustomObjects.TargetParent.UiFront:
                // Falls back to the main UI root when the slot machine has no front UI root.
                parent = uiSlotMachine._uiFrontRoot != null ? uiSlotMachine._uiFrontRoot.transform : uiSlotMachine._uiRoot.transform;
                break;

            case CustomObjects.TargetParent.UiBack:
                parent = uiSlotMachine._uiBehindRoot.transform;
                break;

            case CustomObjects.TargetParent.SlotMachine:
                parent = SlotMachine.instance.transform;
                break;

            // Root and SlotMachine both parent to the slot machine. A value with no case here
            // leaves the parent null.
            case CustomObjects.TargetParent.Root:
                parent = SlotMachine.instance.transform;
                break;
        }

		Transform instance = FCUtils.InstantiateAsChild(prefab, parent, true);
		_instance = instance;
        _background = instance.GetComponent<FreeSpinsBackgroundChangeController>();
	}

	protected override void Unload()
	{
		if (_instance != null)
		{
			Destroy(_instance.gameObject);
		}		
	}

	public void ToggleFreeSpinsBackground(bool active)
	{
		// Needs Init to have run on a prefab that carries the controller; otherwise _background is
		// null.
		_background.ToggleFreeSpinsBackground(active);
	}
}
