/*
 * Runs a race where racer 0 is the player and the other racers are AI-driven, all sharing one path
 * tween. Start gives each racer the tween and motion settings. The player's first progress call
 * adds an AI component to every other racer, and completion is judged by the player alone.
 */
using UnityEngine;
using DG.Tweening;

public class AllStarRacingTrack : MonoBehaviour
{
    public DOTweenPath _path;

    public float _trackStep;
    public float _slowMod;
    public float _accel;

    public AllStarRacingTrackRacer[] _racers;

    public float _minAiTime;
    public float _maxAiTime;

    private Tween _pathTween;

    private bool _raceStarted;
    
    void Start()
    {
        _pathTween = _path.GetTween();
        for(int i=0; i<_racers.Length; ++i)
        {
            _racers[i].Init(_pathTween, _accel, _slowMod, _trackStep);
        }
        _raceStarted = false;
    }

    public void AddPlayerProgress()
    {
        _racers[0].AddProgress();
        if(!_raceStarted)
        {
            // Set before the loop so the AI components are added only once.
            _raceStarted = true;
            for (int i = 1; i < _racers.Length; ++i )
            {
                //start the AI
                AllStarRacingTrackAi ai = _racers[i].gameObject.AddComponent<AllStarRacingTrackAi>();
                ai.StartRacing(_racers[i], _minAiTime, _maxAiTime);
            }
        }
    }

    public bool IsTrackComplete()
    {
        return _racers[0].IsComplete();
    }
}
