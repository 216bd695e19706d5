/*
 * Forwards three parameterless calls to the linked trophy card grant window, so each can be
 * triggered from this object.
 */
using UnityEngine;

public class TrophyAnimationEvents : MonoBehaviour
{
    public TrophyCardGrantWindow _window;

    public void ShowTrophyAnimations () {
        _window.ShowTrophyAnimations();
    }

    public void ShowCountUp() {
        _window.DoPrizeAmountCountUp();
    }

	public void AnimationFinished() {
        _window.TrophyAnimationOver();
    }
}
