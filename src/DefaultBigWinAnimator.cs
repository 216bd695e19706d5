/*
 * Drives a big win banner through a scale-in, a delayed slide away and a scale-out. Each phase is
 * a coroutine that waits on HOTween tweens. GameSettings._isSegaOrAtlanta changes the timing, the
 * easing and where the banner slides to.
 */
using System.Collections;
using FC;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.UI;

public class DefaultBigWinAnimator : BigWinAnimator
{
	[SerializeField] protected AnimationCurve _inCurve;
	[SerializeField] protected BigWinTextTitle _title;
	[SerializeField] protected Image _background;
	[SerializeField] protected SpriteRenderer _titleImage;
	[SerializeField] protected Vector3 _outScale = new Vector3(0f, 0f, 0f);
	[SerializeField] protected EaseType _outEase;

	/// <summary>
	/// Scales the banner from 0.1 to full size over scaleTime; with _isSegaOrAtlanta the title
	/// component may turn this off, and then the coroutine only waits scaleTime.
	/// </summary>
	public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
	{
		var scaleTime = 0.8f;
		var scaleEase = EaseType.Linear;
		float delay = 0;
		var doAnimation = true;

		if (GameSettings.instance._isSegaOrAtlanta)
		{
			var titleComponent = bigWinT.GetComponentInChildren<BigWinTextTitle>();

			if (titleComponent != null)
			{
				doAnimation = titleComponent._defaultAnimateIn;
				scaleTime = titleComponent._animationInTime;
			}

			delay = 0.1f;
			scaleEase = EaseType.EaseOutBack;
		}

		if(doAnimation)
		{
			bigWinT.localScale = new Vector3(0.1f, 0.1f, 1.0f);
			var scale0 = HOTween.To(bigWinT, scaleTime, new TweenParms().Prop("localScale", Vector3.one).Ease(scaleEase).Delay(delay));

			// With _isLights set, the coroutine ends at once and the tween keeps running while the
			// next phase starts.
			if(!GameSettings.instance._isLights)
				yield return StartCoroutine(scale0.WaitForCompletion());
		}
		else
			yield return new WaitForSeconds(scaleTime);
	}

	/// <summary>
	/// After a 1 s delay, moves the banner by hidePos over duration, then hides the ornaments and
	/// the title and stops the rays.
	/// </summary>
	public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
	{
		var bwScript = Core.Get<BigWinText>();
		var skin = bwScript._customBigWinSkin;

		var duration = 0.5f;
		var hidePos = new Vector3(0f, -342f, 0f);

		var onComplete = new System.Action(() =>
		{
			// The banner can be destroyed during the delay or the tween, and the cleanup is then
			// skipped.
			if (bigWinT == null)
				return;

			var ornaments = bigWinT.GetComponentsInChildren<BigWinTextOrnamentAnimator>();

			foreach (var ornament in ornaments)
			{
				ornament.Hide();
			}

			if (!GameSettings.instance._isSegaOrAtlanta)
			{
				var titleComponent = bigWinT.GetComponentInChildren<BigWinTextTitle>();

				if (titleComponent != null)
					titleComponent.Hide(-1f, false);
			}

			bwScript.StopRays();
		});

		if (GameSettings.instance._isSegaOrAtlanta)
		{
			duration = 0.5f;
			hidePos = skin._hidePos;

			var title = bigWinT.GetComponentInChildren<BigWinTextTitle>();

			if (title != null)
				title.Hide(bwScript._userClicked ? 0f : -1f, false);
		}

		// The true argument makes hidePos an offset from the current position, so by default the
		// banner drops 342 units.
		var tween = HOTween.To(bigWinT, duration,
			new TweenParms()
			.Prop("position", hidePos, true)
			.Ease(EaseType.EaseOutCirc)
			.Delay(1f)
			.OnComplete(() => { onComplete.Invoke(); }));

		yield return tween.WaitForCompletion();
	}

	/// <summary>
	/// Tweens the scale over animTime with _outEase, by default to 0.1 on each axis; with
	/// _isSegaOrAtlanta only y goes to 0, which flattens the banner.
	/// </summary>
	public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
	{
		var targetScale = new Vector3(0.1f, 0.1f, 0.1f);
		var ease = EaseType.Linear;

		if (GameSettings.instance._isSegaOrAtlanta)
		{
			targetScale = bigWinT.localScale;
			targetScale.y = 0;
			ease = EaseType.EaseInBack;
		}

		var tween = HOTween.To(bigWinT, animTime,
			new TweenParms().Prop("localScale", targetScale).Ease(_outEase));

		yield return tween.WaitForCompletion();
	}
}
