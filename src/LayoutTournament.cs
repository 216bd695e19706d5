/*
 * Fills the tournament page from TournamentDataManager and ignores the passed arguments. The "N0"
 * format adds group separators without decimals, so 1234567 shows as 1,234,567 in en-US culture.
 */
using UnityEngine;
using ZENLANIX;

public class LayoutTournament : PaytablePage
{	
	public TextBoxProxy jackPotValue;
	public TextBoxProxy betDetails;
	public TextBoxProxy betLevel;
	
	public override void SetData(PaytablePage page, params object[] data)
	{
		jackPotValue.text = TournamentDataManager._data.prizePool.ToString("N0");
		betDetails.text = string.Format("Bet {0} or higher to gain BONUS diamonds.", TournamentDataManager.instance.GetMinBetAmount().ToString("N0"));
		betLevel.text = string.Format("Must be level {0} to join.", TournamentDataManager._data.GetLockLevel());
	}
	
	
}
