/*
 * Fades the respin area and extra sprites in when respins start and out when they end. It starts
 * hidden and waits until the theme UI object exists, then subscribes to whichever of two respin
 * mechanic views is present, checking DragonsPearlMechanicView first.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class RespinsUi : MonoBehaviour
{
	public CanvasGroup _respinArea;
	public float _transitionTime;

	public SpriteRenderer[] _fadeSprites;

	private SlotMachine _sm;

	/// <summary>
	/// Static handle to this object's transform for other code; cleared in OnDestroy.
	/// </summary>
	public static Transform _jackpotRoot;

	private void Awake()
	{
		_sm = SlotMachine.instance;
		ToggleRespinArea(false, true);
		StartCoroutine(WaitForMechanicsView());
		_jackpotRoot = transform;
	}

	private void OnDestroy()
	{
		_jackpotRoot = null;
	}

	private IEnumerator WaitForMechanicsView()
	{
		// Polls once per frame; the mechanic views are looked up only after the theme UI object is
		// set.
		while(_sm._themeSpecificUIObject == null)
		{
			yield return null;
		}

		var dpMechanic = SlotMachine.instance.GetMechanicsView<DragonsPearlMechanicView>();
		var thorMechanic = SlotMachine.instance.GetMechanicsView<CustomInstaPayRespinsView>();

		if (dpMechanic != null)
		{
			dpMechanic.OnRespinsStart += OnRespinStarted;
			dpMechanic.OnRespinsEnd += OnRespinEnd;
		}
		else if(thorMechanic != null)
		{
			thorMechanic.OnRespinsStart += OnRespinStarted;
			thorMechanic.OnRespinsEnd += OnRespinEnd;
		}
		else
		{
			ZENLANIX.Debug.LogError("RespinsUi: Missing MechanicView!");
		}
	}

	private void OnRespinStarted()
	{
		ToggleRespinArea(true, false);
	}

	private void OnRespinEnd()
	{
		ToggleRespinArea(false, false);
	}

	private void ToggleRespinArea(bool active, bool immediate = false)
	{
		// Both targets are 0 or 1: active sets the canvas group alpha and every sprite's alpha to
		// 1.
		int activeValue = active ? 1 : 0;

		if (immediate)
		{
			if (_respinArea != null)
			{
				_respinArea.alpha = activeValue;
			}

			if (_fadeSprites != null)
			{
				foreach (var sprite in _fadeSprites)
				{
					Color color = sprite.color;
					color.a = activeValue;
					sprite.color = color;
				}
			}
		}
		else
		{
			if (_respinArea != null)
			{
				// Non-immediate changes tween from the current alpha to the target over
				// _transitionTime.
				_respinArea.DOFade(activeValue, _transitionTime);
			}

			if (_fadeSprites != null)
			{
				foreach (var sprite in _fadeSprites)
				{
					sprite.DOFade(activeValue, _transitionTime);
				}
			}
		}
	}
}
