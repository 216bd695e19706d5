/// <summary>
/// Coin spew modes, explicitly numbered zero to two, including a reversed normal.
/// </summary>
public enum CoinSpewType
{
	Normal = 0,
	FreeSpinning = 1,
	NormalReversed = 2
}
