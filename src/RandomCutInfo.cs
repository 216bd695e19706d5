using System.Collections.Generic;
using URandom;

/// <summary>
/// this class handles the random cut "service".  This class will handle:
/// 1. number of cuts 
///   **which is based on symbols per second and total time
/// 2. cycling and cutting on reels while reels matching master reel
/// 3. cutting to the final cut time. 
/// 4. and whatever else you want.
/// 
/// </summary>
public class RandomCutInfo
{
    /// <summary>
    /// Upper bound on cuts per spin, whatever the timing gives.
    /// </summary>
    public static readonly int MAX_NUM_RANDOM_CUTS = 30;

    #region fields
    public string _name = "";
    public bool _randomizeCut = false;
    public bool _randomizeCutSet = false;
    public List<float> _cutTimes;
    public ShuffleBagCollection<float> _cutShuffleBag;
    public int _numCuts = 0;
    public int _cutCounter = 0;
    public int _masterReelId = 0;

    public float _currentCutTime = 0.0f;
    public float _lowestPayoutCutTime = 0.0f;
    #endregion

    public RandomCutInfo(string name, ReelSpinInfo info, int reelId)
    {
        _masterReelId = reelId;
        _name = name;
        _cutCounter = 0;

        float symPerSec = info._symbolsPerSecond;
        // Above 20 symbols per second the rate is halved, so cuts are twice as long. A rate of 0
        // gives one cut per second.
        symPerSec = (symPerSec > 20) ? (symPerSec * 0.5f) : symPerSec;        
        float cutTime = (info._symbolsPerSecond == 0) ? 1.0f : 1.0f / System.Math.Abs(symPerSec);

        _cutShuffleBag = new ShuffleBagCollection<float>(Brain.instance._rnd._rand);
        // Example: 10 symbols per second over 3 seconds gives cutTime 0.1, so 30 - 5 = 25 cuts. A
        // negative result becomes 1.
        _numCuts = (int)(info._totalTime / cutTime) - 5;
        _numCuts = (_numCuts < 0) ? 1 : _numCuts;

        // Starting at 1 skips a zero cut time, so the bag holds _numCuts - 1 values. With _numCuts
        // of 1 or less the bag is empty.
        for (int i = 1; i < _numCuts; ++i)
        {            
            _cutShuffleBag.Add(i * cutTime);
        }        
    }

    /// <summary>
    /// is this <see cref="RandomCutInfo"/> has more cuts?
    /// </summary>
    /// <returns></returns>
    public bool HasMoreCuts()
    {
        return _cutCounter < _numCuts && (_cutCounter < RandomCutInfo.MAX_NUM_RANDOM_CUTS);
    }

    public float GetCutTime()
    {
        return _currentCutTime;
    }

    /// <summary>
    /// Takes the next random value from the bag and counts it. Check HasMoreCuts first.
    /// </summary>
    public void SetRandomCutTime()
    {
        _cutCounter++;
        _currentCutTime = _cutShuffleBag.Next();
    }
}
