/*
 * Plays an expand effect with DOTween: two transforms slide apart vertically, a glow root shifts
 * and a holder stretches. Each part runs only when its own transform fields are assigned.
 */
using DG.Tweening;
using UnityEngine;

public class ExpandController : MonoBehaviour
{
	public void Animate(float animTime, float yOffset = 0f)
	{
		if (this._bottomFx != null && this._topFx != null)
		{
			// Starts from Vector3.zero rather than the current position, so each call snaps both
			// pieces back to centre first. With yOffset 10, bottom ends at y -262 and top at 282.
			DOTween.To(() => Vector3.zero, delegate(Vector3 pos)
			{
				this._bottomFx.localPosition = pos;
			}, new Vector3(0f, -272f, 0f) + new Vector3(0f, yOffset, 0f), animTime);
			DOTween.To(() => Vector3.zero, delegate(Vector3 pos)
			{
				this._topFx.localPosition = pos;
			}, new Vector3(0f, 272f, 0f) + new Vector3(0f, yOffset, 0f), animTime);
		}
		if (this._glowRootFx != null && this._holder != null)
		{
			// Set at once, not tweened: a third of yOffset.
			this._glowRootFx.localPosition = new Vector3(0f, yOffset / 3f, 0f);
			// Runs 0.05 s longer than the slide tweens.
			DOTween.To(() => this._holder.localScale, delegate(Vector3 scale)
			{
				this._holder.localScale = scale;
			}, new Vector3(1f, 3.3f, 1f), animTime + 0.05f);
		}
	}

	public Transform _bottomFx;

	public Transform _topFx;

	public Transform _glowRootFx;

	public Transform _holder;
}
