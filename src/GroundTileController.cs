/*
 * Scrolls a circular ring of ground tiles and moves the leftmost tile to the right end once it
 * passes the looping barrier. Normal and bonus tile sets each keep their own left and end indices.
 * SwitchGroundTiles activates one set, saves the outgoing indices and restores the incoming ones,
 * so each ring resumes where it stopped. After each recycle, the end index is the one just before
 * the left index in circular order.
 */
using UnityEngine;

public class GroundTileController : MonoBehaviour
{
    public TileableGround[] _groundTilesNormal;
    public TileableGround[] _groundTilesBonusGame;
    public Transform _loopingBarrier;
    public Transform _beforeVisibleBarrier;
    [HideInInspector] public bool _allowForegroundObjects;
    public Transform _t;
    private TileableGround[] _currentGroundTiles;
    private int _leftMostTileIndex;
    private int _endMostTileIndex;
    private int _leftMostTileIndexNormal;
    private int _endMostTileIndexNormal;
    private int _leftMostTileIndexBonus;
    private int _endMostTileIndexBonus;
    private int _highestPossibleIndex;

    private void Awake()
    {
        _currentGroundTiles = _groundTilesNormal;
        _leftMostTileIndex = 0;
        _leftMostTileIndexBonus = 0;
        // The normal ring starts with left at 0 and end at the last tile. The saved normal indices
        // are only read after a switch to bonus has written them.
        _endMostTileIndex = _currentGroundTiles.Length - 1;
        _highestPossibleIndex = _currentGroundTiles.Length - 1;
        _endMostTileIndexBonus = _groundTilesBonusGame.Length - 1;
    }

    public void MoveGround(float distanceToMove)
    {
        // Walks backwards from the end tile and wraps to the highest index, visiting each tile
        // once. With 4 tiles and end = 1, the order is 1, 0, 3, 2. The leftmost tile comes last,
        // so the end tile has already moved this call when the leftmost is placed after it.
        for(int i = 0, index = _endMostTileIndex; i < _currentGroundTiles.Length; i++, index--)
        {
            // Handle repositioning
            if(index < 0)
            {
                index = _highestPossibleIndex;
            }

            _currentGroundTiles[index]._t.position = new Vector3(_currentGroundTiles[index]._t.position.x + distanceToMove,
                                                                 _currentGroundTiles[index]._t.position.y,
                                                                 _currentGroundTiles[index]._t.position.z);

            // When the left-most tile isn't visible anymore, move it to be the right-most tile
            if(index == _leftMostTileIndex)
            {
                // A tile counts as gone once the barrier is past its right edge, taken as its x
                // plus half its width.
                if(_loopingBarrier.position.x > _currentGroundTiles[index]._t.position.x + (_currentGroundTiles[index]._width / 2f))
                {
                    OnTileBecomeInvisible(_currentGroundTiles[index]);
                }
            }
        }        
    }

    private void OnTileBecomeInvisible(TileableGround _tile)
    {
        float rightTileWidth = _currentGroundTiles[_endMostTileIndex]._width / 2f;
        float actualWidth = _tile._width / 2f;
        // The tile's edges are butted against the end tile. With the end tile at 10 and width 4,
        // and this tile of width 6, the new x is 10 + 2 + 3 = 15.
        float newTilePosition = _currentGroundTiles[_endMostTileIndex]._t.localPosition.x + rightTileWidth + actualWidth;
        
        Vector3 newTilePos = _tile._t.localPosition;
        newTilePos.x = newTilePosition;
        _tile._t.localPosition = newTilePos;

        // Left advances with wraparound, and end becomes the tile just moved. With 4 tiles, left 3
        // becomes 0 and end becomes 3.
        _leftMostTileIndex = _leftMostTileIndex == _highestPossibleIndex ? 0 : _leftMostTileIndex + 1;
        _endMostTileIndex = _leftMostTileIndex == 0 ? _highestPossibleIndex : _leftMostTileIndex - 1;
    }

    public void SwitchGroundTiles(bool toBonus)
    {
        if(toBonus)
        {
            for(int i = 0, amount = _groundTilesNormal.Length; i < amount; i++)
            {
                _groundTilesNormal[i].gameObject.SetActive(false);
            }

            for(int i = 0, amount = _groundTilesBonusGame.Length; i < amount; i++)
            {
                _groundTilesBonusGame[i].gameObject.SetActive(true);
            }

            _currentGroundTiles = _groundTilesBonusGame;
            _leftMostTileIndexNormal = _leftMostTileIndex;
            _endMostTileIndexNormal = _endMostTileIndex;
            _leftMostTileIndex = _leftMostTileIndexBonus;
            _endMostTileIndex = _endMostTileIndexBonus;
        }
        else
        {
            for(int i = 0, amount = _groundTilesNormal.Length; i < amount; i++)
            {
                _groundTilesNormal[i].gameObject.SetActive(true);
            }

            for(int i = 0, amount = _groundTilesBonusGame.Length; i < amount; i++)
            {
                _groundTilesBonusGame[i].gameObject.SetActive(false);
            }

            _currentGroundTiles = _groundTilesNormal;
            _leftMostTileIndexBonus = _leftMostTileIndex;
            _endMostTileIndexBonus = _endMostTileIndex;
            _leftMostTileIndex = _leftMostTileIndexNormal;
            _endMostTileIndex = _endMostTileIndexNormal;
        }

        // Must follow the swap, because the wraparound in MoveGround and OnTileBecomeInvisible
        // uses the active set's length.
        _highestPossibleIndex = _currentGroundTiles.Length - 1;
    }

    public void AttachToEndTile(Transform t)
    {
        // Keeping the world position leaves t where it is while it then scrolls and recycles with
        // that tile.
        t.SetParent(GetEndTile(), true);
    }

    public Transform GetEndTile()
    {
        return _currentGroundTiles[_endMostTileIndex]._t;
    }
}
