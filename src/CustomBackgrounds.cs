/*
 * Builds the reels background from sprite parts and swaps to a free-spins version while free spins
 * run. Awake subscribes to the free-spin start and pre-summary events. It then builds the normal
 * background, plus a hidden free-spins one when parts exist, from either the compound or the
 * simple arrays. The start handler shows the free-spins background and hides the normal one, and
 * the pre-summary handler reverses this.
 */
using UnityEngine;
using System;

public class CustomBackgrounds : MonoBehaviour
{
	[Serializable]
	public class BackgroundPart
	{
		public tk2dSprite _sprite;
		public Sprite _spriteU;
		public Vector3 _position;
		public Vector3 _scale = Vector3.one;
	}

	public BackgroundPart[] _bgCompound;
	public BackgroundPart[] _bgCompoundFreeSpins;
	public BackgroundPart[] _bgSimple;
	public BackgroundPart[] _bgSimpleFreeSpins;
	public bool _useCompoundBackground;
	public Vector3 _scale = Vector3.one;
	private GameObject _background;
	private GameObject _fsBackground;
	private SlotMachine _slotMachine;

	void Awake()
	{
		_slotMachine = SlotMachine.instance;
		_slotMachine.OnStartFreeSpins += OnStartFreeSpins;
		_slotMachine.OnBeforeFreeSpinsSummary += OnBeforeFreeSpinsSummary;

		if (_useCompoundBackground)
		{
			_background = CreateBackground("bg", _bgCompound);
			if (_bgCompoundFreeSpins.Length > 0)
			{
				_fsBackground = CreateBackground("fs_bg", _bgCompoundFreeSpins);
				_fsBackground.SetActive(false);
			}
		}
		else
		{
			_background = CreateBackground("bg", _bgSimple);
			if (_bgSimpleFreeSpins.Length > 0)
			{
				_fsBackground = CreateBackground("fs_bg", _bgSimpleFreeSpins);
				_fsBackground.SetActive(false);
			}
		}
	}

	void OnDestroy()
	{
		_slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
		_slotMachine.OnBeforeFreeSpinsSummary -= OnBeforeFreeSpinsSummary;
		// Both backgrounds are children of the slot machine, not of this object, so they would
		// outlive this component unless destroyed here.
		if (_background != null)
		{
			Destroy(_background);
		}

		if (_fsBackground != null)
		{
			Destroy(_fsBackground);
		}
	}

	private void OnStartFreeSpins(int numSpins)
	{
		// Without a free-spins background, the normal one stays visible throughout.
		if (_fsBackground != null)
		{
			_fsBackground.SetActive(true);
			if (_background != null)
			{
				_background.SetActive(false);
			}
		}
	}

	private void OnBeforeFreeSpinsSummary(double freeSpinPayout)
	{
		if (_fsBackground != null)
		{
			_fsBackground.SetActive(false);
			if (_background != null)
			{
				_background.SetActive(true);
			}
		}
	}




	private GameObject CreateBackground(string name, BackgroundPart[] parts)
	{
		GameObject background = new GameObject(name);
		background.transform.parent = _slotMachine.transform;
		
		// Keeps only the reels holder's depth and zeroes x and y. For example, a holder at (40,
		// -20, 5) gives (0, 0, 5).
		Vector3 pos = _slotMachine._reelsHolder.localPosition;
		pos.x = 0f;
		pos.y = 0f;

		background.transform.localPosition = pos;
		background.transform.localScale = _scale;

		background.layer = Layers.reelsLayerMask;

		for (int i = 0; i < parts.Length; i++)
		{
			BackgroundPart part = parts[i];
			GameObject p = new GameObject("p" + i);
			p.transform.parent = background.transform;
			p.transform.localPosition = part._position;
			p.transform.localScale = part._scale;

			// Each part sets its own layer, because a new child does not take its parent's layer.
			p.layer = Layers.reelsLayerMask;

			// A part without a Unity sprite still creates an empty, positioned child.
			if (part._spriteU != null)
			{
				SpriteRenderer spriteRenderer = p.AddComponent<SpriteRenderer>();
				spriteRenderer.sprite = part._spriteU;
			}
		}

		return background;
	}

}
