/*
 * Nine dock anchors on a three-by-three grid, numbered row by row from top-left.
 */
using UnityEngine;

public enum DockPosition
{
	TopLeft = 0,
	TopMiddle = 1,
	TopRight = 2,

	CenterLeft = 3,
	Center = 4,
	CenterRight = 5,

	BottomLeft = 6,
	BottomMiddle = 7,
	BottomRight = 8,
}
