// Stand-in for 2D Toolkit (tk2d): a sprite tiled over its dimensions.
using UnityEngine;

public class tk2dTiledSprite : tk2dBaseSprite
{
	[SerializeField] private Vector2 _dimensions = new Vector2(50, 50);

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set
		{
			_dimensions = value;
			UpdateGeometry();
		}
	}
}
