using UnityEngine;

/// <summary>
/// A reel index and a row on that reel, compared by value. Equals and GetHashCode both use the
/// pair, so positions work as dictionary keys. The hash packs the pair as reel * 32 + position.
/// </summary>
public class SymbolPosition
{
    public SymbolPosition()
    {
    }

    public SymbolPosition(int reel, int pos)
    {
        _reel = reel;
        _position = pos;    
    }

    public int _reel { get; set; }
    public int _position { get; set; }

    /// <summary>
    /// The board is jagged and indexed by reel and then by position, so each reel's own length
    /// bounds the position.
    /// </summary>
    public bool IsValidOnBoard(SymbolSpriteData[][] board)
    {
        if (_reel >= board.Length || _reel < 0)
        {
            return false;
        }

        if (_position >= board[_reel].Length || _position < 0)
        {
            return false;
        }

        return true;
    }

    public override string ToString()
    {
        return string.Format("{{{0}, {1}}}", _reel, _position);
    }

    public override bool Equals(object obj)
    {
        SymbolPosition other = obj as SymbolPosition;
        return other != null && 
            _reel == other._reel && _position == other._position;
    }

    public override int GetHashCode()
    {
        // Reel 2, position 3 gives 64 + 3 = 67; distinct pairs give distinct values while position
        // stays between 0 and 31.
        return (_reel << 5) + _position;
    }

    public static int GetUniqueIntBoardPosition(int reelId, int positionOnReel)
    {
        return (reelId << 5) + positionOnReel;
    }

    public int GetUniqueIntBoardPosition()
    {
        return GetUniqueIntBoardPosition(_reel, _position);
    }

    /// <summary>
    /// Adds reel and position separately, which makes it usable as an offset; the result is not
    /// checked against any board.
    /// </summary>
    public static SymbolPosition operator +(SymbolPosition left, SymbolPosition right)
    {
        return new SymbolPosition(left._reel + right._reel, left._position + right._position);
    }
}
