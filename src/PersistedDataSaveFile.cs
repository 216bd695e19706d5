/// <summary>
/// Validating message base for save files, exposing a GUID and a save-info string.
/// </summary>
public abstract class PersistedDataSaveFile : ValidatingMessage
{
    public abstract string GetGuid();

    public abstract string GetSaveInfo();
}
