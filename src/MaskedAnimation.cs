/*
 * Passes one unique mask id and mask value to every assigned FCSymbolMask, and does nothing when
 * no mask array is set.
 */
using UnityEngine;

public class MaskedAnimation : MonoBehaviour
{
    public FCSymbolMask[] _masks;

    public void SetMaskId(int uniqueMaskId, int maskMask)
    {
        if (_masks == null)
        {
            return;
        }

        foreach (FCSymbolMask mask in _masks)
        {
            mask.SetUniqueId(uniqueMaskId, maskMask);
        }
    }
}
