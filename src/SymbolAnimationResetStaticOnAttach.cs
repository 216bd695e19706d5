/*
 * Puts a symbol back into its static state each time it is attached, by calling MakeStatic from
 * the OnAttach event; the handler is removed on destroy.
 */
using UnityEngine;

public class SymbolAnimationResetStaticOnAttach : MonoBehaviour
{
    private SymbolAnimation _anim;

    private void Awake()
    {
        _anim = GetComponent<SymbolAnimation>();

        if (_anim != null)
        {
            _anim.OnAttach += OnAttach;
        }
    }

    private void OnDestroy()
    {
        if (_anim != null)
        {
            _anim.OnAttach -= OnAttach;
        }
    }

    private void OnAttach(SymbolAnimation anim, ReelSymbol sym)
    {
        anim.MakeStatic();
    }
}
