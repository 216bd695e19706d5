/*
 * Records one spin's outcome: payout, experience, counts of free spins, special spins and minigame
 * plays, the payline results behind them, and a string-keyed store for per-mechanic data. Both
 * constructors snapshot the ordered reels and the last final board positions from the SlotMachine
 * singleton's model, so a summary can only be built once that model exists. GetExpectedTotalPayout
 * adds an estimated value for the won features, using the theme config's expected-win multipliers.
 */
using UnityEngine;

using System.Collections.Generic;

#pragma warning disable 659,661

public class SpinResultSummary
{
           public OrderedReels _orderedReels { get; private set; }
           public SlotMachineModel.SpinType _spinType;

           // outcome
           public double _totalPayout = 0;
           public double _totalXp = 0;

           // bonuses
           public int _freeSpins = 0;
           public List<PaylineResult> _freeSpinsPaylines = new List<PaylineResult>();

           public int _specialSpins = 0;

           public int _minigamePlays = 0;
           public List<PaylineResult> _minigamePaylines = new List<PaylineResult>();

           public PaylineResult _bonusXp;
           public double _tournamentPoints;
           public string _tournamentKey = string.Empty;

           // extra
           public double _bigWinIgnoredPayout;

           public bool _jackpot;
           public List<PaylineResult> _jackpotPaylines = new List<PaylineResult>();

           /// <summary>
           /// Special spins alone do not count as a win here: a spin with only _specialSpins &gt; 0
           /// returns false.
           /// </summary>
           public bool _containsAnyWin
           {
                      get
                      {
                                 return _totalPayout > 0 || _freeSpins > 0 || _minigamePlays > 0 || _jackpot;
                      }
           }

           private Dictionary<string, object> _mechanicData = new Dictionary<string, object>();

           /// <summary>
           /// Inserts the value or overwrites it, so a later call with the same key replaces the
           /// earlier value.
           /// </summary>
           public void SetMechanicData<T>(string key, T value)
           {
                      if (!_mechanicData.ContainsKey(key))
                                 _mechanicData.Add(key, value);
                      else
                                 _mechanicData[key] = value;
           }

           /// <summary>
           /// A missing key gives default(T). A stored value is unboxed with an exact cast, so a
           /// value stored as int and read as long throws InvalidCastException, and a stored null
           /// read as a value type throws NullReferenceException.
           /// </summary>
           public T GetMechanicData<T>(string key)
           {
                      object rt;
                      if (_mechanicData.TryGetValue(key, out rt)) return (T)rt;
                      return default(T);
           }

           /// <summary>
           /// Uses the same cast rules as GetMechanicData; it returns true for a present key even
           /// when the stored value is null.
           /// </summary>
           public bool TryGetMechanicData<T>(string key, out T rt)
           {
                      object o;
                      if (_mechanicData.TryGetValue(key, out o))
                      {
                                 rt = (T)o;
                                 return true;
                      }
                      else
                      {
                                 rt = default(T);
                                 return false;
                      }
           }

           public bool HasMechanicData(string key)
           {
                      return _mechanicData.ContainsKey(key);
           }

           /// <summary>
           /// Starting from _totalPayout, each feature adds bet × count × multiplier, using the
           /// theme value when it is positive. Otherwise the fallback is 1.0 for free and special
           /// spins and 10.0 for minigames. Example: payout 50, bet 100, 10 free spins and one
           /// minigame, with unset theme values, gives 50 + 1000 + 1000 = 2050.
           /// </summary>
           public double GetExpectedTotalPayout(SlotMachineModel model, double betAmount)
           {
                      double expectedPayout = _totalPayout;

                      if (_freeSpins > 0)
                      {
                                 if (model._themeConfig._expectedWinPerFreeSpin > 0)
                                            expectedPayout += betAmount * _freeSpins * model._themeConfig._expectedWinPerFreeSpin;
                                 else
                                            expectedPayout += betAmount * _freeSpins * 1.0d;
                      }

                      if (_specialSpins > 0)
                      {
                                 if (model._themeConfig._expectedWinPerSpecialSpin > 0)
                                            expectedPayout += betAmount * _specialSpins * model._themeConfig._expectedWinPerSpecialSpin;
                                 else
                                            expectedPayout += betAmount * _specialSpins * 1.0d;
                      }

                      if (_minigamePlays > 0)
                      {
                                 if (model._themeConfig._expectedWinFromBonus > 0)
                                            expectedPayout += betAmount * _minigamePlays * model._themeConfig._expectedWinFromBonus;
                                 else
                                            expectedPayout += betAmount * _minigamePlays * 10.0d;
                      }

                      return expectedPayout;
           }

           public bool WonBonusGame()
           {
                      return _minigamePlays > 0;
           }

           public bool WonFreeSpins()
           {
                      return _freeSpins > 0;
           }

           public bool WonAnyFeature()
           {
                      return WonBonusGame() || WonFreeSpins();
           }

           /// <summary>
           /// Reads the singleton's last bet rather than a value stored in this summary. The
           /// division is in double, so a zero bet gives Infinity, or NaN when the payout is also
           /// 0, instead of throwing.
           /// </summary>
           public double GetWinRatio()
           {
                      return _totalPayout / (double)SlotMachine.instance._model._lastBetAmount;
           }

           public bool[] _lockedReels;
           public string _forcedResult;
           public int[] _reelIndexes;
           public double _freeSpinCarryOver;
           public int _highestOak;

           public SpinResultSummary()
           {
                      _orderedReels = SlotMachine.instance._model._symbolCollectionManagerModel.GetReelsConfig();
                      _reelIndexes = SlotMachine.instance._model._symbolCollectionManagerModel._lastFinalBoardPositions;
           }

           /// <summary>
           /// Chains to the default constructor, so it takes the same reel and board snapshot
           /// before setting the payout.
           /// </summary>
           public SpinResultSummary(double payout) : this()
           {
                      _totalPayout = payout;
           }

           /// <summary>
           /// Calls GetWinRatio, so it also needs the SlotMachine singleton; the payout is shown
           /// with no decimals and the ratio with two.
           /// </summary>
           public override string ToString()
           {
                      return string.Format("payout={0:N0}, bonusGames={1}, freeSpins={2}, specialSpins={3}, winRatio={4:N2}", _totalPayout, _minigamePlays, _freeSpins, _specialSpins, GetWinRatio());
           }
}
