// Stand-in for 2D Toolkit (tk2d): one sprite of a sprite collection, its name and its bounds in
// local units.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name = string.Empty;
	public Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
	public Vector2[] uvs = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };

	public Bounds GetBounds()
	{
		return bounds;
	}
}
