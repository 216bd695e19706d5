/// <summary>
/// Whether a script animation uses global (zero) or local (one) coordinates.
/// </summary>
[System.Serializable]
public enum FCScriptAnimCoordinatesType
{
    Global,
    Local
}
