/*
 * Keeps two texts and a third proxy at one shared font size chosen from length thresholds. Every
 * 0.5 s, Update reads both text lengths; when either has changed, it looks up a size for each and
 * applies the smaller one as both Size and MaxSize to all three proxies.
 */
using System;
using UnityEngine;

public class TextBoxProxyTwoTextsSizeSync : MonoBehaviour
{
    [Serializable]
    public class LengthToMaxSize
    {
        public int _length;
        public float _maxSize1;
        public float _maxSize2;
    }
    
    public TextBoxProxy _text1;
    public TextBoxProxy _text2;
    public TextBoxProxy _minSized;
    /// <summary>
    /// Read in order, and each text takes the first entry whose _length is at least its length, so
    /// entries need to ascend by _length.
    /// </summary>
    public LengthToMaxSize[] _lengths;

    private int _t1Length;
    private int _t2Length;
    private float _lastCheckTime;
    private float _checkInterval = 0.5f;
    private float _currMaxSize = float.PositiveInfinity;

    private void Awake()
    {
    }

    private void Update()
    {
        if (_lastCheckTime + _checkInterval > Time.time)
        {
            return;
        }

        var t1 = _text1.text.Length;
        var t2 = _text2.text.Length;

        if (t1 != _t1Length || t2 != _t2Length)
        {
            // A text longer than every entry keeps infinity, so the other text's size wins; if
            // both are longer, infinity is applied. Entries (5: 40/36) and (10: 30/28) with
            // lengths 7 and 3 give 30 and 36, so 30 is used.
            var newMaxSize1 = float.PositiveInfinity;
            var newMaxSize2 = float.PositiveInfinity;
            var found1 = false;
            var found2 = false;
            for (int i = 0; i < _lengths.Length; i++)
            {
                if (t1 <= _lengths[i]._length && !found1)
                {
                    newMaxSize1 = _lengths[i]._maxSize1;
                    found1 = true;
                }

                if (t2 <= _lengths[i]._length && !found2)
                {
                    newMaxSize2 = _lengths[i]._maxSize2;
                    found2 = true;
                }

                if (found1 && found2)
                {
                    break;
                }
            }

            var newMaxSize = Mathf.Min(newMaxSize1, newMaxSize2);

            _text1.MaxSize = newMaxSize;
            _text2.MaxSize = newMaxSize;
            _text1.Size = newMaxSize;
            _text2.Size = newMaxSize;
            _minSized.MaxSize = newMaxSize;
            _minSized.Size = newMaxSize;
        }

        // Lengths start at 0, so two texts that are still empty never trigger a first update.
        _t1Length = t1;
        _t2Length = t2;
        _lastCheckTime = Time.time;
    }
}
