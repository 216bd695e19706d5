/*
 * Shows and hides a respin border object, using its Spine animation when one is assigned. Show
 * plays the show animation once and queues the idle animation to loop after it. Hide acts at once
 * when asked to; otherwise, with an animation, it plays the hide animation and deactivates or
 * destroys the object when that animation completes.
 */
using Spine;
using System;
using UnityEngine;

public class RespinBorder : MonoBehaviour
{
	public GameObject _vfxParticles;

	public SkeletonAnimation _anim;

	public string _showAnim;

	public string _idleAnim;

	public string _hideAnim;

	public void Show()
	{
		base.gameObject.SetActive(true);
		if (this._anim != null)
		{
			_anim.Reset();
			_anim.state.SetAnimation(0, _showAnim, false);
			_anim.state.AddAnimation(0, _idleAnim, true, 0.0f);
		}
	}

	public void Hide(bool immediate = false, bool destroy = false)
	{
		if (immediate)
		{
			if (destroy)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
		else if (this._anim != null)
		{
			_anim.state.SetAnimation(0, _hideAnim, false);
			_anim.state.Complete += delegate
			{
				if (destroy)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else
				{
					base.gameObject.SetActive(false);
				}
			};
		}
		else if (_vfxParticles != null)
		{
			if (destroy)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
	}
}
