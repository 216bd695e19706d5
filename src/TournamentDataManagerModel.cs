/*
 * Holds one tournament's client state: cached data, leaderboard ranks, history, payouts, and the
 * last score and bet sent. It also provides static helpers for point scoring, guest names and
 * pictures, icon paths and the unlock check. GotTournamentRanks fills in missing names and guest
 * pictures before caching the ranks.
 */
using System;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
public class TournamentStatistic
{
    //these will be sent with score submissions
    public double	totalBet; //final total bet
    public double	score;
    public int		numSpins; //final num spins
    public int		numBigWins; //total big wins
    public double	bonusGameDiamonds;
}

public class TournamentDataManagerModel
{
    #region constants
    public const int		TOURNAMENT_REFRESH_TIME_SECONDS = 5; //in seconds
    public const int		TOURNAMENT_REFRESH_LONG_TIME_SECONDS = 15; //in seconds
    public const int		NUM_TOURNAMENT_SLOTS = 4;
    public const int		NUM_GUEST_PICTURES = 8;
    public const int		PAYOUT_REQUEST_SECONDS = 5; //in seconds
    public const float		TIME_BETWEEN_CHECK_ENDED_TOURNAMENTS = 10.0f; //10 seconds
    public const float		SEND_SCORE_TIME = 5.0f;//5 secods
    public const float		GET_PROGRESSIVE_DATA_TIME = 5.0f; //5 swconds
    public const float		POST_PROGRESSIVE_SCORE_UPDATE_TIME = 5.0f;
    public const float		TOURNAMENT_POST_SCORE_UPDATE_TIME = 2.5f;//2.5 seconds
    public const float		TOURNAMENT_RESULTS_SCREEN_TIMER = 5.0f;//5 seconds
    #endregion constants
    
    #region properties
    public string				name;
	public Tournament			_data			= null;
	public LeaderboardRank[]	_leaderboardRanks			= null;
	public TournamentUserScore[]  _tournamentHistory= null;
	public TournamentPayoutLevel[] _payouts = null;
	public double				_lastSentScore;
    public double				_lastSentBet;
    public double				_lastUpdateScore;
    public TournamentUserScore  _finalUserScore = null;//the final TournamentUserScore for the play-tournament feature
    public System.DateTime		_timeLastPayoutsSent;
    public System.DateTime		_timeLastTournamentRefresh;
    private float				_progressiveGiftExpirationTime;
    #endregion properties

    #region send score
 	public void GotTournamentRanks(LeaderboardRank[] ranks)
	{
        for (int rankIdx = 0; rankIdx < ranks.Length; rankIdx++)
        {
            if(string.IsNullOrEmpty(ranks[rankIdx].n))
            {
                // Ranks are edited in place, and that same array is then cached.
                ranks[rankIdx].n = GetGuestName( ranks[ rankIdx ].g );
            }
            ranks[rankIdx].guestPicture = GetGuestPictureName(ranks[ rankIdx ].g);
        }
        
        this._leaderboardRanks = ranks;
 	}
    #endregion send score
	
	#region utilities
	public static double GetBigWinPointsForBet(double bet) 
	{
        double raw_points = bet / 10.0;
		// Math.Round uses banker's rounding by default, so halves go to the even number: a bet of
		// 25 gives 2.5, which rounds to 2, while 1,000 gives 100.
		return Math.Round(raw_points);
	}

 	public static double GetNormalPointsForBet(double bet)
	{
        // For a bet of 1,024, log2 is 10, and 1,024 × 10 = 10,240. Raised to the 0.3 power that is
        // about 15.96, and divided by 3 about 5.32, so 5 points. A bet of 1 gives 0.
        double raw_points = Math.Pow(bet * Math.Log(bet, 2), 0.3) / 3.0;
		return Math.Round(raw_points);
	}
	
	public static double GetBonusReelPointsForBet(double bet)
	{
        double normal_points = TournamentDataManagerModel.GetNormalPointsForBet(bet);
        // Doubles the already rounded normal points, so a bet of 1,024 gives 10.
        double raw_points = normal_points * 2;
		return raw_points;
	}
	
	public static double GetBonusGameBasePointsForBet(double bet)
	{
        // Unlike the big-win points, this value is not rounded.
        return bet / 10.0;
    }

	public static string GetGuestName(string guid)
    {
        string codestring = Math.Abs(guid.GetHashCode()).ToString();
		// Pads the absolute hash with zeros to at least 5 digits and keeps the first 4: a hash of
		// 123 becomes "12300" and gives "Guest 1230".
		while (codestring.Length < 5)
			codestring += "0";
		return string.Format("Guest {0}", codestring.Substring(0, 4));
	}
	
	public static string GetGuestPictureName(string guid)
	{
		int hashCode = Math.Abs(guid.GetHashCode());
		// Picks one of NUM_GUEST_PICTURES names, guest-0 to guest-7.
		return string.Format("guest-{0}", hashCode % NUM_GUEST_PICTURES);
	}
    #region fileNames
    public static string IconFilenameForTheme(string theme)
    {
        return string.Format("images/Tournaments/icon_{0}.png", theme);
    }

    public static string IconFilenameForThemeSmall(string theme)
    {
        return string.Format("images/Tournaments/icon_{0}_small.png", theme);
    }
	#endregion fileNames
    
	public static bool TournamentsUnlocked()
	{
        // tournaments acts as the unlock level. Tuning data must exist, the value must be
        // positive, and the player's level must be at least that value: 10 unlocks at level 10 but
        // not at level 9.
        return TuningDataManager._data != null && TuningDataManager._data.tournaments > 0 && !(TuningDataManager._data.tournaments > (int)DataPersister.instance._data.xpLevel);
	}
	#endregion utilities
}
