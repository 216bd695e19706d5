/*
 * Sets the number of bonus game plays from the count of scatters hit. After each spin, the first
 * minigame payline's count is matched against _playsMap, and the first pair with that count sets
 * _minigamePlays. For example, pairs 3→8 and 4→12 with four hits give 12. With no match the value
 * is left unchanged, and with no minigame payline the count is 0.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public sealed class CustomBonusGamePlays : CustomMechanics
{
	[Serializable]
	public class ScatterPlaysPair
	{
		public int scatters;
		public int plays;
	}

	public ScatterPlaysPair[] _playsMap;

	public SymbolValue _bonusSymbol = SymbolValue.Hi_Bonus;

	protected override void Init()
	{
		base.Init();
		_model.OnPostProcessSpinResults += OnPostProcessSpinResults;
	}

	public override void Unload()
	{
		base.Unload();
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
	}

	private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
	{
		List<PaylineResult> bonusPaylines = summary._minigamePaylines;
		int scatterHits = bonusPaylines.Count == 0 ? 0 : bonusPaylines[0]._count;

		for (int i = 0, length = _playsMap.Length; i < length; i++)
		{
			if (_playsMap[i].scatters == scatterHits)
			{
				summary._minigamePlays = _playsMap[i].plays;
				break;
			}
		}

	}
}
