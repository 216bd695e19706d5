/*
 * A free-gift response. ParseTournamentUserScore deserializes the json field into tournament
 * scores keyed by string, or returns null when json is empty.
 */
using System.Collections.Generic;

public class FreeGiftResponse 
{
	public List<FreeGifts> freeGifts;
	public string json;
	 
	public Dictionary<string, TournamentUserScore> ParseTournamentUserScore()
	{
		if (!string.IsNullOrEmpty(json))
		{
			return HelperMethods.ParseJson<Dictionary<string, TournamentUserScore>>(json);
		}
		return null;
	}
}
