/*
 * Tracks the player's level and the XP toward the next level, reading and writing both through
 * persisted data. LoadTuningData works out the level cap and parses text tables for level
 * thresholds, XP-per-bet rates and near-cap threshold multipliers. RestoreFromDataPersister later
 * supplies the persisted data, and a coroutine started at tuning load waits for it. Bets flow
 * through AddExperienceFromBetAmount and AddExperienceRaw into CheckForLevelUp, while
 * IncrementLevel advances the level and carries surplus XP over.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class ExpManagerModel {

  public const double EXP_PERCENT_FROM_BET = 0.8;
  public const double EXP_MODIFIER_FOR_STAR = 0.2;
  /// <summary>
  /// Threshold returned once the level index runs past the loaded level table.
  /// </summary>
  private const double MAX_EXP_NEXT_LEVEL = 667320000000;

  /// <summary>
  /// Pairs an XP threshold with XP rates per unfiltered bet index.
  /// </summary>
  public struct XpPerBetByXpReq {
    public double xpReq;
    public List<float> betMod;

    public override string ToString() {
      var sb = new StringBuilder();
      for ( int i = 0, iMax = betMod.Count; i < iMax; ++i ) {
        sb.Append( betMod[i].ToString( "N2" ) );
        sb.Append( "," );
      }
      return string.Format( "xpReq({0:N0}) mods({1})", xpReq, sb );
    }
  }

  public List<double> _expLevels;

  public bool _enabled {
    get {
      return _expLevels != null;
    }
  }

  private int _levelCap;

  public double _expAmount {
    get {
      return _pd.xpAmount;
    }
    // Ignored while no level table is loaded; otherwise also refreshes the saved fill fraction,
    // capped at 1, so 500 of 2000 gives 0.25.
    set {
      FC.Debug.Log( "_expAmount: " + value.ToString( "N2" ) );
      if ( !_enabled ) {
        return;
      }
      _pd.xpAmount = value;
      _pd.xpPercent = Math.Min( 1, _pd.xpAmount / GetXpForNextLevel() );
    }
  }

  public int _expLevel {
    get {
      return _pd.xpLevel;
    }
    set {
      _pd.xpLevel = value;
    }
  }

  private ObscuredDouble __nextExpAmount;
  public double _nextExpAmount {
    get {
      return __nextExpAmount;
    }
    set {
      __nextExpAmount = value;
    }
  }

  public event Action<int> _onLevelIncreased;

  private List<List<float>> _xpPerBetMatrix;
  private List<XpPerBetByXpReq> _xpPerBetByXpReq;
  private XpPerBetByXpReq _currentXpBerBetByXpReqMod;

  private Dictionary<int, int> _dynamicLevelToSpikeDict;
  private SlotMachineModel _slotMachine;
  private PersistedData _pd;
  private TournamentDataManager _tdm;
  private Brain _brain;

  public ExpManager _view;

  public ExpManagerModel( ExpManager view ) {
    _view = view;
    _brain = Brain.instance;
    _brain.OnCreatedSlotMachineModel += OnCreatedSlotMachineModel;
    _tdm = Brain.instance._tdm;
  }

  private void OnCreatedSlotMachineModel( SlotMachineModel slotMachineModel ) {
    _slotMachine = slotMachineModel;
  }

  /// <summary>
  /// A levelCap of 0 means the cap is worked out from playable themes. When themes unlock by level,
  /// 12 themes with base modifier 1 and multiplier 3 give max(20, 33) = 33. Otherwise a base of 40
  /// plus 2 extra themes × 3 gives max(50, 46) = 50.
  /// </summary>
  internal void LoadTuningData( TuningData tuning ) {
    if ( tuning.levelCap == 0 ) {
      int currentThemes = UiManager.instance.GetNumPlayableThemes();
      int themeDiff = currentThemes - GameConsts.instance.INITIAL_THEMES.Count;
      int baseSkuMod = GameSettings.instance._isClassic && !GameSettings.instance._unlockThemesByLevel ? 6 : 1;
      if ( GameSettings.instance._unlockThemesByLevel ) {
        _levelCap = Math.Max( 20, (currentThemes - baseSkuMod) * tuning.multiplierForLevelCap );
      } else {
        _levelCap = Math.Max( 50, tuning.baseSkuValueForLevelCap + (themeDiff * tuning.multiplierForLevelCap) );
      }
    } else {
      _levelCap = tuning.levelCap;
    }
    LoadTextData( tuning.xpLevels, _levelCap );
    if ( GameSettings.instance._isLights || GameSettings.instance._isBbc ) {
      LoadXpPerBetByXpReqData( tuning.xpPerBet );
    } else {
      LoadXpPerBetData( tuning.xpPerBet );
    }
    LoadDynamicLevelCapSpikeData( tuning.dynamicLevelCapSpike );
    Brain.instance._levelUpModel.ProcessTuningData( tuning.jackpotPrizesPick2, _levelCap );
    if ( _enabled ) {
      Brain.instance.StartCoroutine( WaitForPersistedData() );
    }
  }

  /// <summary>
  /// Polls each frame until RestoreFromDataPersister sets _pd. It then rescales XP to the saved
  /// fraction of the current threshold and pushes only the difference to the view.
  /// </summary>
  private IEnumerator WaitForPersistedData() {
    while ( _pd == null ) {
      yield return 1;
    }
    if ( _pd.xpPercent > 0 ) {
      _expAmount = GetXpForNextLevel() * _pd.xpPercent;
      double diff = _expAmount - _view._expAmountView;
      _view.AddExperienceToView( diff );
    }
  }

  /// <summary>
  /// Numbers are read in pairs, and the second number of each pair becomes the threshold for the
  /// next level index, so pairs 1,100 and 2,250 yield [100, 250]. Reading stops after levelCap + 2
  /// entries, which matches the list capacity.
  /// </summary>
  private void LoadTextData( string xpLevels, int levelCap ) {
    if ( xpLevels == null ) {
      return;
    }
    _expLevels = new List<double>( levelCap + 2 );
    FC.Debug.Log( "ExpManagerModel: LoadTextData, level cap = " + levelCap );
    int count = 0;
    int level = -1;
    string[] pair = new string[2];
    foreach ( Match match in Regex.Matches( xpLevels, "([\\d]+)(?:[,\n\r]*)" ) ) {
      pair[count] = match.Groups[1].Value;
      count++;
      if ( count == 2 ) {
        count = 0;
        char c = pair[0][0];
        if ( c == ' ' || c == '#' || c == '/' ) {
          continue;
        }
        level++;
        _expLevels.Add( double.Parse( pair[1] ) );
        if ( level > levelCap ) {
          break;
        }
      }
    }
  }

  /// <summary>
  /// Each number joins the current row, and any separator other than a lone comma starts a new row.
  /// So 0.5,1 then 0.6,1.2 on the next line gives two rows plus a trailing empty one.
  /// </summary>
  private void LoadXpPerBetData( string xpPerBet ) {
    if ( string.IsNullOrEmpty( xpPerBet ) ) {
      return;
    }
    _xpPerBetMatrix = new List<List<float>>();
    int row = 0;
    _xpPerBetMatrix.Add( new List<float>() );
    foreach ( Match item in Regex.Matches( xpPerBet, "(\\d*\\.?\\d+)([,\n\r]*)" ) ) {
      _xpPerBetMatrix[row].Add( float.Parse( item.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture ) );
      if ( item.Groups[2].Value != "," ) {
        row++;
        _xpPerBetMatrix.Add( new List<float>() );
      }
    }
  }

  private void LoadXpPerBetByXpReqData( string txt ) {
    if ( string.IsNullOrEmpty( txt ) ) {
      return;
    }
    _xpPerBetByXpReq = new List<XpPerBetByXpReq>();
    bool isXpReq = true;
    int modIndex = 0;
    foreach ( Match current in Regex.Matches( txt, "(\\d*\\.?\\d+)([,\n\r]*)" ) ) {
      if ( isXpReq ) {
        XpPerBetByXpReq item = new XpPerBetByXpReq {
          xpReq = double.Parse( current.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture ),
          betMod = new List<float>()
        };
        _xpPerBetByXpReq.Add( item );
        if ( current.Groups[2].Value != "," ) {
          isXpReq = false;
        }
        continue;
      }
      // The struct is copied, but betMod is a list reference, so the Add reaches the stored entry.
      XpPerBetByXpReq item2 = _xpPerBetByXpReq[modIndex];
      item2.betMod.Add( float.Parse( current.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture ) );
      if ( current.Groups[2].Value != "," ) {
        modIndex = 0;
      } else {
        ++modIndex;
      }
    }
    if ( PersistedDataLoaded() ) {
      CacheXpPerBetByXpReqData();
    }
  }

  /// <summary>
  /// Picks the first entry whose threshold is at least the current level's threshold, so entries
  /// must be in ascending order. Past all of them the last entry is used; an empty list leaves the
  /// selection unchanged.
  /// </summary>
  private void CacheXpPerBetByXpReqData() {
    if ( _xpPerBetByXpReq != null ) {
      XpPerBetByXpReq lastReq = new XpPerBetByXpReq();
      for ( int i = 0, iMax = _xpPerBetByXpReq.Count; i < iMax; ++i ) {
        XpPerBetByXpReq curXpBerBetByXpReqMod = _xpPerBetByXpReq[i];
        lastReq = curXpBerBetByXpReqMod;
        if ( _nextExpAmount <= curXpBerBetByXpReqMod.xpReq ) {
          FC.Debug.Log( string.Format( "ExpManager: setting xp per bet by xp req mod to: idx({0}) {1}", i, curXpBerBetByXpReqMod ) );
          _currentXpBerBetByXpReqMod = curXpBerBetByXpReqMod;
          return;
        }
      }
      // use the highest
      if ( lastReq.betMod != null ) {
        FC.Debug.LogFormat( "ExpManager: falling back to highest mod: {0:N0}, {1}", _nextExpAmount, lastReq );
        _currentXpBerBetByXpReqMod = lastReq;
      }
    }
  }

  /// <summary>
  /// Each match needs digits, a comma, one whitespace character, then digits. The key counts levels
  /// below the cap and the value multiplies that level's threshold. A repeated key makes
  /// Dictionary.Add throw.
  /// </summary>
  private void LoadDynamicLevelCapSpikeData( string xpSpikeData ) {
    _dynamicLevelToSpikeDict = new Dictionary<int, int>();
    if ( StringExtensions.IsEmpty( xpSpikeData ) ) {
      return;
    }
    foreach ( Match item in Regex.Matches( xpSpikeData, "([\\d]+)[\\,][\\s]([\\d]+)" ) ) {
      _dynamicLevelToSpikeDict.Add( int.Parse( item.Groups[1].Value ), int.Parse( item.Groups[2].Value ) );
    }
  }

  public bool PersistedDataLoaded() {
    return _pd != null;
  }

  internal void RestoreFromDataPersister( PersistedData data ) {
    _pd = data;
    double savedPercent = data.xpPercent;
    _expLevel = data.xpLevel;
    _expAmount = data.xpAmount;
    if ( !_enabled ) {
      return;
    }
    // A saved level of 0 is treated as a fresh profile: level 1 with no XP.
    if ( _expLevel == 0 ) {
      _expLevel = 1;
      _expAmount = 0.0;
      savedPercent = 0.0;
    }
    _nextExpAmount = GetXpForNextLevel();
    CacheXpPerBetByXpReqData();
    _expAmount = Math.Min( _expAmount, _nextExpAmount );
    // Keep the saved fraction so WaitForPersistedData can rebuild XP against current thresholds.
    _pd.xpPercent = savedPercent;
    if ( _onLevelIncreased != null ) {
      _onLevelIncreased( _expLevel );
    }
  }

  /// <summary>
  /// Needs the tables from LoadTuningData. Example: with cap 50, level 49, a spike entry of 1 → 3
  /// and a table value of 1000, the threshold is 3000.
  /// </summary>
  internal double GetXpForNextLevel() {
    if ( _expLevel >= _expLevels.Count ) {
      return MAX_EXP_NEXT_LEVEL;
    }
    int spikeMod = 1;
    if ( _dynamicLevelToSpikeDict.TryGetValue( _levelCap - _expLevel, out spikeMod ) ) {
      return _expLevels[_expLevel] * spikeMod;
    }
    return _expLevels[_expLevel];
  }

  /// <summary>
  /// True only when tuning data exists and the level has reached the cap; totallyMaxedOut also
  /// requires a full bar.
  /// </summary>
  public bool AtMaxLevel( bool totallyMaxedOut = false ) {
    if ( TuningDataManager._data != null && _expLevel >= _levelCap ) {
      if ( totallyMaxedOut ) {
        return _expAmount >= _nextExpAmount;
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// Without a level table only the level number moves. Otherwise the threshold is subtracted from
  /// both model and view so surplus carries over, e.g. 2300 XP against 2000 leaves 300. The new
  /// threshold is read after the bump because GetXpForNextLevel indexes by _expLevel.
  /// </summary>
  public void IncrementLevel() {
    if ( _expLevels == null ) {
      _expLevel++;
      return;
    }
    _expLevel++;
    _expAmount -= _nextExpAmount;
    _view._expAmountView -= _nextExpAmount;
    if ( _expAmount < 0 ) {
      _expAmount = 0;
    }
    _nextExpAmount = GetXpForNextLevel();
    CacheXpPerBetByXpReqData();
    _brain._keyManager.UnlockThemesOnLevelUp();
    if ( _onLevelIncreased != null ) {
      _onLevelIncreased( _expLevel );
    }
    DataPersister.instance.SaveData( true, false, true );
    _view.IncrementLevel();
  }

  public void OnLevelIncreased( int level ) {
    if ( _onLevelIncreased != null ) {
      _onLevelIncreased( level );
    }
  }

  public bool WillLevelUp() {
    if ( _expLevels == null ) {
      return false;
    }
    return _expAmount >= _nextExpAmount && _expLevels.Count > _expLevel + 1 && !AtMaxLevel();
  }

  /// <summary>
  /// Only starts a level-up, through the view's jackpot. Returns true while one is already running,
  /// and false during free spins or outside the slot machine state.
  /// </summary>
  public bool CheckForLevelUp() {
    if ( _view != null && _view.IsLevelingUp() ) {
      return true;
    }
    if ( _tdm == null || _slotMachine == null ) {
      return false;
    }
    if ( SlotMachine.instance._isFreeSpinningOrWonFreeSpins ) {
      return false;
    }
    if ( UiManager.instance._parentState == UiState.SlotMachine && WillLevelUp() && _slotMachine._readyForLevelUp ) {
      _view.ActivateJackpot();
      return true;
    }
    return false;
  }

  public void AddExperienceRaw( double xp, bool addToView = false ) {
    _expAmount += xp;
    CheckForLevelUp();
    if ( addToView ) {
      _view.AddExperienceToView( xp );
    }
  }

  /// <summary>
  /// Needs the slot machine model set by OnCreatedSlotMachineModel. A matrix row is chosen by bet
  /// index, with column count − 1 clamped to the row, so 6 bets on a 4-value row use column 3.
  /// XP-requirement rates skip the xpMod and VIP scaling. The fallback is ceil(max × (log bet ÷ log
  /// max)^power), so max 10000, bet 100 and power 2 give 2500.
  /// </summary>
  public double AddExperienceFromBetAmount( double betAmount, double xpMod = 1 ) {
    double xp;
    bool needsMod = true;
    if ( _xpPerBetMatrix != null ) {
      int column = _slotMachine._betAmounts.Length - 1;
      if ( column >= _xpPerBetMatrix[_slotMachine._currentBetAmountIndex].Count ) {
        column = _xpPerBetMatrix[_slotMachine._currentBetAmountIndex].Count - 1;
      }
      xp = betAmount * _xpPerBetMatrix[_slotMachine._currentBetAmountIndex][column];
    } else if ( _xpPerBetByXpReq != null ) {
      List<float> mods = _currentXpBerBetByXpReqMod.betMod;
      int idx = _slotMachine._currentUnfilteredBetAmountIndex;
      if ( idx >= mods.Count ) {
        xp = betAmount * mods[mods.Count - 1];
      } else {
        xp = betAmount * mods[idx];
      }
      needsMod = false;
    } else {
      double maxBetAmount = _slotMachine._maxBetAmount;
      xp = Math.Ceiling( maxBetAmount * Math.Pow( Math.Log10( betAmount ) / Math.Log10( maxBetAmount ), TuningDataManager._data.xpPowerMod ) );
    }
    if ( needsMod ) {
      xp *= xpMod * _brain._vipManagerModel.GetCurrentXpMultiplier();
    }
    AddExperienceRaw( xp );
    return xp;
  }

  /// <summary>
  /// Returns 1 for every theme, so multiplying by it leaves XP unchanged.
  /// </summary>
  public double GetBonusExperienceModiferForTheme( string theme ) {
    return 1;
  }
}
