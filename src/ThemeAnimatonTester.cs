/*
 * Adds one debug button per configured test animation to the first page of the options debug
 * screen, and a press instantiates that animation's prefab under a parent chosen by the entry's
 * target setting. The handler is attached in Awake and removed in OnDestroy, so buttons come only
 * from live instances.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class ThemeAnimatonTester : MonoBehaviour
{
    [Serializable]
    public class TestAnimation
    {
        public string _animName;
        public GameObject _anim;
        public CustomObjects.TargetParent _parent;
    }

    public TestAnimation[] _anims;
    
    void Awake()
    {
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
    }
    
    void OnDestroy()
    {
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        for (int i = 0, iLen = _anims.Length; i < iLen; i++)
        {
            // Copied into a per-iteration local so each button's delegate captures its own entry
            // rather than the shared loop index.
            TestAnimation anim = _anims[i];
            buttons.Add(debug.AddButton("Test " + anim._animName, delegate()
            {
                PlayAnimation(anim);
            }, true, OptionsScreenDebugButtons.Visiblity.Both));
        }
    }

    void PlayAnimation(TestAnimation anim)
    {
        UiManagerSlotMachine uiManager = SlotMachine.instance._uiManagerSlotMachine;
        Transform parent = null;
        
        switch (anim._parent)
        {
            case CustomObjects.TargetParent.Default:
                parent = transform;
                break;
            case CustomObjects.TargetParent.ReelsHolder:
                parent = SlotMachine.instance._reelsHolder;
                break;
            case CustomObjects.TargetParent.UiFront:
                // Falls back to the main UI root when no front root exists.
                parent = uiManager._uiFrontRoot != null? uiManager._uiFrontRoot.transform : uiManager._uiRoot.transform;
                break;
            case CustomObjects.TargetParent.UiBack:
                parent = uiManager._uiBehindRoot.transform;
                break;
            case CustomObjects.TargetParent.SlotMachine:
                parent = SlotMachine.instance.transform;
                break;
            // Root resolves to the same slot machine transform as SlotMachine.
            case CustomObjects.TargetParent.Root:
                parent = SlotMachine.instance.transform;
                break;
        }

        // Target values not handled above leave parent null, so nothing is spawned.
        if (parent != null)
        {
            FCUtils.InstantiateAsChild(anim._anim.transform, parent, true);
        }
    }
}
