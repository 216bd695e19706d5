using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An on/off switch whose knob slides between two positions. A click flips it and tells _onToggle;
/// SetState only shows a state (the options read it from the saved settings).
/// </summary>
public class SlideToggleControl : MonoBehaviour
{
	public event Action<bool> _onToggle;

	public RectTransform _knob;
	public Vector2 _onPosition;
	public Vector2 _offPosition;
	public GameObject _onObject;
	public GameObject _offObject;
	public float _slideTime = 0.2f;

	public bool _state { get; private set; }

	void Awake()
	{
		Button button = GetComponent<Button>();
		if (button != null)
		{
			button.onClick.AddListener(Toggle);
		}
	}

	void Toggle()
	{
		SetState(!_state, false);
		if (_onToggle != null)
		{
			_onToggle(_state);
		}
	}

	public void SetState(bool state, bool instant)
	{
		_state = state;
		if (_onObject != null)
		{
			_onObject.SetActive(state);
		}
		if (_offObject != null)
		{
			_offObject.SetActive(!state);
		}
		if (_knob != null)
		{
			_knob.DOKill();
			Vector2 target = state ? _onPosition : _offPosition;
			if (instant)
			{
				_knob.anchoredPosition = target;
			}
			else
			{
				_knob.DOAnchorPos(target, _slideTime);
			}
		}
	}
}
