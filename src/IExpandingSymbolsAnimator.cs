/*
 * Base view that subclasses implement to animate an expanding symbol on a reel.
 */
using UnityEngine;

public abstract class IExpandingSymbolsAnimator : CustomMechanicsView
{
    public abstract void Animate(ReelController2D reel, ReelSymbol symbol, SymbolAnimation animPrefab, Vector3 startPos, float expandTime, int expandingIndex);
}
