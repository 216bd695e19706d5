/*
 * Reports the app's version data: compile-time version constants, plus a base version, build
 * number and build date read from the Unity text resource "AppVersion/build_info". Every getter
 * that needs the resource-backed values checks updatedFromFile and calls UpdateFromFile on first
 * use. UpdateFromFile splits the text on '|' and parses the fields as
 * date|baseVersion|buildNumber. After a completed read the flag stays set even if parsing failed,
 * so a malformed file leaves the defaults of 0 and null for the rest of the run. The composite
 * strings join these values with CURRENT_VERSION.
 */
using UnityEngine;
using System;

public static class AppVersion
{
    public const int PD_CHANGE_VERIFICATION_VERSION = 42;
    public const int ARKANOID_VERSION = 41;
    public const int BOMBERMAN_VERSION = 51;
    public const int CENTIPEDE_VERSION = 52;
    public const int DONKEYKONG_VERSION = 53;
    public const int EXCITEBIKE_VERSION = 54;
    public const int TOURNAMENT_VERSION = 55;
    public const int GALAGA_VERSION = 56;
    public const int JAMAICA_VERSION = 57;
    public const int PROGRESSIVE_VERSION = 58;
    public const int ICE_CLIMBERS_VERSION = 59;
    public const int JOUST_VERSION = 60;
    public const int KIRBY_VERSION = 61;
    public const int LEMMINGS_VERSION = 62;
    public const int LEMMINGS_V2_VERSION = 63;
    public const int NINTENDOGS_VERSION = 64;
    public const int OUTRUN_VERSION = 65;
    public const int PAPERBOY_VERSION = 66;
    public const int QBERT_VERSION = 67;
    public const int RAMPAGE_VERSION = 68;
    public const int RAMPAGE2_VERSION = 69;
    public const int SONIC_VERSION = 70;
    public const int TETRIS_VERSION = 71;
    public const int ULTIMA_VERSION = 72;
    public const int VECTORMAN_VERSION = 73;
    public const int W_VERSION = 74;

    public const int VERSION_MOBIUS = 146;

    /// <summary>
    /// Aliases VERSION_MOBIUS, and both _VersionNumber and fullVersion report it, so moving to a
    /// new current version means adding a constant and repointing this one.
    /// </summary>
    public const int CURRENT_VERSION = VERSION_MOBIUS;
    public static int _VersionNumber
    {
        get
        {
            return CURRENT_VERSION;
        }
    }
    public static string companyName
    {
        get
        {
            return "MelroNor";
        }
    }

    public static int majorVersion
    {
        get
        {
            // This is a literal rather than a reference to VERSION_MOBIUS, so it does not follow
            // CURRENT_VERSION when that changes.
            return 146;
        }
    }

    private static int _buildDate;
    private static int _jenkinsBuildNumber;
    /// <summary>
    /// Stays null, with _buildDate and _jenkinsBuildNumber left at 0, when the resource has fewer
    /// than three '|'-separated fields.
    /// </summary>
    private static string _baseVersion = null;

    /// <summary>
    /// Set at the end of every completed UpdateFromFile call, so a successful or failed parse is
    /// not retried.
    /// </summary>
    private static bool updatedFromFile = false;
    public static string BaseVersion
    {
        get
        {
            if (!updatedFromFile)
                UpdateFromFile();
            return AppVersion._baseVersion;
        }
    }

    public static int buildDateInt
    {
        get
        {
            if (!updatedFromFile)
                UpdateFromFile();
            return _buildDate;
        }
        private set
        {
            _buildDate = value;
        }
    }

    public static int buildDate
    {
        get
        {
            if (!updatedFromFile)
                UpdateFromFile();
            return _buildDate;
        }
    }

    public static int jenkinsBuildNumber
    {
        get
        {
            if (!updatedFromFile)
                UpdateFromFile();
            return _jenkinsBuildNumber;
        }
    }

    public static string appStoreVersion
    {
        get
        {
            if (!updatedFromFile)
                UpdateFromFile();
            // Gives base.build, for example "1.2.345"; a null base version concatenates as empty,
            // giving ".345".
            return AppVersion.BaseVersion + "." + AppVersion.jenkinsBuildNumber.ToString();
        }
    }

    public static string fullVersion
    {
        get
        {
            if (!updatedFromFile)
                UpdateFromFile();
            // With a resource text of "7|1.2|345" this gives "1.2.345.7.146": base version, build
            // number, build date field, then CURRENT_VERSION.
            return string.Format("{0}.{1}.{2}.{3}", new object[]
            {
                AppVersion.BaseVersion,
                AppVersion.jenkinsBuildNumber,
                AppVersion.buildDate,
                AppVersion.CURRENT_VERSION
            });
        }
    }

    public static string fullVersionStr
    {
        get
        {
            return "v" + AppVersion.fullVersion;
        }
    }

    static int currentDateString
    {
        get
        {
            return int.Parse(string.Format("{0:yyMMddHH}", System.DateTime.UtcNow));
        }
    }

    static string buildInfoPath
    {
        get
        {
            return string.Empty;
        }
    }

    public static void SetBuildNumberFromBuildServer(string baseVersion, int buildVersion)
    {
    }

    private static void WriteBuildNumber(string baseVersion, int buildNumber)
    {
    }

    private static void UpdateFromFile()
    {
        UnityEngine.TextAsset info = UnityEngine.Resources.Load(
            "AppVersion/build_info") as UnityEngine.TextAsset;
        string source = info.text;

        // Fields past the third are ignored.
        string[] components = source.Split(new char[] { '|' });
        if (components.Length >= 3)
        {
            // Fields are assigned in order, so a later parse failure keeps the earlier values:
            // "7|1.2|x" sets date 7 and base "1.2" and leaves the build number at 0.
            try
            {
                AppVersion._buildDate = int.Parse(components[0]);
                AppVersion._baseVersion = components[1];
                AppVersion._jenkinsBuildNumber = int.Parse(components[2]);
            }
            catch (Exception e)
            {
                ZENLANIX.Debug.LogError("Bad input: " + e.ToString());
            }
        }

        updatedFromFile = true;
    }

    static void WriteToInfoFile(int date, string baseVersion, int buildNumber)
    {
    }
}
