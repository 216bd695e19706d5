/*
 * Keeps per-tooltip show data in the persisted log, keyed by enum name. SetupNewData seeds the
 * starting counts, and ShouldShow consumes shows and prunes spent entries. OnDataLoaded grants one
 * extra SmbBananas show after two weeks.
 */
using System;
using System.Collections.Generic;

public static class ToolTipShowDataManager
{
    public static bool ShouldShow(ToolTipShowData.Type type)
    {
        Dictionary<string, ToolTipShowData> availableTips = DataPersister.instance._log._availableTips;
        if(availableTips == null || availableTips.Count == 0)
            return false;
        
        ToolTipShowData showData = null;
        bool shouldShow = false;
        // Keys are enum names, so renaming an enum member orphans saved entries.
        if (availableTips.TryGetValue(type.ToString(), out showData))
        {
            if (showData.ShouldShow())
                shouldShow = true;

            // Removal right after the decrement limits a tip to its count. For example, SmbBananas
            // with a count of 2 shows, drops to 1 and stays, then shows again after 24 hours,
            // drops to 0 and is removed.
            if (showData._showsLeft <= 0)
            {
                availableTips.Remove(type.ToString());
                if (availableTips.Count == 0)
                    DataPersister.instance._log._availableTips = null;
            }
        }

        return shouldShow;
    }

    public static void SetupNewData(PersistedDataLog log)
    {
        log._availableTips = new Dictionary<string, ToolTipShowData>();
        var tips = log._availableTips;
        tips.Add(ToolTipShowData.Type.SonicBonus.ToString(), new ToolTipShowData(){_showsLeft = 1});
        tips.Add(ToolTipShowData.Type.SmbBananas.ToString(), new ToolTipShowData(){_showsLeft = 2, _minutesBetweenShows = 24*60});
        tips.Add(ToolTipShowData.Type.FirstBossNode.ToString(), new ToolTipShowData(){_showsLeft = 1});
        tips.Add(ToolTipShowData.Type.FirstMultiThemeQuest.ToString(), new ToolTipShowData(){_showsLeft = 1});
    }

    public static void OnDataLoaded(PersistedDataLog log)
    {
        if (HelperMethods.IsSet(log.updateDate))
        {
            // This runs only when updateDate is at least 14 days before now.
            if (log.updateDate.AddDays(14f) <= DateTime.UtcNow)
            {
                FC.Debug.Log("ToolTips: 2 weeks have passed, adding another SMB show! " + log.updateDate + " vs " + DateTime.UtcNow);
                var tips = DataPersister.instance._log._availableTips;
                if (tips == null)
                {
                    tips = new Dictionary<string, ToolTipShowData>();
                    DataPersister.instance._log._availableTips = tips;
                }

                // An SmbBananas entry that still exists keeps its count, so the extra show does
                // not stack.
                if (tips.ContainsKey(ToolTipShowData.Type.SmbBananas.ToString()))
                    return;
                
                tips.Add(ToolTipShowData.Type.SmbBananas.ToString(), new ToolTipShowData(){_showsLeft = 1});
            }
        }
    }
 
}
