/*
 * A vertical layout column with a capacity: it counts as full when it is reserved or when its
 * child count reaches the maximum number of items.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
[RequireComponent(typeof(VerticalLayoutGroup))]
public class UIColumn : MonoBehaviour
{
	public int _maxItems = 2;

	public bool _isReserved;

	private RectTransform _trans;

	public bool _isFull
	{
		get
		{
			return _isReserved || _childs >= _maxItems;
		}
	}

	public int _childs
	{
		get
		{
			return _cachedTransform.childCount;
		}
	}

	public VerticalLayoutGroup _vGroup;

	public RectTransform _cachedTransform
	{
		get
		{
			if (_trans == null)
			{
				_trans = (transform as RectTransform);
			}
			return _trans;
		}
	}

	private void Awake()
	{
		_vGroup = GetComponent<VerticalLayoutGroup>();
	}

	public void Resize()
	{
		// Halves the current height and truncates the result, so 301 becomes 150.
		Resize((int)(_cachedTransform.sizeDelta.y / 2f));
	}

	public void Resize(int height)
	{
		// The layout group is enabled only when the height is zero and disabled for any other
		// height.
		_vGroup.enabled = (height == 0);
		Vector2 sizeDelta = new Vector2(_cachedTransform.sizeDelta.x, height);
		_cachedTransform.sizeDelta = sizeDelta;
	}
}
