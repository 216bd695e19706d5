/// <summary>
/// Game generation identifiers, each given an explicit value from zero to five.
/// </summary>
public enum GameGeneration
{
    SlotsVacation = 0,
    BBC = 1,
    Classic = 2,
    Lights = 3,
    Sega=4,
    Atlanta = 5
}
