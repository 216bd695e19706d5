/*
 * Serializable override wrapper that lets a LobbyCardSettings array replace a base array.
 */
using UnityEngine;


[System.Serializable]
public class LobbyCardSettingsArrOvr : OverrideField<LobbyCardSettings[]>
{
	public LobbyCardSettingsArrOvr() { }
	public LobbyCardSettingsArrOvr(LobbyCardSettings[] val) : base(val) { }
}
