using UnityEngine;

/// <summary>
/// The board mini game of the PeterPan theme, as far as the debug buttons reach it: the move type
/// that the next board roll is forced to, and the jackpot pick game test switch. The instance is the
/// mini game that is running.
/// </summary>
public class PeterPanMiniGame : MonoBehaviour
{
	public static PeterPanMiniGame instance;

	public BoardGameMoveLocation.BOARD_GAME_MOVE_TYPES _dbgForceType = BoardGameMoveLocation.BOARD_GAME_MOVE_TYPES.NOT_SET;
	public bool _testJackpotGame;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
