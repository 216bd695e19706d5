/*
 * Reports horizontal swipes on a UI element. A left-button drag records its start point in the
 * element's local space; on release, the horizontal distance is checked against _triggerDistance
 * and OnSwipe gets Right or Left. Up and Down are never sent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwipeListener : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	public enum Direction
	{
		Left, Right, Up, Down
	};

	public System.Action<Direction> OnSwipe;
	public float _triggerDistance = 200;
	
	private RectTransform __viewRect;
	bool _dragging;
	Vector2 _pointerStartLocalCursor;

	/// <summary>
	/// Requires the object to be a UI element, since the cast fails otherwise; the result is cached
	/// after first use.
	/// </summary>
	protected RectTransform viewRect 
	{
		get 
		{
			if (__viewRect == null) 
			{
				__viewRect = (RectTransform)transform;
			}
			return __viewRect;
		}
	}

	public virtual void OnBeginDrag(PointerEventData eventData) 
	{
		if (eventData.button != PointerEventData.InputButton.Left) return;

		_pointerStartLocalCursor = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(this.viewRect, 
			eventData.position, eventData.pressEventCamera, out _pointerStartLocalCursor);
		_dragging = true;
	}
	
	public virtual void OnEndDrag(PointerEventData eventData) 
	{
		if (eventData.button != PointerEventData.InputButton.Left) return;
		Vector2 localCursor;
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(this.viewRect, 
			eventData.position, eventData.pressEventCamera, out localCursor))
			return;

		_dragging = false;
		var delta = localCursor - _pointerStartLocalCursor;
		if (Mathf.Abs(delta.x) >= _triggerDistance)
		{
			var swipeToDirection = Direction.Right;
			// A delta.x of zero can pass the check only when _triggerDistance is 0, and then
			// counts as Left.
			if (delta.x <= 0)
			{
				swipeToDirection = Direction.Left;
			}

			if (OnSwipe != null)
			{
				OnSwipe.Invoke(swipeToDirection);
			}
		}
	}

	/// <summary>
	/// Empty, but implementing IDragHandler is what lets the event system choose this object as the
	/// drag target, so begin and end drag reach it.
	/// </summary>
	public virtual void OnDrag(PointerEventData eventData) 
	{
		if (eventData.button != PointerEventData.InputButton.Left) return;
	}
}
