/*
 * The base Show and Hide do no animation and call the completion callback at once if one is given;
 * subclasses override them, and data is ignored here.
 */
using System;
using UnityEngine;

public abstract class CustomAnimator : MonoBehaviour
{
    public virtual void Show(AnimatedBehaviour ui, Action completeCb, params object[] data)
    {
        if (completeCb != null)
        {
            completeCb();
        } 
    }

    public virtual void Hide(AnimatedBehaviour ui, Action completeCb, params object[] data)
    {
        if (completeCb != null)
        {
            completeCb();
        }
    }
}
