/*
 * Plays a countdown by showing each label in turn, growing it with an ease-out-back scale tween
 * while fading its two colors, then hiding it before the next label starts. The start callback
 * fires first, the step callback after each label, and the completion callback after the last.
 * Only the scale tween is awaited.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;
using System;
using Holoville.HOTween.Core;

[DisallowMultipleComponent]
public class CountdownAnimator : MonoBehaviour 
{
	public tk2dTextMesh[] 	_countdownLabels;
	public Color			_countdownLabelColor;
	public Color			_countdownLabelColor2;
	public Action<CountdownAnimator> OnCountdownComplete;
	public Action<CountdownAnimator> OnCountdownStep;
	public Action<CountdownAnimator> OnCountdownStart;



	public void Animate()
	{
		StartCoroutine(AnimateCor());
	}

	IEnumerator AnimateCor()
	{
		if (OnCountdownStart != null) OnCountdownStart(this);

		bool isFirst = true;
		foreach(tk2dTextMesh label in _countdownLabels )
		{
			label.gameObject.SetActive(true);
			// The first label takes 2 seconds and grows to 2x; every later label takes 1 second
			// and grows to 3x.
			float addDelay = (isFirst) ? 1f : 0f;
			float scale = (isFirst) ? 2f : 3f;
			Tweener tween = HOTween.To(label.transform, 1f + addDelay, new TweenParms().Prop("localScale", new Vector3(scale, scale, 1f)).Ease(EaseType.EaseOutBack));
			HOTween.To(label, 0.9f, new TweenParms().Prop("color", _countdownLabelColor));
			HOTween.To(label, 0.9f, new TweenParms().Prop("color2", _countdownLabelColor2));

			yield return StartCoroutine(tween.WaitForCompletion());

			label.gameObject.SetActive(false);

			if (OnCountdownStep != null) OnCountdownStep(this);

			isFirst = false;
		}

		if (OnCountdownComplete != null) OnCountdownComplete(this);
	}

}
