// Stand-in for the UniPasteBoard plugin (the device's clipboard), which can't be had here: the
// copied text is kept in `clipBoard` and logged.
using UnityEngine;

public static class UniPasteBoard
{
    public static string clipBoard;

    public static void SetClipBoardString(string text)
    {
        clipBoard = text;
        Debug.Log("UniPasteBoard stand-in: copied " + text);
    }
}
