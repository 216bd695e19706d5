/*
 * Base for custom window animations; FullScreenWindow yields their returned instructions.
 */
using System;
using UnityEngine;

public abstract class FullScreenWindowAnimator : MonoBehaviour
{
    public abstract YieldInstruction Show(object sender, Action cb = null);
    public abstract YieldInstruction Hide(object sender, Action cb = null);
}
