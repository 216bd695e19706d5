/*
 * Plays the on-screen part of a symbol-swap mechanic. After a start delay, it gives each visible
 * reel symbol at the mechanic's swap positions the sprite data of the replacement symbol, then
 * starts that symbol's special offscreen animation. It then plays a transform sound and waits
 * again. Init must run before ShouldRun or RunView, because both read the mechanic object fetched
 * there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlteredBeastMechanicView : CustomMechanicsView
{
    public float _startDelay;
    public float _animDelay;

    public FCSoundClip _transformSound;

    private AlteredBeastMechanic _mechanic;

    protected override void Init()
    {
        base.Init();

        _mechanic = SlotMachine.instance._model.GetCustomMechanics<AlteredBeastMechanic>();
    }

    protected override void Unload()
    {
        base.Unload();
    }

    public override bool ShouldRun()
    {
        // The view runs only when the model produced at least one swap position; a null list
        // counts the same as an empty one.
        return _mechanic._swapPositions != null && _mechanic._swapPositions.Count > 0;
    }

    public override IEnumerator RunView()
    {
        yield return new WaitForSeconds(_startDelay);

        SymbolValue replaceSymbol = _mechanic._replaceSymbol;
        SymbolSpriteData spriteData = SlotMachine.instance._model._symbolCollectionManagerModel.GetSpriteIdForSymbolId(replaceSymbol);

        List<SymbolPosition> symbolPositions = _mechanic._swapPositions;
        bool didReset = false;
        foreach(SymbolPosition pos in symbolPositions)
        {
            ReelSymbol symbolView = ReelManagerView.instance.GetVisibleSymbol(pos);
            symbolView.ClearData();
            symbolView.SetSpriteData(spriteData);

            // Only the offscreen entry of the first swapped symbol has its special skeletons
            // activated and reset, and this happens before that symbol's PlayAnimation call.
            if(!didReset)
            {
                OffScreenCameras.SymbolEntry offscreenSymbol = OffScreenCameras.instance.GetExistingOffscreenSymbol(symbolView, OffScreenCameras.AnimationSource.Special);
                if (offscreenSymbol != null)
                {
                    foreach (SkeletonAnimation anim in offscreenSymbol._animation._special1AnimatedChildren._animations)
                    {
                        anim.gameObject.SetActive(true);
                        anim.Reset();
                    }
                }
                didReset = true;
            }

            OffScreenCameras.instance.PlayAnimation(symbolView, OffScreenCameras.AnimationSource.Special, null, null, true);
        }

        AudioPlayer.instance.PlaySoundEffect(_transformSound);

        // Keeps the coroutine open so that anything waiting on RunView also waits for the
        // animation time.
        yield return new WaitForSeconds(_animDelay);
    }
}
