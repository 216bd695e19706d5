/// <summary>
/// Separates the final board generation pass from a mid-outcome one.
/// </summary>
public enum BoardGenerationPhase
{
 Final = 0,
 MidOutcome = 1,
}
