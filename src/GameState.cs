/// <summary>
/// Top-level state: in the lobby (zero) or at a slot machine (one).
/// </summary>
public enum GameState
{
    Lobby,
    SlotMachine
}
