using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Helpers for placing, sorting and sliding UI and sprite objects.
/// </summary>
public static class UITools
{
	/// <summary>
	/// World positions just outside the screen's left and right edges, where texts slide out to
	/// and in from.
	/// </summary>
	public static Vector3 _offScreenTextPosLeft = new Vector3(-3000f, 0f, 0f);
	public static Vector3 _offScreenTextPosRight = new Vector3(3000f, 0f, 0f);

	public static void SetOrderInLayer(int order, GameObject go)
	{
		if (go == null)
		{
			return;
		}
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
		{
			r.sortingOrder = order;
		}
	}

	public static void SetSortingLayer(string sortingLayerName, GameObject go)
	{
		if (go == null)
		{
			return;
		}
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
		{
			r.sortingLayerName = sortingLayerName;
		}
	}

	/// <summary>
	/// Puts go and all its children on layer.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		HelperMethods.ChangeLayer(go, layer, true);
	}

	/// <summary>
	/// Makes child a child of parent that fills it: anchors at the corners, no offsets, unit scale.
	/// </summary>
	public static void ParentToStretched(Transform child, Transform parent)
	{
		child.SetParent(parent, false);
		child.localScale = Vector3.one;
		child.localRotation = Quaternion.identity;
		RectTransform rt = child as RectTransform;
		if (rt != null)
		{
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.offsetMin = Vector2.zero;
			rt.offsetMax = Vector2.zero;
		}
		else
		{
			child.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// The first T on t or on one of its parents.
	/// </summary>
	public static T FindInParents<T>(Transform t) where T : Component
	{
		for (Transform p = t; p != null; p = p.parent)
		{
			T component = p.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	/// <summary>
	/// Slides a text off the left of the screen.
	/// </summary>
	public static Tweener TweenTextOutLeft(this Transform t, float time, float delay = 0f, Action onComplete = null, Action onStart = null)
	{
		return Slide(t.DOMoveX(_offScreenTextPosLeft.x, time), delay, onComplete, onStart);
	}

	/// <summary>
	/// Slides a text in from the right of the screen to where it stands now.
	/// </summary>
	public static Tweener TweenTextInFromRight(this Transform t, float time, float delay = 0f, Action onComplete = null, Action onStart = null)
	{
		float x = t.position.x;
		Vector3 start = t.position;
		start.x = _offScreenTextPosRight.x;
		t.position = start;
		return Slide(t.DOMoveX(x, time), delay, onComplete, onStart);
	}

	static Tweener Slide(Tweener tween, float delay, Action onComplete, Action onStart)
	{
		tween.SetDelay(delay).SetEase(Ease.OutCubic);
		if (onStart != null)
		{
			tween.OnStart(() => onStart());
		}
		if (onComplete != null)
		{
			tween.OnComplete(() => onComplete());
		}
		return tween;
	}
}
