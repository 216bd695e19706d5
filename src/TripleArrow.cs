/*
 * Loops a staggered fade-in and fade-out on a set of tk2d arrow sprites while enabled, using
 * HOTween color tweens. OnEnable hides every arrow and starts one looping coroutine per arrow,
 * each with a longer delay. OnDisable and FadeOut stop those coroutines, and FadeOut also tweens
 * every arrow to transparent over the given time.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class TripleArrow : MonoBehaviour
{
    private const float ARROW_SPEED = 1f;
    public tk2dSprite[] _arrows;
    #region Monobehaviour
    private void OnEnable()
    {
        foreach (var arrow in _arrows)
        {
            arrow.color = new Color(1, 1, 1, 0);
        }
        StartCoroutine(AnimateArrows());
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    #endregion
    #region Public methods
    public void FadeOut(float time)
    {
        // Stopping the loops first keeps them from starting new fade-in tweens once the fade-out
        // has begun.
        StopAllCoroutines();
        foreach (var arrow in _arrows)
        {
            HOTween.To(arrow, time, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Ease(EaseType.Linear));
        }
    }
    #endregion

    #region Inner workings
    private IEnumerator AnimateArrows()
    {
        // Spreads 80% of a second across the arrows. With three arrows the delays are 0, 0.267 and
        // 0.533 s.
        var eachAnimTime = 1f / _arrows.Length * 0.8f;
        for (int i = 0; i < _arrows.Length; i++)
        {
            var arrow = _arrows[i];
            arrow.color = new Color(1, 1, 1, 0);
            StartCoroutine(AnimateArrow(arrow, eachAnimTime * i));
        }
        yield break;
    }

    private IEnumerator AnimateArrow(tk2dSprite arrow, float delay)
    {
        yield return new WaitForSeconds(delay);
        while (true)
        {
            // Each cycle fades in over 0.75 s, holds for 0.5 s, then fades out over 1 s. The 1.1 s
            // wait starts the next fade-in 0.1 s after the fade-out ends, for a 2.35 s period.
            HOTween.To(arrow, 0.75f, new TweenParms().Prop("color", new Color(1, 1, 1, 1)).Ease(EaseType.Linear));
            yield return new WaitForSeconds(0.75f + 0.5f); 
            HOTween.To(arrow, 1f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Ease(EaseType.Linear));
            yield return new WaitForSeconds(0.75f + 0.35f); 
        }
    }
    #endregion


}
