/*
 * Value type that holds one touch, copied from a Unity Touch or built from explicit fields. This
 * lets mouse and finger input share one shape. MOUSE_POINTER_FINGER_ID is a fixed fingerId named
 * for the mouse pointer.
 */
using UnityEngine;

public struct tk2dUITouch
{
	public const int MOUSE_POINTER_FINGER_ID = 9999;

	/// <summary>
	/// Chaining to this() lets the constructor assign the auto-properties, which a struct requires
	/// first.
	/// </summary>
	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this()
	{
		phase = _phase;
		fingerId = _fingerId;
		position = _position;
		deltaPosition = _deltaPosition;
		deltaTime = _deltaTime;
	}
	
	public tk2dUITouch(Touch touch) : this()
	{
		phase = touch.phase;
		fingerId = touch.fingerId;
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
	}
	
	public TouchPhase phase {
		get;
		private set;
	}
	
	public int fingerId {
		get;
		private set;
	}
	
	public Vector2 position {
		get;
		private set;
	}
	
	public Vector2 deltaPosition {
		get;
		private set;
	}
	
	public float deltaTime {
		get;
		private set;
	}

	/// <summary>
	/// Comma-separated in the order phase, fingerId, position, deltaPosition, deltaTime.
	/// </summary>
	public override string ToString()
	{
		return phase.ToString() + "," + fingerId + "," + position + "," + deltaPosition + "," + deltaTime;
	}
}
