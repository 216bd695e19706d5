/// <summary>
/// Plain value holder for a winner bonus: a goal and a reward as doubles, plus a spin count.
/// </summary>
public struct WinnerBonusData
{
	public double goal;
	public double reward;
	public int spins;

}
