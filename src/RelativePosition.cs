using UnityEngine;

/// <summary>
/// Places an object at a point of a SizedObject: _relative (0..1 on each axis, 0.5 the centre) of
/// its dimensions, plus _offset. UpdateValues sizes the SizedObject first.
/// </summary>
public class RelativePosition : MonoBehaviour
{
	public SizedObject _sizedObject;
	public Vector2 _relative = new Vector2(0.5f, 0.5f);
	public Vector3 _offset;

	public void UpdateValues()
	{
		if (_sizedObject == null)
		{
			return;
		}
		_sizedObject.UpdateValues();
		Vector2 dimensions = _sizedObject._dimensions;
		transform.localPosition = new Vector3((_relative.x - 0.5f) * dimensions.x, (_relative.y - 0.5f) * dimensions.y, 0f) + _offset;
	}
}
