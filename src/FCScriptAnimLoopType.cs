/// <summary>
/// Script animation looping: repeat, back-and-forth, or play once, numbered zero to two.
/// </summary>
[System.Serializable]
public enum FCScriptAnimLoopType
{
    Loop,
    BackAndForth,
    OneTime
}
