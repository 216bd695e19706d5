/*
 * Serializable override wrapper that lets a GameGeneration value replace a base setting.
 */
using UnityEngine;

[System.Serializable]
public class GameGenerationOvr : OverrideField<GameGeneration>
{
	public GameGenerationOvr() { }
	public GameGenerationOvr(GameGeneration val) : base(val) { }
}
