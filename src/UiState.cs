/*
 * Three UI states, with Lobby pinned at 0 as the default.
 */
using UnityEngine;

public enum UiState
{
	Lobby = 0,
	SlotMachine,
	FullScreenWindow
}
