// Stand-in for 2D Toolkit (tk2d): a text mesh. No font is loaded, so each character counts one
// unit wide before scaling; Commit (explicit, or in LateUpdate after a change) measures the text.
using System;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[Flags]
	public enum UpdateFlags
	{
		UpdateNone = 0,
		UpdateText = 1,
		UpdateColors = 2,
	}

	[SerializeField] private string _text = string.Empty;
	[SerializeField] private Vector3 _scale = Vector3.one;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Color _color2 = Color.white;

	[NonSerialized] public UpdateFlags updateFlags = UpdateFlags.UpdateText;

	/// <summary>
	/// The width of the text as last committed.
	/// </summary>
	[NonSerialized] public float _currentTextWidth;

	/// <summary>
	/// Registered by the resizer; it fits the text again, measured, each time the text changes.
	/// </summary>
	[NonSerialized] public tk2dTextMeshResizer _resizer;

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? string.Empty;
			updateFlags |= UpdateFlags.UpdateText;
			if (_resizer != null)
			{
				Commit();
				_resizer.Resize();
			}
		}
	}

	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			updateFlags |= UpdateFlags.UpdateText;
		}
	}

	public Color color
	{
		get { return _color; }
		set
		{
			_color = value;
			updateFlags |= UpdateFlags.UpdateColors;
		}
	}

	/// <summary>
	/// The bottom colour of the text's gradient.
	/// </summary>
	public Color color2
	{
		get { return _color2; }
		set
		{
			_color2 = value;
			updateFlags |= UpdateFlags.UpdateColors;
		}
	}

	public void Commit()
	{
		_currentTextWidth = _text.Length * _scale.x;
		updateFlags = UpdateFlags.UpdateNone;
	}

	void LateUpdate()
	{
		if (updateFlags != UpdateFlags.UpdateNone) Commit();
	}
}
