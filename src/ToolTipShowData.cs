/*
 * Tracks how often a tooltip may still appear. It keeps a remaining count, the last show time in
 * UTC, and a minimum gap in minutes. ShouldShow both decides and records a show.
 */
using System;

public class ToolTipShowData
{
 
    public enum Type
    {
        SmbBananas,
        SonicBonus,
        FirstBossNode,
        FirstMultiThemeQuest
    }
    
    public int _showsLeft;
    public DateTime _lastShowTime;
    public int _minutesBetweenShows;
    
    public override string ToString()
    {
       return "showsLeft=" + _showsLeft + ", lastShowTime=" + _lastShowTime +
               ", minutesBetweenShows=" + _minutesBetweenShows;
    }

    public bool ShouldShow()
    {
        // A show needs a count of zero or more and an elapsed gap. The default last time is
        // DateTime.MinValue, so the first check passes at once. Because zero still passes, a count
        // of 1 allows two shows unless the caller removes the entry.
        if (_showsLeft >= 0 && DateTime.UtcNow >= _lastShowTime.AddMinutes(_minutesBetweenShows))
        {
            _showsLeft--;
            _lastShowTime = DateTime.UtcNow;
            return true;
        }
        return false;
    }
}
