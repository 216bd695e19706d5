/*
 * Plays a one-shot hit animation on a Spine skeleton every few seconds, on a whole-second phase
 * shifted by the offset.
 */
using UnityEngine;
using Spine.Unity;

public class DailyGiftPeriodic : MonoBehaviour
{
    [SerializeField]
    private SkeletonAnimation _anim;

    [SerializeField]
    private int _interval = 3;

    [SerializeField]
    private string _hitAnimationName = "hit";

    [SerializeField]
    private int _offset;

    private float _lastTimePlayed;

    // Update is called once per frame
    private void Update()
    {
        var currentTimeTrunc = (long)Time.time;
        var hitModuloWithOffste = (currentTimeTrunc + _offset) % _interval;
        // The elapsed-time check stops replays on every frame of the matching second; for example,
        // interval 3 and offset 1 play during seconds 2, 5 and 8.
        if (hitModuloWithOffste == 0 && Time.time - _lastTimePlayed > _interval)
        {
            _lastTimePlayed = Time.time;
            PlayAnimation();
        }
    }

    private void PlayAnimation()
    {
        _anim.Reset();
        // Before the skeleton state exists, setting the animation name stands in for queuing on
        // track 0.
        if (_anim.state != null)
        {
            _anim.state.ClearTracks();
            _anim.state.AddAnimation(0, _hitAnimationName, false, 0);
        }
        else
        {
            _anim.AnimationName = _hitAnimationName;
        }
    }
}
