/*
 * Turns the sibling chest's show and hide events into "in" and "out" triggers on the Animator on
 * the same object.
 */
using UnityEngine;
using Holoville.HOTween;
using DG.Tweening;
using DG.Tweening.Core;

public class PickChestAnimator : MonoBehaviour
{
	private Animator _animator;
	private ProgressivePickChest _chest;

	void Awake()
	{
		_animator = GetComponent<Animator>();

		_chest = GetComponent<ProgressivePickChest>();
		// Without a chest on this object nothing calls PlayIn or PlayOut, since these
		// subscriptions are their only callers.
		if (_chest != null)
		{
			_chest.OnStartAnimate += ChestOnStartAnimate;
			_chest.OnHideAnimate += ChestOnHideAnimate;
		}
	}

	void PlayIn()
	{
		_animator.SetTrigger("in");
	}

	void PlayOut()
	{
		_animator.SetTrigger("out");
	}

	public void OnAnimationCompleteEvent(string eventName)
	{
		if (eventName == "in")
		{
		}
		else if (eventName == "out")
		{
		}
	}

	void ChestOnStartAnimate(ProgressivePickChest chest)
	{
		PlayIn();
	}

	void ChestOnHideAnimate(ProgressivePickChest chest)
	{
		PlayOut();
	}
}
