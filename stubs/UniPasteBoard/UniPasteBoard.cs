// Stand-in for the UniPasteBoard plugin (the device's clipboard), which can't be had here: the
// copied text is logged.
using UnityEngine;

public static class UniPasteBoard
{
    public static void SetClipBoardString(string text)
    {
        Debug.Log("UniPasteBoard stand-in: copied " + text);
    }
}
