/*
 * Hides the reel divider objects while this intro exists and shows them again on destroy. Dividers
 * are found by their CustomTag value under the slot machine's reel holder and cached. If none are
 * found, the search runs again on the next call.
 */
using System.Collections.Generic;
using UnityEngine;

public class SMB3FreeSpinsIntro : MonoBehaviour
{
    private List<GameObject> dividers = new List<GameObject>();

    private void Awake()
    {
        SetDividers(false);
    }

    private void OnDestroy()
    {
        SetDividers(true);
    }

    private void SetDividers(bool active)
    {
        if (dividers.Count == 0)
        {
            CustomTag[] dividerTags = SlotMachine.instance._reelsHolder.GetComponentsInChildren<CustomTag>();
            
            foreach(CustomTag t in dividerTags)
            if (t._tag == "divider")
            {
                dividers.Add(t.gameObject);
            }
        }

        foreach(GameObject d in dividers)
        {
            FCUtils.SafeSetStatus(d, active);
        }
    }
}
