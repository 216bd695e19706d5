/*
 * Scrolls a column of symbol animations downward every frame and wraps any symbol that passes
 * either end of the column to the other end, giving an endless loop. Start measures the symbol
 * spacing and the wrap limits from the initial layout, and Update depends on those values.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotReelEditor : MonoBehaviour
{
    public List<SymbolAnimation> _symbols;

    private Vector3 _cycleSymbolPosBottom;
    private Vector3 _cycleSymbolPosTop;
    private float _symbolDistance;

    void Start()
    {
        // Spacing comes from the first two symbols, so at least two are needed, ordered top to
        // bottom and evenly spaced.
        _symbolDistance = _symbols[0].transform.position.y - _symbols[1].transform.position.y;

        _cycleSymbolPosBottom = _symbols[_symbols.Count - 1].transform.position;
        _cycleSymbolPosBottom.y -= _symbolDistance;

        _cycleSymbolPosTop = _symbols[0].transform.position;
        _cycleSymbolPosTop.y += _symbolDistance;
    }

    #region Smooth Movement in the Background
    void Update()
    {
        for (int i = 0; i < _symbols.Count; i++)
        {
            SymbolAnimation symbol = _symbols[i];
            Vector3 selfPosition = symbol._t.localPosition;
            // Moves 5 local units per frame, so the scroll speed follows the frame rate.
            selfPosition.y += -5;
            symbol._t.localPosition = selfPosition;

            // Jumping by spacing times count keeps the order intact; e.g. 4 symbols spaced 100
            // apart jump 400 up.
            if (symbol.transform.position.y < _cycleSymbolPosBottom.y)
                symbol.transform.Translate(0, _symbolDistance * _symbols.Count, 0);

            if (symbol.transform.position.y > _cycleSymbolPosTop.y)
                symbol.transform.Translate(0, -1 * _symbolDistance * _symbols.Count, 0);
        }
    }
    #endregion
}
