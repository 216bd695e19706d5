/// <summary>
/// Stamps the save with the version of the app running it; the version it had before is kept in
/// lastGameVersion.
/// </summary>
public class PersistedDataChangeInfoSetAppVersion : PersistedDataChangeInfoBase
{
    public static void Commit(PersistedData data)
    {
        string version = AppVersion._VersionNumber.ToString();
        if (data.gameVersion != version)
        {
            data.lastGameVersion = data.gameVersion;
            data.gameVersion = version;
        }
        data.clientGameVersion = AppVersion._VersionNumber;
    }
}
