/*
 * Serializable override wrapper that lets a LobbyConfig value replace a base configuration.
 */
using UnityEngine;



[System.Serializable]
public class LobbyConfigOvr : OverrideField<LobbyConfig>
{
    public LobbyConfigOvr() { }
    public LobbyConfigOvr(LobbyConfig val) : base(val) { }
}
