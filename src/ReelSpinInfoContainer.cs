/*
 * Holds working data for one spin's reel timing: a ReelSpinInfo list and a spin-time slot per
 * reel, mid-spin outcome slots, and a de-duplicated list of times to check. The constructor sizes
 * the per-reel arrays. Reset rebuilds the lists for a new reel count but keeps the array lengths.
 */
using System.Collections.Generic;

public class ReelSpinInfoContainer
{
    public List<float> _timesToCheck;
    public List<RandomCutInfo> _randomCutInfos;
    public List<List<ReelSpinInfo>> _fullInfoLists = new List<List<ReelSpinInfo>>();
    public float[] _reelSpinTimes;
    public int[] _midSpinOutcomesSet;

    public ReelSpinInfoContainer(int numReels)
    {
        for (int i = 0; i < numReels; i++)
        {
            _fullInfoLists.Add(new List<ReelSpinInfo>());
        }

        _reelSpinTimes = new float[numReels];
        _midSpinOutcomesSet = new int[numReels];
    }

    /// <summary>
    /// Add a time to check into the data set
    /// </summary>
    /// <param name="timeToCheck"></param>
    public void AddTimeToCheck(float timeToCheck)
    {
        // Created lazily, because Reset sets it back to null.
        if (_timesToCheck == null)
        {
            _timesToCheck = new List<float>();
        }

        bool addTime = true;
        for (int i = 0, l = _timesToCheck.Count; i < l; i++)
        {
            // Uses exact float equality, so 1.0 and 1.0000001 are both kept.
            if (_timesToCheck[i] == timeToCheck)
            {
                addTime = false;
                break;
            }
        }

        if (addTime)
        {
            _timesToCheck.Add(timeToCheck);
        }
    }

    public void Reset(int numReels)
    {
        _fullInfoLists = new List<List<ReelSpinInfo>>();
        for (int i = 0; i < numReels; i++)
        {
            _fullInfoLists.Add(new List<ReelSpinInfo>());
        }
        _timesToCheck = null;

        // Zeroed in place at the constructor's length. _midSpinOutcomesSet and _randomCutInfos are
        // left unchanged.
        for (int i = 0, l = _reelSpinTimes.Length; i < l; i++)
        {
            _reelSpinTimes[i] = 0;
        }
    }
}
