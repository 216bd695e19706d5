/*
 * Holds one rank's tap, break and epic break effect lists, each as pairs of effect slot and value.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PinataVfxConfig
{
    public List<KeyValuePair<int, int>> _tapEffects;
    public List<KeyValuePair<int, int>> _breakEffects;
    public List<KeyValuePair<int, int>> _epicBreakEffects;

    public PinataVfxConfig()
    {

    }
}
