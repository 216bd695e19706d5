/*
 * Describes one machine-wide spin sequence: its type, conditions, per-reel sequences and flags,
 * optionally built on a base sequence or split into sub-sequences. CheckSequence gathers
 * validation text from each reel sequence, and GetSequenceName supplies the name used for stats.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class ReelSpinSequence : MonoBehaviour
{
    public string _notes;

    public enum ReelSpinSequenceType
    {
        Unassigned = 0,
        NormalSpin,
        FeatureAnticipate,
        GenericSmall,
        GenericBig,
        ThemeSpecific,
        GenericNudge,
        InvalidSpin,
    }

    public ReelSpinSequenceType _type;
    public ReelSpinSequence _baseSequence;
    public bool _multiSequence;
    public List<ReelSpinSequence> _subSequences;
    public ReelSpinConditionBlock[] _conditions;
    public List<SingleReelSequence> _reelSequences;
    public bool _canAppendSequences;
    public bool _blockQuickStop;
    public bool _useStatsName;
    public string _statsName;
    public bool _forceSequence;

    [HideInInspector]
    public Dictionary<string, float> _cutTimes;

    /// <summary>
    /// Joins each non-empty CheckReel result on its own line and skips null reel entries, so an
    /// empty string means no messages.
    /// </summary>
    public string CheckSequence() {
        string response = string.Empty;
        for (int i = 0, amt = _reelSequences.Count; i < amt; i++) {
            if (_reelSequences[i] != null) {
                string result = _reelSequences[i].CheckReel();
                if (result.IsNotEmpty()) {
                    response += _reelSequences[i].CheckReel() + "\n";
                }
            }
        }
        return response;
    }

    /// <summary>
    /// Falls back to the GameObject name when the stats name is null or empty; _useStatsName is not
    /// consulted.
    /// </summary>
    public string GetSequenceName() {
        string nametouse = _statsName;
        if (string.IsNullOrEmpty(nametouse)) {
            nametouse = this.gameObject.name;
        }
        return nametouse;
    }
}
