/*
 * Serializable save record with a tutorial-shown flag, typed into CustomThemeSaves.
 */
using System;

[Serializable]
public class UESavesData
{
    public bool _tutorialShown;
}

public class UEThemeSaves : CustomThemeSaves<UESavesData>
{
}
