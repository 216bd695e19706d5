/// <summary>
/// Shows what a completed quest pays (coins and gems) as a full screen or, on level-up, as a
/// popup. _blocking holds spins and the quest flow while it is up; it is cleared once the screen is
/// hidden.
/// </summary>
public class QuestRewardScreen : WindowV2
{
	public static bool _blocking;

	public TextBoxProxy _title;
	public TextBoxProxy _coins;
	public TextBoxProxy _gems;

	public void Init(Quest quest, bool popup)
	{
		if (_title != null)
		{
			_title.text = quest.GetTitleText();
		}
		if (_coins != null)
		{
			_coins.text = quest.GetCoinWinnings().ToString("N0");
		}
		if (_gems != null)
		{
			double gems = quest.GetGemWinnings();
			_gems.text = gems.ToString("N0");
			_gems.gameObject.SetActive(gems > 0);
		}
	}

	protected override void OnAfterHide()
	{
		base.OnAfterHide();
		_blocking = false;
	}
}
