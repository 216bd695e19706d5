/*
 * Tints a board tile's sprite to match its move type, both in the editor and at runtime. Start
 * colours the tile once. Update keeps retrying each frame until a type other than NOT_SET has been
 * applied, and SetColor picks one of four shared static colours.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BoardGameMoveLocation : MonoBehaviour
{
	/// <summary>
	/// The colours are static and shared by every tile, so a change here only shows on tiles
	/// coloured afterwards.
	/// </summary>
	public static Color TREASURE_BONUS_COLOR = new Color(1f, 0.68235296f, 0f, 1f);
	public static Color EXTRA_MOVE_COLOR = new Color(0.9647059f, 0.16862746f, 0.16862746f, 1f);
	public static Color COLLECT_CANNON_BALLS_COLOR = new Color(0f, 0.80784315f, 0.105882354f, 1f);
	public static Color FREE_SPINS_COLOR = new Color(0.2f, 0.3372549f, 1f, 1f);

	public tk2dSprite _sprite;
	public BOARD_GAME_MOVE_TYPES _type;

	public bool _colorSet;

	private void Start()
	{
		SetColor();
	}

	private void Update()
	{
		// A value of 0 is NOT_SET, so untyped tiles keep polling.
		if (!_colorSet && _type != 0)
		{
			SetColor();
		}
	}

	private void SetColor()
	{
		// Set first once a type is chosen, so Update colours a tile at most once; later type changes are not reflected.
		_colorSet = _type != BOARD_GAME_MOVE_TYPES.NOT_SET;
		if (_type == BOARD_GAME_MOVE_TYPES.TREASURE_BONUS)
		{
			_sprite.color = TREASURE_BONUS_COLOR;
		}
		else if (_type == BOARD_GAME_MOVE_TYPES.EXTRA_MOVE)
		{
			_sprite.color = EXTRA_MOVE_COLOR;
		}
		else if (_type == BOARD_GAME_MOVE_TYPES.COLLECT_CANNON_BALLS)
		{
			_sprite.color = COLLECT_CANNON_BALLS_COLOR;
		}
		else
		{
			// This branch catches NOT_SET as well as FREE_SPINS, so a tile that starts untyped
			// shows the free-spins colour until a type is chosen.
			_sprite.color = FREE_SPINS_COLOR;
		}
	}

	public enum BOARD_GAME_MOVE_TYPES
	{
		NOT_SET,
		TREASURE_BONUS,
		EXTRA_MOVE,
		COLLECT_CANNON_BALLS,
		FREE_SPINS
	}
}
