/*
 * Plays the wild multiplier reveal as a coroutine. After a delay, it spawns the full-reel
 * animation and sound and plays the special off-screen animation on each wild that took part in a
 * multiplied payline. After the full animation time, it switches those wild symbols to an
 * alternative payline animation. ShouldRunView gates the sequence on the spin summary's
 * WILD_MULTIPLIER value exceeding 1. The slot machine instance is cached in Awake, so it must
 * exist by then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WildMultiplierRevealAnimation : MonoBehaviour
{
    public Transform _fullReelAnimation;
    public FCSoundClip _fullReelAnimationSound;
    public FCSoundClip _symbolAnimationSound;
    public SymbolAnimation _alternativePaylineAnimation;

    [Header("Animation Config")]
    public float _delay;
    public float _fullAnimTime;
    public float _symbolSoundDelay;

    private SlotMachine _sm;

    public static string WILD_MULTIPLIER_KEY = "WILD_MULTIPLIER";

    private void Awake()
    {
        _sm = SlotMachine.instance;
    }

    public bool ShouldRunView()
    {
        if (_sm._model._currentSpinResultSummary.GetMechanicData<float>(WILD_MULTIPLIER_KEY) > 1f)
        {
            return true;
        }
        return false;
    }

    public IEnumerator OnReelsStopBlocking()
    {
        yield return new WaitForSeconds(_delay);

        FCUtils.InstantiateAsChild(_fullReelAnimation, _sm._reelsHolder, true);
        AudioPlayer.instance.PlaySoundEffect(_fullReelAnimationSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

        List<ReelSymbol2D> animatingSymbols = new List<ReelSymbol2D>();
        // Only paylines carrying a multiplier above 1 are examined, and within each only the first
        // _count positions, the matched part of the line, whose original symbol was Hi_Wild.
        for (int i = 0, n = _sm._lastPaylineResults.Count; i < n; i++)
        {
            var payline = _sm._lastPaylineResults[i];
            if (payline._multiplier > 1)
            {
                for (int j = 0, c = payline._processPaylineData._originalSymbols.Length; j < c; j++)
                {
                    if (j < payline._count && payline._processPaylineData._originalSymbols[j] == SymbolValue.Hi_Wild)
                    {
                        var symbol = ReelManagerView.instance.GetVisibleSymbol(new SymbolPosition(payline._reelPositions[j], payline._symbolPositions[j])) as ReelSymbol2D;
                        OffScreenCameras.instance.PlayAnimation(symbol, OffScreenCameras.AnimationSource.Special, null, null, true, false);
                        animatingSymbols.Add(symbol);
                    }
                }
            }
        }

        // Starts after _symbolSoundDelay, so it can line up with the symbol animations started
        // above.
        AudioPlayer.instance.PlaySoundEffect(_symbolAnimationSound, _symbolSoundDelay, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

        yield return new WaitForSeconds(_fullAnimTime);

        for (int i = 0, n = animatingSymbols.Count; i < n; i++)
        {
            // Works on a copy so the symbol's current data is replaced rather than mutated.
            // Clearing the static and expanding prefabs leaves the alternative animation as the
            // only prefab GetAnimationPrefab can return.
            var newSD = new SymbolSpriteData(animatingSymbols[i]._SpriteData);
            animatingSymbols[i].ClearData();
            newSD._symbolAnimationPrefab = _alternativePaylineAnimation;
            newSD._expandingSymbolAnimation = null;
            newSD._symbolStaticPrefab = null;
            string animName = _alternativePaylineAnimation.name;
            animatingSymbols[i].SetSpriteData(newSD, false, null, animName);
            // The instance is renamed to the prefab's name, matching the name passed to
            // SetSpriteData, and its mask is bound to the symbol's own reel.
            animatingSymbols[i]._symbolAnimation.name = animName;
            animatingSymbols[i]._symbolAnimation.SetMaskIdToReel(animatingSymbols[i]._VisibleSymbolPosition._reel);
        }

        animatingSymbols.Clear();
    }
}
