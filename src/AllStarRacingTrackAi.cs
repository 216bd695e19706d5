/*
 * Drives one racer by calling its AddProgress at random intervals between the minimum and maximum
 * times. StartRacing must run before the first Update, since _racer is set only there.
 */
using UnityEngine;

public class AllStarRacingTrackAi : MonoBehaviour
{
    private AllStarRacingTrackRacer _racer;

    private float _minProgressTime;
    private float _maxProgressTime;

    private float _nextUpdate;

    public void StartRacing(AllStarRacingTrackRacer racer, float minProgressTime, float maxProgressTime)
    {
        _racer = racer;
        _minProgressTime = minProgressTime;
        _maxProgressTime = maxProgressTime;
        // The first step is due now, so it happens on the next Update.
        _nextUpdate = Time.time;
    }

    void SetNextUpdate()
    {
        _nextUpdate = Time.time + Random.Range(_minProgressTime, _maxProgressTime);
    }

    void Update()
    {
        if(Time.time >= _nextUpdate)
        {
            _racer.AddProgress();
            SetNextUpdate();
        }
    }
}
