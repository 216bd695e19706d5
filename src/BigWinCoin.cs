/*
 * Emits one sparkle particle after a delay. PlayAnimation clears the played flag and starts a
 * coroutine that waits the given number of seconds, then emits the particle. _SparklePlayed
 * becomes true only if a particle system is assigned.
 */
using UnityEngine;

public class BigWinCoin : MonoBehaviour
{
    public ParticleSystem _sparkle;
    public Transform _t;
    private bool _sparklePlayed;

    public bool _SparklePlayed { get { return _sparklePlayed; } }

    private void ResetAnimation()
    {
        _sparklePlayed = false;
    }

    public void PlayAnimation(float delay)
    {
        ResetAnimation();

        StartCoroutine(PlayAnimationCor(delay));
    }

    private System.Collections.IEnumerator PlayAnimationCor(float delay)
    {
        yield return new WaitForSeconds(delay);

        PlaySparkle();
    }

    private void PlaySparkle()
    {
        if (_sparkle != null)
        {
            _sparkle.Emit(1);
            _sparklePlayed = true;
        }
    }
}
