/// <summary>
/// Model of the hourly bonus (Bonus); Brain keeps it for the feature page.
/// </summary>
public class BonusModel
{
	public BonusModel(Brain brain)
	{
	}

	/// <summary>
	/// The time between two hourly bonuses, in seconds, from the tuning data.
	/// </summary>
	public static float GetBonusTime(Brain brain)
	{
		return TuningDataManager._data.hourlyCollectTime;
	}
}
