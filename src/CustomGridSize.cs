/*
 * On screens that are not widescreen, replaces the attached grid layout's cell size with
 * _tabletSize.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomGridSize : MonoBehaviour
{
	public Vector2 _tabletSize;

	private void Start()
	{
		if (!Brain._widescreen)
		{
			GridLayoutGroup gg = GetComponent<GridLayoutGroup>();
			gg.cellSize = _tabletSize;
		}
	}
}
