/*
 * Keeps a serialized list of sounds with play counts; TrackSound raises a listed sound's count and
 * label, and CleanNonZero drops every entry played at least once.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class AudioPlayerStats : ScriptableObject
{
    [System.Serializable]
    public class Entry
    {
        public string _stats;
        public string _sound;
        public int _numPlayed;

        public Entry(string s)
        {
            _sound = s;
            // _numPlayed is still 0 here, so "click" gives "click 0".
            _stats = s + " " + _numPlayed;
        }
     }
    public List<Entry> _list = new List<Entry>();

	public void TrackSound(string sound)
    {
        var entry = _list.Find(e => e._sound == sound);
        // Sounds not already in the list are ignored, not added.
        if (entry == null)
            return;

        entry._numPlayed++;

        entry._stats = entry._sound + " " + entry._numPlayed;
    }

    public void CleanNonZero()
    {
        _list.RemoveAll(e => e._numPlayed != 0);
    }
}
