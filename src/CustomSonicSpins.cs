using System;
using System.Collections.Generic;

/// <summary>
/// Captures the animals of the Sonic theme: three of one animal symbol on the board (in one row when
/// the tuning asks for it) fill the next capsule with that animal, worth the bet times the tuning's
/// animal bet mod. When every capsule is full the bonus game is won, and the capsules empty once it
/// has been played. Captured animals feed the bonus game's prizes (GetAverageAnimalBonusValue).
/// </summary>
public sealed class CustomSonicSpins : CustomMechanics
{
	public const string ANIMAL_VALUE_KEY = "animalValue";

	public event Action<AnimalData> OnNewAnimalCaptured;

	public SonicTuning _tuning;

	private AnimalData[] _capturedAnimals;

	protected override void Init()
	{
		SonicTuning.instance = _tuning;
		_capturedAnimals = new AnimalData[_tuning._animalsNeededForBonus];
		ResetAnimals();
		_model.OnPostProcessSpinResults += OnPostProcessSpinResults;
		_model._onBonusGamePlayed += OnBonusGamePlayed;
	}

	public override void Unload()
	{
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
		_model._onBonusGamePlayed -= OnBonusGamePlayed;
	}

	/// <summary>
	/// One entry a capsule; an empty capsule holds SymbolValue.None.
	/// </summary>
	public AnimalData[] GetCapturedAnimals()
	{
		return _capturedAnimals;
	}

	public double GetAverageAnimalBonusValue()
	{
		double sum = 0;
		int count = 0;
		foreach (AnimalData animal in _capturedAnimals)
		{
			if (animal._symbolValue != SymbolValue.None)
			{
				sum += animal._value;
				count++;
			}
		}
		return count > 0 ? sum / count : 0;
	}

	void ResetAnimals()
	{
		for (int i = 0; i < _capturedAnimals.Length; i++)
		{
			_capturedAnimals[i] = new AnimalData() { _position = i, _symbolValue = SymbolValue.None };
		}
	}

	void OnBonusGamePlayed(int played)
	{
		if (_capturedAnimals[_capturedAnimals.Length - 1]._symbolValue != SymbolValue.None)
		{
			ResetAnimals();
		}
	}

	void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
	{
		_triggered = false;
		if (_model._isFreeSpinningOrWonFreeSpins && _tuning._disableAnimalBonusPointsDuringFreeSpins)
		{
			return;
		}
		int free = Array.FindIndex(_capturedAnimals, a => a._symbolValue == SymbolValue.None);
		if (free < 0)
		{
			return;
		}

		foreach (SymbolValue animalSymbol in _tuning._animalSymbols)
		{
			SymbolPosition[] capsules = FindThree(animalSymbol, board);
			if (capsules == null)
			{
				continue;
			}
			if (UnityEngine.Random.value >= _tuning._captureAnimalChance)
			{
				return;
			}

			AnimalData animal = _capturedAnimals[free];
			animal._symbolValue = animalSymbol;
			animal._capsulePosition = capsules;
			animal._value = (double)_model._lastBetAmount * _tuning._animalBetMod;
			_triggered = true;
			summary.SetMechanicData(ANIMAL_VALUE_KEY, animal);
			if (free == _capturedAnimals.Length - 1)
			{
				summary._minigamePlays++;
			}
			if (OnNewAnimalCaptured != null)
			{
				OnNewAnimalCaptured(animal);
			}
			return;
		}
	}

	/// <summary>
	/// The first three cells holding symbol, in reel order, or in one row when the tuning asks for
	/// it; null when there are fewer.
	/// </summary>
	SymbolPosition[] FindThree(SymbolValue symbol, SymbolSpriteData[][] board)
	{
		List<SymbolPosition> positions = SlotMachineSpinResolverModel.GetSymbolPositions(symbol, board);
		if (_tuning._animalsMustBeSameRow)
		{
			foreach (SymbolPosition first in positions)
			{
				List<SymbolPosition> row = positions.FindAll(p => p._position == first._position);
				if (row.Count >= 3)
				{
					return row.GetRange(0, 3).ToArray();
				}
			}
			return null;
		}
		return positions.Count >= 3 ? positions.GetRange(0, 3).ToArray() : null;
	}
}
