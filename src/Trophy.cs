/*
 * Describes a trophy by the card numbers it needs and reports how many of them a player owns. The
 * owned-card dictionary is keyed by each card number as a decimal string, and only key presence
 * counts, not the stored amount.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trophy {
    public int _number;
    public List<int> _requiredCards;
    public string _trophyName;
    public double _completionReward;
    public string _fileName;

    public Vector2 _artPosition;
    public float _rerollChance;

    public string FullFileName {
        get {
            return string.Format("{0}/{1}.png", "trophy-cards", _fileName);
        }
    }

    public bool IsDownloaded() {
        return DownloadManager.instance.IsFileDownloaded(FullFileName);
    }

    public bool IsComplete(Dictionary<string, int> ownedCards) {
        for (int i = 0; i < _requiredCards.Count; i++) {
            // An empty requirement list counts as complete; for example, required cards 7 and 12
            // need the keys "7" and "12".
            if (!ownedCards.ContainsKey(_requiredCards[i] + "")) {
                return false;
            }
        }
        return true;
    }

    public int GetTrophyProgress(Dictionary<string, int> ownedCards) {
        int ret = 0;
        for (int i = 0; i < _requiredCards.Count; i++) {
            if (ownedCards.ContainsKey(_requiredCards[i] + "")) {
                ret++;
            }
        }
        return ret;
    }
}
