using System;
using System.Text;

/// <summary>
/// The part of HelperMethods that reads the game's own state: the machine, the save, the server.
/// </summary>
public static partial class HelperMethods
{
    /// <summary>
    /// The machine being played, or "Lobby".
    /// </summary>
    public static string CurrentSlotMachineName
    {
        get
        {
            if (SlotMachine.instance != null && SlotMachine.instance._themeId != null)
            {
                return SlotMachine.instance._themeId;
            }
            return "Lobby";
        }
    }

    /// <summary>
    /// The machine played last, or else the lobby theme with the highest unlock level the player
    /// has reached.
    /// </summary>
    public static string GetLastMachineOrHighestPlayable()
    {
        PersistedDataLog log = DataPersister.instance._log;
        if (log != null && log.lastSlotMachine.IsNotEmpty())
        {
            return log.lastSlotMachine;
        }

        int playerLevel = (int)DataPersister.instance._data.xpLevel;
        string best = ThemeManager.defaultTheme;
        int bestLevel = -1;
        foreach (SlotMachineLobbyConfig theme in GameSettings.instance.LobbyThemes)
        {
            ThemeSpecificSettings settings = GameSettings.instance.GetThemeSettings(theme._id);
            int unlockLevel = settings != null && settings.RequiresLevel() ? settings._unlockLevel : 0;
            if (unlockLevel <= playerLevel && unlockLevel > bestLevel)
            {
                best = theme._id;
                bestLevel = unlockLevel;
            }
        }
        return best;
    }

    /// <summary>
    /// The bet that the theme's paytable values are based on.
    /// </summary>
    public static float GetBaseBet(SlotMachineThemeConfig themeConfig)
    {
        if (themeConfig._usePaytableBet)
        {
            return themeConfig._paytableBet;
        }
        return (float)PaylineResult.GetPayoutBaseValue();
    }

    static string _launchedGuid;

    /// <summary>
    /// Runs once per launch for each guid, when the game has loaded a save that has a guid: the
    /// server gets the user's device data for that guid.
    /// </summary>
    public static void LaunchedGameAndGuidHasBeenSet(string guid)
    {
        if (guid.IsEmpty() || guid == _launchedGuid)
        {
            return;
        }
        _launchedGuid = guid;
        FC.Debug.Log("LaunchedGameAndGuidHasBeenSet: " + guid);
        RemoteSaves.instance.UploadUserTrackingData();
    }

    /// <summary>
    /// Who and what this client is, for support mails, log dumps and crash reports.
    /// </summary>
    public static string GetClientDebugInfo()
    {
        StringBuilder sb = new StringBuilder();
        PersistedData data = DataPersister.instance != null ? DataPersister.instance._data : null;
        sb.AppendLine("guid: " + (data != null ? data.guid : "none"));
        sb.AppendLine("deviceId: " + DeviceId);
        sb.AppendLine("fbId: " + (data != null && data.fbUserId.IsNotEmpty() ? data.fbUserId : "none"));
        sb.AppendLine("version: " + AppVersion._VersionNumber);
        sb.AppendLine("server: " + RemoteSaves._server);
        sb.AppendLine("machine: " + CurrentSlotMachineName);
        sb.AppendLine("date: " + DateTime.UtcNow.ToString("u"));
        foreach (string line in GetLoggingHeaderGetDeviceInfo())
        {
            sb.AppendLine(line);
        }
        return sb.ToString();
    }
}
