/*
 * A serialized tuning asset for a slot machine with an animal meter and a bonus game. It holds
 * chances, prize modifiers, round definitions, shake and timing values, plus throw-away
 * percentages. The only logic here is the debug flag lookup and a helper that picks a round's
 * prize by type.
 */
using Sirenix.OdinInspector;
using System.Linq;
using UnityEngine;

public class SonicTuning : ScriptableObject {
  /// <summary>
  /// Two chance arrays for wild stacks, kept in separate lists for the first and second stack.
  /// </summary>
  public float[] _firstWildStackChance;
  public float[] _secondWildStackChance;
  [Header("Slot Machine")]
  public float _animalBetMod = 1f;
  public bool _useTigerMechanicForAnimals;
  public bool _animalsMustBeSameRow;
  // If this is true, Animals Awarded (3 of a kind on warpstone reels) during Free Spins will not 
  // add points to the Animal point meter. This is so that animal awards triggered during stringwinz 
  // do not result in animal bonus games
  public bool _disableAnimalBonusPointsDuringFreeSpins;
  public float _captureAnimalChance = 0.5f;
  public SymbolValue[] _animalSymbols;
  /// <summary>
  /// Defaults to 3 animals before a bonus.
  /// </summary>
  public int _animalsNeededForBonus = 3;
  
  [Header("Bonus Game")]
  public int _sonicLives;
  public int _hitsForJackpot;
  public double _jackpotAmount;
  public double _chickenPrizeMod;
  public double _squirrelPrizeMod;
  public double _rabbitPrizeMod;
  /// <summary>
  /// Per-round multipliers and round definitions, with separate weight lists for levels.
  /// </summary>
  public float[] _roundMultipliers;
  public BonusGameRound[] _rounds;
  public float[] _eggmanLevelWeights;
  public float[] _roundLevelWeights;
  /// <summary>
  /// Duration, vibrato and per-axis strength, in the argument shape DOTween shake calls take.
  /// </summary>
  public float _shakeDuration;
  public int _shakeVibrato;
  public Vector3 _shakeStrength;

  [Header("Machine tuning")]
  public float _ptaSpinsWithNoAnimals;
  public float  _ptaNormalWinsWithAnimals;
  public float  _ptaNormalWinsWithNoAnimals;
  public float  _ptaFreeSpinsWinsWithAnimals;
  public float _percentThrowAwayWins;
  public float _ptaBucket0;
  public float _percentThrowAwayBucket1;
  public float _percentThrowAwayBucket2;
  public float _percentThrowAwayBucket3;
  public float _percentThrowAwayBucket4;
  public float _percentThrowAwayBucket5;
  public float _percentThrowAwayBucket6;
  public float _percentThrowAwayBucket7;
  public float _percentThrowAwayBucket8;
  public float _percentThrowAwayBucket9;
  public float _percentThrowAwayBucket10;
  public float _percentThrowAwayBucket11;
  public float _percentThrowAwayBucket12;
  public float _percentThrowAwayBucket13;
  public float _percentThrowAwayBucket14;
  public float _percentThrowAwayMisses;
  public float _percentThrowAwayAnyFreeSpins;
  public float _ptaNormalWinsNoFreeSpins;
  public float _ptaMoreThan7FreeSpinWins;
  public float _pta7FreeSpinWins;
  public float _pta0FreeSpinTrigger;
  public float _pta1FreeSpinTrigger;
  public float _pta2FreeSpinTriggers;
  /// <summary>
  /// Defaults to 3 free spin triggers.
  /// </summary>
  public int _maxFreeSpinTriggers = 3;
  public float _ptaFreeSpinsWith0Wins;
  public float _ptaFreeSpinsWith1Wins;
  public float _ptaFreeSpinsWith2Wins;
  public float _ptaFreeSpinsWith3Wins;
  public float _ptaFreeSpinsWith4Wins;

  public bool _wildStacksEnabled = true;
  public bool _noRespinsOnWildStack = true; // No respins if player has wild stack if this is on
  /// <summary>
  /// Shared static reference; nothing in this class assigns it.
  /// </summary>
  public static SonicTuning instance;
  
  [Header("Debug")]
  public bool _reelIndexLogging;
  
  public static bool ReelIndexLogging() {
    // Returns false when no instance is assigned, so callers need no null check of their own.
    return instance != null && instance._reelIndexLogging;
  }
  
  
  [System.Serializable]
  public class BonusPrize {
    /// <summary>
    /// The prize type, which also serves as this entry's display text through ToString.
    /// </summary>
    public SonicBonusGame.PrizeType _type;
    public int _numPrizes;
    
    public override string ToString() {
      return _type.ToString();
    }
  }

  [System.Serializable]
  public class BonusGameRound {
    /// <summary>
    /// Each round lists its prizes, with at most one entry expected per prize type.
    /// </summary>
    public BonusPrize[] _prizes;

    public BonusPrize GetPrizeForType(SonicBonusGame.PrizeType prizeType) {
      // Single throws unless exactly one prize in the round has the requested type.
      return _prizes.Single(p => p._type == prizeType);
    }
  }
  
  /// <summary>
  /// Defaults to 2 locked reels in total.
  /// </summary>
  public int _totalLockedReelsAllowed = 2;
  
  /// <summary>
  /// Default pause and count-up durations for the prize reveal and the end sequence.
  /// </summary>
  public float _pauseBeforePrizeReveal = 1f;
  public float _pauseAfterPrizeReveal = 2f;
  public float _endCountUpTime = 3f;
  public float _endPauseTime = 2f;
  public float _endJackpotPauseTime = 2f;
}
