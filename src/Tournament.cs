/*
 * Holds one tournament's data as received, plus client-side values derived from it. SetupData runs
 * after the data arrives. It rewrites theme names through GameGenieHelper, turns relative start
 * and end seconds into local times, and builds supportedThemeIds, which IsTournamentValidForTheme
 * and IsTournamentValidForGame read. GetHashMessage overrides the ValidatingMessage method by
 * joining selected fields into one string. Static helpers split keys and build or strip gift
 * GUIDs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;
using Object = UnityEngine.Object;

public class Tournament : ValidatingMessage {

    /// <summary>
    /// One builder is shared by every instance, and GetHashMessage clears and reuses it, so two
    /// calls running at the same time would mix their output.
    /// </summary>
    public static StringBuilder sb = new StringBuilder();

    //CLIENT DATA START
    public string key {get;set;} // 0706-12mar15
    public string name {get;set;} // pinkpanther (The key =0503-pinkpanther)
    public string displayName {get;set;} // pinkpanther (The key =0503-pinkpanther)
    public string image {get;set;} // 2015/03/112gq5h5h8q/half.png
    public string theme {get;set;} // pinkpanther
    public double durationMinutes {get;set;} //60
    public bool special {get;set;} // false
    public double startSeconds { get; set; }
    public double endSeconds { get; set; }
    public DateTime startTime { get; set; }
    public DateTime endTime { get; set; }
    public bool endedOnClient { get; set; }
    public int unlockLevel {get;set;} // 4
    public ulong numPlayers {get;set;} // 2039823
    public ulong prizePool {get;set;} //39098509
    public ulong xpPool {get; set; } // 75,000,000
    public string guid {get;set;} // bL32ljDN76kmL55bn
    public double yourScore {get;set;}
    public long yourRank {get;set;}
    public double yourBet {get;set;}
    public string supportedThemes { get; set; } // pinkpanther-capice-something
    public double minBetAmount { get; set; } //44
    public double maxBetAmount { get; set; } // Do not enforce this, override the client value if set
    public LeaderboardRank[] topRanks { get; set; }
    public double yourLeaderboardScore { get; set; }
    public bool forceJoin { get; set; }
    public float gemsOnReels { get; set; }
    public float bigWinPoints { get; set; }
    public bool ianPointMode { get; set; }
    public float betAnte { get; set; }
    public int tourneyType { get; set; }

    public enum TourneyType
    {
        Normal = 0,
        ProgressiveLite = 1
    }

    /// <summary>
    /// Casts the raw int directly, so any value other than 0 or 1 gives an unnamed TourneyType.
    /// </summary>
    public TourneyType _tourneyType
    {
        get
        {
            return (TourneyType)tourneyType;
        }
    }

    //CLIENT DATA END

    public override string GetHashMessage()
    {
        // The field order and formatting below make up the hash string; any change to them changes
        // the output.
        sb.Length = 0;

        sb.Append(guid);
        sb.Append(",");
        // The "r" round-trip format keeps full double precision, while the numbers appended later
        // use default formatting for the current culture.
        sb.AppendFormat("{0:r}", yourBet);
        sb.Append(",");
        sb.Append(yourRank);
        sb.Append(",");
        sb.AppendFormat("{0:r}", yourScore);
        sb.Append(",");
        sb.Append(key);
        sb.Append(",");
        sb.Append(unlockLevel);
        sb.Append(",");
        sb.Append(theme);

        // When supportedThemes is set, it follows theme with no comma between them; e.g. theme "x"
        // and supportedThemes "x-y" give "xx-y," before minBetAmount.
        if (!String.IsNullOrEmpty(supportedThemes))
        {
            sb.Append(supportedThemes);
            sb.Append(",");
        }

        sb.Append(minBetAmount);
        sb.Append(",");
        sb.Append(forceJoin);
        sb.Append(",");
        sb.Append(gemsOnReels);
        sb.Append(",");
        sb.Append(bigWinPoints);
        sb.Append(",");
        sb.Append(ianPointMode);
        sb.Append(",");
        sb.Append(displayName);
        sb.Append(",");
        sb.Append(betAnte);

        return sb.ToString();
    }

    public void SetupData()
    {
        key = GameGenieHelper.ReplaceTournamentTheme(key);
        name = GameGenieHelper.ReplaceTournamentTheme(name);
        displayName = GameGenieHelper.ReplaceTournamentTheme(displayName);
        theme = GameGenieHelper.ReplaceTournamentTheme(theme);
        // supportedThemes may be null here, and is then left as it is.
        if (supportedThemes != null)
            supportedThemes = string.Join("-", supportedThemes.Split('-').Map(s => GameGenieHelper.ReplaceTournamentTheme(s)));

        // Both values are offsets from now; e.g. endSeconds 3600 gives an end one hour after
        // SetupData runs, converted to local time.
        endTime = DateTime.UtcNow.AddSeconds(endSeconds).ToLocalTime();
        startTime = DateTime.UtcNow.AddSeconds(startSeconds).ToLocalTime();

        // supportedThemeIds stays null when supportedThemes is null or empty.
        if (!String.IsNullOrEmpty(supportedThemes))
        {
            string[] supportedThemeIdsArray = supportedThemes.Split('-');
            supportedThemeIds = new System.Collections.Generic.Dictionary<string, bool>();
            if (supportedThemeIdsArray != null && supportedThemeIdsArray.Length > 0)
            {
                for (int i = 0; i < supportedThemeIdsArray.Length; ++i)
                {
                    string themeName = supportedThemeIdsArray[i];
                    if (UiManager.instance.IsThemeValidForGame(themeName))
                    {
                        // Keys are lowercased, and Dictionary.Add throws if the same name appears
                        // twice, ignoring case.
                        supportedThemeIds.Add(themeName.ToLower(), true);
                    }
                }
            }
        }
    }

    // More info
    public override string ToString()
    {
        bool userParticipated = yourRank > 0 || yourScore > 0;
        string rs = userParticipated ? " rank=" + yourRank + " score=" + yourScore.ToString("N0") : String.Empty;
        // Shows theme when it equals supportedThemes, and otherwise supportedThemes, which may be
        // null or empty.
        string theme = this.theme == supportedThemes ? this.theme : supportedThemes;
        return key + " " + theme + " end=" + endTime + " pool=" + prizePool.ToString("N0") + rs;
    }

    public System.Collections.Generic.Dictionary<string, bool> supportedThemeIds;

    /// <summary>
    /// Compares theme case-sensitively first, then looks up the lowercased id; the lookup needs
    /// supportedThemeIds, which is null unless SetupData found supported themes.
    /// </summary>
    public bool IsTournamentValidForTheme(string id)
    {
        if (theme == id || supportedThemeIds.ContainsKey(id.ToLower()))
        {
            return true;
        }
        return false;
    }

    public bool IsProgressiveTournament()
    {
        return key.Contains("-pj-");
    }

    public bool IsLiteProgressive()
    {
        return _tourneyType == TourneyType.ProgressiveLite;
    }

    public bool IsLeaderboard()
    {
        return theme.StartsWith("GlobalV1");
    }

    public bool IsTournamentValidForGame()
    {
        // True only after SetupData has kept at least one valid theme.
        return supportedThemeIds != null && supportedThemeIds.Count > 0;
    }

    #region Helpers

    /// <summary>
    /// Returns the second hyphen-separated part, with empty parts dropped; e.g. "0503-pinkpanther"
    /// gives "pinkpanther" and "a--b" gives "b". Calling Split on a null key throws.
    /// </summary>
    public static string GetThemeFromKey(string key)
    {
        string[] parts = key.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length >= 2)
        {
            // Second element is the theme
            return parts[1];
        }
        return string.Empty;
    }


    /// <summary>
    /// Splits like GetThemeFromKey, but a null or empty key, or one with fewer than two parts,
    /// gives "none".
    /// </summary>
    public static string GetShardFromKey(string key)
    {
        if (!string.IsNullOrEmpty(key))
        {
            string[] parts = key.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2)
            {
                return parts[1];
            }
        }
        return "none";
    }

    public static string GetCoinGiftGuid(string tourneyKey)
    {
        return string.Format("{0}-coin", tourneyKey);
    }

    public static string GetXpGiftGuid(string tourneyKey)
    {
        return string.Format("{0}-xp", tourneyKey);
    }

    public static string GetTournamentKeyFromGift(FreeGifts gift)
    {
        // Strips every "-coin" and "-xp" anywhere in the GUID, which reverses GetCoinGiftGuid and
        // GetXpGiftGuid only when the key itself contains neither.
        return gift.giftGuid.Replace("-coin", string.Empty).Replace("-xp", string.Empty);
    }

    /// <summary>
    /// Returns the fraction of the run still left; e.g. 15 of 60 minutes left gives 0.25. The value
    /// is negative after the end and above 1 before the start.
    /// </summary>
    public float GetTimeLeftPercent()
    {
        TimeSpan eT = endTime.Subtract(DateTime.Now);
        double eTTime = eT.TotalSeconds;
        TimeSpan sE = endTime.Subtract(startTime);
        double sETime = sE.TotalSeconds;
        float timeLeft = (float)(eTTime / sETime);
        return timeLeft;
    }

    public int GetLockLevel()
    {
        // An unlockLevel of zero or less falls back to TournamentDataManager.LEVEL_TO_JOIN.
        return this.unlockLevel > 0 ? this.unlockLevel : TournamentDataManager.LEVEL_TO_JOIN;
    }

    #endregion
    }
