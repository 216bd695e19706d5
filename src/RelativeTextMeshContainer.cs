/*
 * In Awake, also in edit mode, sets the TextContainer width to the x distance between two
 * transforms minus both margins. For example, objects at 0 and 10 with margins 1 and 2 give a
 * width of 7.
 */
using TMPro;
using UnityEngine;

[ExecuteInEditMode]
public class RelativeTextMeshContainer : MonoBehaviour
{
    public Transform _leftObject;
	public Transform _rightObject;

	public float _leftDistance;
	public float _rightDistance;

	void Awake()
	{
		if (_leftObject == null || _rightObject == null)
			return;

		var distance = _rightObject.position.x - _leftObject.position.x;

		var finalWidth = distance - _leftDistance - _rightDistance;

		var c = GetComponent<TextContainer>();
		if (c != null)
		{
			c.width = finalWidth;
		}
	}
}
