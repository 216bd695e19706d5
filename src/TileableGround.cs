/*
 * Holds a ground tile's width and switches its optional foreground objects on or off.
 */
using UnityEngine;

public class TileableGround : MonoBehaviour
{
	public float _width;

	public Transform _t;

	public GameObject _foregroundObjectsParent;

	private void Awake()
	{
		_t = base.transform;
		// A zero width is measured instead: mesh bounds X of 10 at a scale of 2 gives 20.
		if (_width == 0f)
		{
			_width = base.GetComponent<MeshFilter>().mesh.bounds.size.x * _t.localScale.x;
		}
	}

	public void ToggleForeground(bool active)
	{
		if (_foregroundObjectsParent != null)
		{
			_foregroundObjectsParent.SetActive(active);
		}
	}
}
