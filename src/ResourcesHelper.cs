/*
 * Loads a theme's unlock-title sprite from Resources using the lower-cased theme id. Unity returns
 * null when no asset matches.
 */
using UnityEngine;

public static class ResourcesHelper
{
    public static Sprite LoadUnlockTitle(string themeId)
    {
        return Resources.Load<Sprite>("unlock-title_" + themeId.ToLowerInvariant());
    }

}
