/*
 * Inspector-set catalogue of spin sequences: weighted pools for generic, scatter and miss spins,
 * conditional sequences, fixed free, special and quick-stop sequences, plus suspense, win and
 * sound tuning values. Its methods report whether a weighted pool holds a sequence with a given
 * stats name and let a configured list of symbol values stand in for scatters.
 * ReelSpinInfo.PlaySFX reads _useOverride, IsSearchedForSymbolValue, _customLandingSounds and
 * _oneMoreSoundReelCutoff while playing landing sounds.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class ReelSpinSequenceWithProbability
{
	public float probability;	//out of 100
	public float percentNoSuspense;
	public double minWinRatio;
	public double maxWinRatio;
	public ReelSpinSequence sequence;
	
	/// <summary>
	/// Sets only probability, sequence and percentNoSuspense; the win ratio bounds stay zero.
	/// </summary>
	public ReelSpinSequenceWithProbability(float prob, ReelSpinSequence seq, float perNoSuspense)
	{
		probability = prob;
		sequence = seq;
		percentNoSuspense = perNoSuspense;
	}
}

[Serializable]
public class SpinDoctorSpinSequence
{
	public float _minWinRatio;
	public ReelSpinConditionBlock[] _conditions;
	public ReelSpinSequence _sequence;
	public SlotMachineModel.SpinType[] _extraSpinTypes;
}

public class ReelSpinList : MonoBehaviour
{
	public List<ReelSpinSequenceWithProbability> _genericSequences;
	public List<ReelSpinSequenceWithProbability> _genericSequences2;
	public List<ReelSpinSequenceWithProbability> _scatterSequences;
	public List<ReelSpinSequenceWithProbability> _scatterMissSequences;
	public List<ReelSpinSequenceWithProbability> _normalMissSequences;
	public List<ReelSpinSequenceWithProbability> _backupMissSequences;
	public SpinDoctorSpinSequence[] _spinDoctorList;

	public SingleReelSequence _appendFiller;
	public SingleReelSequence _appendSequence;

	public ReelSpinSequence _normalSpinNoSuspense;
	public ReelSpinSequence _freeSpinSequence;
	public ReelSpinSequence _specialSpinSequence;
	public ReelSpinSequence _quickStop;
	public ReelSpinSequence _quickStopFreeSpins;
	public ReelSpinSequence _quickStopSpecialSpins;
	public GameObject _reelAnticipationEffect;
	public GameObject _reelAnticipationEffectSecondary;
	public ReelSpinConditionBlock[] _scatterAnticipateConditions;
	
	#region ODIN
	public bool _strictMidSpinOutcomes = false;
	public bool _powerfulSymbolOverride = false;
	public bool _classicCutting = false;
	public bool _useOverride;
	public bool _useBoth;
	/// <summary>
	/// Symbol values that stand in for _suspenseOverrideReplace; both lookup methods read its
	/// Count, so it must be non-null.
	/// </summary>
	public List<SymbolValue> _suspenseOverrideFind;

	public float _percentTryGenericSequences2 = 1f;

	public SymbolValue _suspenseOverrideReplace = SymbolValue.Hi_Scatter;

	public VfxOverride[] _vfxOverrides;
	public CustomMovementConfig[] _customMovementConfigs;
	public ReelSpinMovementConfiguration[] _movementConfigOverrides;
	/// <summary>
	/// PlaySFX plays one-more and two-more voice lines only on reels whose index is below this, so
	/// reels 0 to 3 by default.
	/// </summary>
	public int _oneMoreSoundReelCutoff = 4;
	
	[System.Serializable]
	public class CustomMovementConfig
	{
		public ReelSpinMovement _movement;
		public float _time;
	}
	
	[System.Serializable]
	public class VfxOverride
	{
		public ReelSpinVFXConfiguration _oldVfx;
		public ReelSpinVFXConfiguration _newVfx;
	}
	
	[Header("Suspense tuning numbers")]
	public float _suspenseWinLevel;
	public float _percentNoSuspenseWhenShouldBe;
	public float _percentSuspenseWhenShouldNotBe;
	public float _suspenseOnMissPercent;
	public float _suspenseOnBackupMissPercent;
	public float _suspenseOnScatterMissPercent;
	public float _suspenseOnScatterHitPercent;

	[Header("Win sequence numbers")]
	public float _bigWinAmount;
	public float _megaWinAmount;
	public float _epicWinAmount;
	public float _fiveOfAKindAudioAmount;
	public float _randomExclamationAmount;

	[Header("Sounds")]
	public CustomLandingSound[] _customLandingSounds;
	
	[System.Serializable]
	public class CustomLandingSound
	{
		public SymbolValue _value;
		public FCSoundClip _sound;
	}
	#endregion
	
	/// <summary>
	/// Matches on _statsName; a null or empty list gives false.
	/// </summary>
	private bool CheckListForNamedSpin(List<ReelSpinSequenceWithProbability> list, string name)
	{
		if(list == null || list.Count == 0) return false;
		for (int i = 0, j = list.Count; i < j; ++i)
		{
			if(list[i].sequence._statsName == name) return true;
		}
		return false;
	}

	/// <summary>
	/// Searches the six weighted pools in order and stops at the first hit; the conditional list
	/// and the single sequences are not checked. An empty name gives false.
	/// </summary>
	public bool HasSpinWithName(string name)
	{
		if (!StringExtensions.IsNotEmpty(name)) return false;
		return CheckListForNamedSpin(_genericSequences, name)
				|| CheckListForNamedSpin(_genericSequences2, name)
				|| CheckListForNamedSpin(_scatterSequences, name)
				|| CheckListForNamedSpin(_scatterMissSequences, name)
				|| CheckListForNamedSpin(_normalMissSequences, name)
				|| CheckListForNamedSpin(_backupMissSequences, name);
	}

	/// <summary>
	/// Returns a new array where the first value equal to _suspenseOverrideReplace becomes the
	/// first searched-for value and the rest are appended: [A, Scatter, B] with find [X, Y] gives
	/// [A, X, B, Y]. The input is not changed, and with no match or an empty find list it is
	/// returned as is.
	/// </summary>
	public SymbolValue[] GetConvertedSymbolValues(SymbolValue[] values)
	{
		if (_suspenseOverrideFind.Count == 0)
		{
			return values;
		}
		
		for(int i = 0, j = values.Length; i < j; ++i)
		{
			if (values[i] == _suspenseOverrideReplace)
			{
				List<SymbolValue> valuesList = values.ToList();
				valuesList[i] = _suspenseOverrideFind[0];
				
				for (int k = 1; k < _suspenseOverrideFind.Count; ++k)
				{
					valuesList.Add(_suspenseOverrideFind[k]);
				}
				
				return valuesList.ToArray();
			} 
		}
		
		return values;
	}

	/// <summary>
	/// Linear membership test on _suspenseOverrideFind.
	/// </summary>
	public bool IsSearchedForSymbolValue(SymbolValue value)
	{
		for (int i = 0, j = _suspenseOverrideFind.Count; i < j; ++i)
		{
			if (_suspenseOverrideFind[i] == value)
			{
				return true;
			}
		}
		return false;
	}
}
