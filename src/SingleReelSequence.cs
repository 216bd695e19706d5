/*
 * Defines how one reel spins as an ordered array of timed blocks. Each block carries a spin block,
 * conditions, sound and visual effects, reel positions and optionally a nested sequence. HasCut,
 * HasMovement and EndsWithCascadingSpin walk the blocks and recurse into nested sequences. In
 * multi-sequence mode CheckReel rebuilds the sub-sequence list from the nested sequences, and
 * GetRandomSubSequence picks one with the shared random generator.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class SingleReelSequence : MonoBehaviour
{
    [Serializable]
    public class TimedReelSpinBlock
    {
        public float _time;
        public float _symbols;
        public bool _addTime;
        public bool _ignoreTime;
        public bool _cut;
        public float _cutTime;

        public string _reelPosString;
        public List<int> _reelPos = new List<int>();

        /// <summary>
        /// A five-slot integer array allocated separately for each block.
        /// </summary>
        public int[] _globalFlags = new int[5];

        public ReelSpinBlock _block;
        public ReelSpinConditionBlock[] _conditions;
        public ReelSpinSFX[] _sfx;
        public List<ReelSpinVFXConfiguration> _vfx;

        public SingleReelSequence _nestedSequence;
        public bool _nestedSequenceBool;
        public bool _cancelSpinIfOutcomeHereIsBetter;
        public bool _setMidSpinReelPosHere;
        public SymbolValue _perReelReplacement;

        /// <summary>
        /// A block counts as cut if it is flagged, has a positive cut time, or its spin block
        /// reports a cut.
        /// </summary>
        public bool HasCut() {
            return _cut || _cutTime > 0f || (_block != null && _block.HasCut());
        }

        /// <summary>
        /// Set through SetPrevTime and read only by additive blocks; it stays 0 until set.
        /// </summary>
        private float _prevBlockTime;

        public void SetPrevTime(float time) {
            _prevBlockTime = time;
        }

        /// <summary>
        /// Additive blocks are offset from the previous block: a previous time of 1.5 and _time of
        /// 0.5 give 2.0, while a non-additive block returns 0.5.
        /// </summary>
        public float GetTime() {
            if (_addTime) {
                return _prevBlockTime + _time;
            }
            return _time;
        }
        /// <summary>
        /// Clears timing, cut, positions, block, conditions, sound and nesting; _symbols, _vfx, the
        /// global flags and the remaining options keep their values.
        /// </summary>
        public void ClearBlock() {
            _time = 0;
            _cut = false;
            _cutTime = 0;
            _reelPos = new List<int>();
            _block = null;
            _conditions = null;
            _sfx = null;
            _nestedSequence = null;
            _nestedSequenceBool = false;
        }
    }

    public bool _multiSequence;
    public List<SingleReelSequence> _subSequences;
    public TimedReelSpinBlock[] _spinBlocks;

    public SingleReelSequence GetRandomSubSequence() {
        if (_multiSequence && _subSequences != null && _subSequences.Count > 0) {
            // The upper bound of Next is exclusive, so any index from 0 to Count-1 can be picked.
            return _subSequences[Brain.instance._rnd._rand.Next(0, _subSequences.Count)];
        }
        return null;
    }

    /// <summary>
    /// Returns at the first block that cuts, either directly or anywhere inside its nested
    /// sequence, checked recursively.
    /// </summary>
    public bool HasCut() {
        bool hasCut = false;
        for (int i = 0, amt = _spinBlocks.Length; i < amt; i++) {
            if (_spinBlocks[i].HasCut()) {
                return true;
            } else if (_spinBlocks[i]._nestedSequence != null && _spinBlocks[i]._nestedSequence.HasCut()) {
                return true;
            }
        }
        return hasCut;
    }

    public bool HasMovement() {
        for (int i = 0; i < _spinBlocks.Length; i++) {
            // A block moves if its own time or its spin block's time is positive; otherwise its
            // nested sequence is searched recursively.
            if (_spinBlocks[i].GetTime() > 0f || (_spinBlocks[i]._block != null && _spinBlocks[i]._block._time > 0f)) {
                return true;
            } else if (_spinBlocks[i]._nestedSequence != null && _spinBlocks[i]._nestedSequence.HasMovement()) {
                return true;
            }
        }
        return false;
    }

    //For quickstopping purposes
    public bool EndsWithCascadingSpin() {
        // Walks backwards so the last moving block decides. A moving nested sequence that ends
        // cascading returns true. Otherwise, the nearest block from the end that has a spin block
        // and positive time returns whether its movement is Cascading.
        for (int i = _spinBlocks.Length - 1; i >= 0; i--) {
            if (_spinBlocks[i]._nestedSequence != null && _spinBlocks[i]._nestedSequence.HasMovement() && _spinBlocks[i]._nestedSequence.EndsWithCascadingSpin()) {
                return true;
            } else if (_spinBlocks[i]._block != null) {
                if (_spinBlocks[i]._block._time > 0f || _spinBlocks[i].GetTime() > 0f) {
                    return (_spinBlocks[i]._block._movementConfig._movement == ReelSpinMovement.Cascading);

                }
            }
        }
        // Reached when no block has movement; the reel is logged and reported as not cascading.
        Debug.LogError("NO MOVEMENT DAFUQ: " + gameObject.name);
        return false;
    }

    public string CheckReel() {
        if (_multiSequence) {
            // Rebuilt from scratch on each call so that the list mirrors the non-null nested
            // sequences in block order; the returned message is empty.
            _subSequences = new List<SingleReelSequence>();
            for (int i = 0, amt = _spinBlocks.Length; i < amt; i++) {
                if (_spinBlocks[i] != null && _spinBlocks[i]._nestedSequence != null) {
                    _subSequences.Add(_spinBlocks[i]._nestedSequence);
                }
            }
        }
        string response = string.Empty;
        return response;
    }
}
