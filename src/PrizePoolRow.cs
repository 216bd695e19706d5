/*
 * Fills one prize-tier row's text boxes from a rank range and its rewards, hiding the trophies box
 * when no trophies are given and the whole row when coins, XP and trophies are all zero.
 */
using UnityEngine;

public class PrizePoolRow : MonoBehaviour
{
	public TextBoxProxy _rank;
	public TextBoxProxy _coins;
	public TextBoxProxy _xp;
	public TextBoxProxy _trophies;
	
	public string _coinsPrefix = "<sprite=0> ";
	
	public void SetData ( ulong rankMin, ulong rankMax, ulong coins, ulong xp, ulong trophies )
	{
		if (_rank != null)
			_rank.text = rankMin.ToString();
		
		// A range shows only when the ranks differ, e.g. rankMin 4 and rankMax 10 give "4-10";
		// equal ranks show just "4".
		if (rankMax > rankMin && _rank != null)
			_rank.text += "-" + rankMax.ToString();
		
		//text formatting to match other podium money fields
		if (_coins != null)
			_coins.text = _coinsPrefix + coins.ToString("N0");
		if (_xp != null)
			_xp.text = xp.ToString("N0");
		if (_trophies != null)
		{
			_trophies.text = trophies.ToString("N0");
			
			//don't show the trophies unless there are trophies awarded
			if (trophies <= 0)
				_trophies.gameObject.SetActive(false);
		}
		
		if (coins <= 0 && xp <= 0 && trophies <= 0)
			gameObject.SetActive(false);
	}
}
