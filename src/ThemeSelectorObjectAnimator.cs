/*
 * Starts the theme loading animation for a lobby card. PlayShortAnimation asks
 * AsynchronousLoadingManager for the configured prefab, and the load callback plays it through its
 * ThemeSelectorAnimation or just places it at this card. OnDisable stops or destroys whatever was
 * loaded.
 */
using System;
using UnityEngine;

public class ThemeSelectorObjectAnimator : MonoBehaviour
{
	public float _animationTime = 3f;

	private GameObject _animationGO;

	private ThemeSelectorAnimation _animation;

	private bool _animating;

	private void OnDisable()
	{
		if (this._animationGO != null)
		{
			if (this._animation != null)
			{
				this._animation.StopAnimation();
			}
			else
			{
				UnityEngine.Object.Destroy(this._animationGO);
			}
		}
		// _animating is cleared only here, so after one play another play needs this component to
		// be disabled first.
		this._animating = false;
	}

	public void PlayShortAnimation(SlotMachineLobbyConfig config)
	{
		if (this._animating)
		{
			return;
		}
		this._animating = true;
		this.Animate(config);
	}

	private void Animate(SlotMachineLobbyConfig config)
	{
		// The trailing predicate uses Unity's overloaded null check to report whether this
		// component still exists and is active and enabled.
		AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.themeLoadingAnimation, true, delegate(GameObject go)
		{
			if (go != null)
			{
				this._animationGO = go;
				this._animation = this._animationGO.GetComponent<ThemeSelectorAnimation>();
				if (this._animation != null)
				{
					ThemeSelectorAnimation._runningInstance = this._animation;
					this._animation.PlayAnimation(base.transform, config);
				}
				else
				{
					this._animationGO.transform.position = base.transform.position;
				}
			}
		}, (UnityEngine.Object o) => this != null && base.gameObject != null && base.isActiveAndEnabled, false);
	}
}
