/// <summary>
/// Free spin selection kinds, None zero, the rest one to five.
/// </summary>
public enum FreeSpinSelectionType
{
	None = 0,
	BonusPrize,
	Multiplier,
	StaticScreen,
	Generic,
    MiniGame,
}
