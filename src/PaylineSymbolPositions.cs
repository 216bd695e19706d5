/*
 * Turns a PaylineResult's reel and row indices into world positions, and into positions local to
 * SlotMachine.instance._reelsHolder, by reading the ReelSymbol views from ReelManagerView.
 * In-a-row wins get one extra point before the first symbol and one after the last, offset by half
 * the theme's symbol width, so a line drawn through the points reaches past the edge symbols.
 * Scatter wins get one point per symbol. Positions are computed once in the constructor and never
 * refreshed.
 */
using UnityEngine;
using FC;

public class PaylineSymbolPositions
{
    /// <summary>
    /// A null result only logs an error; every property then stays null.
    /// </summary>
    public PaylineSymbolPositions(PaylineResult result)
	{
		if (result != null) {
			_paylineResult = result;
			Setup ();
		} else {
			FC.Debug.LogError ("PaylineResult is null");
		}
	}

    public Vector3[] _positions { get; private set; }
    public Vector3[] _localPositions { get; private set; }

    public PaylineResult _paylineResult { get; private set; }

    public int[] _symbolPositions
    {
        get
        {
            return _paylineResult._symbolPositions;
        }
    }

    public int[] _reelPositions
    {
        get
        {
            return _paylineResult._reelPositions;
        }
    }

    /// <summary>
    /// idx indexes the payline's position arrays, not a reel.
    /// </summary>
    public ReelSymbol GetSymbol(int idx)
    {
        int reelIndex = _reelPositions[idx];
        int symbolIndex = _symbolPositions[idx];
        return GetSymbol(reelIndex, symbolIndex);
    }

    /// <summary>
    /// A null row array logs and leaves the positions null. A null reel array also logs, but
    /// in-a-row wins then use each index as the reel number. Match types other than InARow and
    /// Scatter leave the positions null. For example, 5 symbols give 7 in-a-row points: index 0 at
    /// the first symbol minus half a width, 1 to 5 on the symbols, and 6 at the last symbol plus
    /// half a width.
    /// </summary>
    private void Setup()
    {
        if (_symbolPositions != null)
        {
            // all ok
        }
        else
        {
            FC.Debug.LogError("Symbols is null");
            return;
        }
        if (_reelPositions == null)
        {
            FC.Debug.LogError("_ReelPositions is null");
        }

        if (_paylineResult._match == PaylineResultMatchType.InARow)
        {
            _positions = new Vector3[_symbolPositions.Length + 2];
            _localPositions = new Vector3[_symbolPositions.Length + 2];
            Vector3 halfSymbolSize = new Vector3(GetSymbolHalfWidth(), 0, 0);
            // The lead-in point reads reel 0 at the first row index, whatever _reelPositions[0]
            // holds.
            _positions[0] = GetSymbolPosition(0, _symbolPositions[0]) - halfSymbolSize;
            _localPositions[0] = GetSymbolLocalPosition(0, _symbolPositions[0]) - halfSymbolSize;
            for (int i = 0; i < _symbolPositions.Length; i++)
            {
                _positions[i + 1] = _reelPositions == null ? GetSymbolPosition(i, _symbolPositions[i]) : GetSymbolPosition(_reelPositions[i], _symbolPositions[i]);
                _localPositions[i + 1] = _reelPositions == null ? GetSymbolLocalPosition(i, _symbolPositions[i]) : GetSymbolLocalPosition(_reelPositions[i], _symbolPositions[i]);
            }
            Vector3 lastPosition = _reelPositions == null ? GetSymbolPosition(_symbolPositions.Length - 1, _symbolPositions[_symbolPositions.Length - 1]) : GetSymbolPosition(_reelPositions[_symbolPositions.Length - 1], _symbolPositions[_symbolPositions.Length - 1]);
            _positions[_symbolPositions.Length + 1] = lastPosition + halfSymbolSize;
            Vector3 lastLocalPosition = _reelPositions == null ? GetSymbolLocalPosition(_symbolPositions.Length - 1, _symbolPositions[_symbolPositions.Length - 1]) : GetSymbolLocalPosition(_reelPositions[_symbolPositions.Length - 1], _symbolPositions[_symbolPositions.Length - 1]);
            _localPositions[_symbolPositions.Length + 1] = lastLocalPosition + halfSymbolSize;
        }
        else if (_paylineResult._match == PaylineResultMatchType.Scatter)
        {
            // Scatter points read _reelPositions directly, with no fallback to the index.
            _positions = new Vector3[_symbolPositions.Length];
            _localPositions = new Vector3[_symbolPositions.Length];
            for (int i = 0; i < _symbolPositions.Length; i++)
            {
                _positions[i] = GetSymbolPosition(_paylineResult._reelPositions[i], _symbolPositions[i]);
                _localPositions[i] = GetSymbolLocalPosition(_paylineResult._reelPositions[i], _symbolPositions[i]);
            }
        }
    }

    private ReelSymbol GetSymbol(int reel, int pos)
    {
        return ReelManagerView.instance.GetSymbols(reel, false)[pos];
    }

    private Vector3 GetSymbolPosition(int reel, int pos)
    {
        return GetSymbol(reel, pos).GetPosition();
    }

    /// <summary>
    /// Converts the world position into the reels holder's space; Setup adds the half-width offset
    /// in that space too.
    /// </summary>
    private Vector3 GetSymbolLocalPosition(int reel, int pos)
    {
        Vector3 position = GetSymbol(reel, pos).GetPosition();
        Vector3 localPosition = SlotMachine.instance._reelsHolder.InverseTransformPoint(position);
        return localPosition;
    }

    /// <summary>
    /// Half of the theme's symbol size along x.
    /// </summary>
    private float GetSymbolHalfWidth()
    {
        return SlotMachine.instance._themeConfig._SymbolSize.x / 2f;
    }
}
