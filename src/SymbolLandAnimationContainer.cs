/*
 * Hands its serialized entry list to the SymbolLandAnimation singleton on Awake, replacing the
 * active entries, and logs an error if the singleton does not exist yet.
 */
using System.Collections.Generic;
using UnityEngine;

public class SymbolLandAnimationContainer : MonoBehaviour
{
    public List<SymbolLandAnimation.AnimationEntry> _animations = new List<SymbolLandAnimation.AnimationEntry>();

    void Awake()
    {
        if (SymbolLandAnimation.instance != null)
        {
            SymbolLandAnimation.instance.NewDataLoaded(_animations);
        }
        else
        {
            ZENLANIX.Debug.LogError("SymbolLandAnimation not created.");
        }
    }
}
