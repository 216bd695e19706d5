using System;
using UnityEngine;

/// <summary>
/// A bottom-bar button of the slot machine (beside its tk2dFcButtonWrapper): highlighted or not,
/// shown pressed while auto-spin runs, and blinking to draw the eye (the buy button when coins run
/// low). OnClick tells CustomSlotMachineButtonsBehaviour of each click.
/// </summary>
public class CustomSlotMachineButton : MonoBehaviour
{
	public event Action<CustomSlotMachineButton> OnClick;

	public GameObject _highlight;
	public GameObject _pressed;

	public bool _blinking { get; private set; }

	private bool _highlighted;
	private float _onTime;
	private float _offTime;
	private float _blinkTime;

	void Awake()
	{
		tk2dFcButtonWrapper wrapper = GetComponent<tk2dFcButtonWrapper>();
		UnityEngine.UI.Button button = wrapper != null && wrapper._uButton != null ? wrapper._uButton : GetComponent<UnityEngine.UI.Button>();
		if (button != null)
		{
			button.onClick.AddListener(Clicked);
		}
	}

	void Clicked()
	{
		if (OnClick != null)
		{
			OnClick(this);
		}
	}

	/// <summary>
	/// Sets the highlight and ends any blinking.
	/// </summary>
	public void SetHighlighted(bool highlighted)
	{
		_blinking = false;
		ShowHighlight(highlighted);
	}

	public void SetPressedOverride(bool pressed)
	{
		if (_pressed != null)
		{
			_pressed.SetActive(pressed);
		}
	}

	/// <summary>
	/// Alternates onTime seconds highlighted and offTime seconds not, until SetHighlighted.
	/// </summary>
	public void StartBlinking(float onTime, float offTime)
	{
		_blinking = true;
		_onTime = onTime;
		_offTime = offTime;
		_blinkTime = 0f;
		ShowHighlight(true);
	}

	void Update()
	{
		if (!_blinking)
		{
			return;
		}
		_blinkTime += Time.deltaTime;
		float limit = _highlighted ? _onTime : _offTime;
		if (_blinkTime >= limit)
		{
			_blinkTime -= limit;
			ShowHighlight(!_highlighted);
		}
	}

	void ShowHighlight(bool highlighted)
	{
		_highlighted = highlighted;
		if (_highlight != null)
		{
			_highlight.SetActive(highlighted);
		}
	}
}
