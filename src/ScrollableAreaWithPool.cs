/*
 * Provides a scroll list that recycles a fixed pool of item views instead of creating one view per
 * data item. AddItem lazily builds the pool and binds the first _poolSize items to slots in order.
 * As the scroll value changes, OnScrollMethod works out how far the first covered data index has
 * moved and rotates slots from one end of the pool list to the other. Each rotated slot is rebound
 * to the data item now in range. Each data item keeps a back-reference to the view showing it, and
 * binding a view starts loading that item's avatar into a lazily created download child.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Holoville.HOTween;

public class ScrollableAreaItem 
{
    public string _avatarUrl;
    public string _snId;    
    /// <summary>
    /// Holds the pool view currently bound to this item, or null; it is maintained by the pool
    /// item's _data setter.
    /// </summary>
    public object _poolItem;    

    public string _name
    {
        get { return GetName(); }
    }

    protected virtual string GetName()
    {
        return string.Empty;
    }
}

public class ScrollableAreaPoolItem<Type> : MonoBehaviour where Type : ScrollableAreaItem
{
    public Transform _t;
    public GameObject _go;
    
    public tk2dSprite _avatar;
    public Transform _avatarTransform;
    FCQuadSpriteDownload p_avatarDownload = null;
    /// <summary>
    /// Created on first read as a child of _avatarTransform, so any read, including the null checks
    /// below, creates it.
    /// </summary>
    FCQuadSpriteDownload _avatarDownload
    { 
        get 
        {
            if(p_avatarDownload == null)
            {
                GameObject go = new GameObject("downloaded facebook avatar"); 
                go.transform.parent = _avatarTransform;
                p_avatarDownload = go.AddComponent<FCQuadSpriteDownload>();
            }            
            return p_avatarDownload; 
        }     
    }

    Type __data;
    public Type _data 
    { 
        get
        {            
            return __data;
        }
        set
        {
            BeforeItemSet();

            // The old item's back-reference is cleared only if it still points here, because
            // another view may have taken that item over.
            if(__data != null && this.Equals(__data._poolItem))
                __data._poolItem = null;
            
            __data = value;
            __data._poolItem = this;
        
            OnItemSet();
        }
    }  

    public bool MarkAssetSeen()
    {
        return _avatarDownload.MarkAsStillUsedForCache();
    }

    public virtual void LoadAvatar()
    {
        if(_data == null || String.IsNullOrEmpty(_data._avatarUrl))
            return;

        _avatar.gameObject.SetActive(true);

        if(_avatarDownload != null && _avatarDownload.gameObject != null)
            _avatarDownload.gameObject.SetActive(false);

        // ResetAvatar is passed as the download callback and restores the same visible/hidden
        // state set just above.
        _avatarDownload.DownloadAndReplaceExternalTextureCacheToMemory(_data._avatarUrl, ResetAvatar, _data._name);        
    }

    public void ResetAvatar()
    {
        _avatar.gameObject.SetActive(true);
        if(_avatarDownload != null && _avatarDownload.gameObject != null)
            _avatarDownload.gameObject.SetActive(false);    
    }    

    protected virtual void OnItemSet() 
    {             
        LoadAvatar();        
    }

    protected virtual void BeforeItemSet() 
    {
        if(_avatarDownload != null)
            MarkAssetSeen();        
    }      
}

/// <summary>
/// Closed generic type so the list can be attached as a Unity component.
/// </summary>
public class ScrollableAreaWithPool : ScrollableAreaWithPool<ScrollableAreaPoolItem<FacebookUser>, FacebookUser> { }

public class ScrollableAreaWithPool<PoolItemType, ItemType> : tk2dUIScrollableArea where PoolItemType: ScrollableAreaPoolItem<ItemType> where ItemType: ScrollableAreaItem
{
    public static ScrollableAreaWithPool<PoolItemType, ItemType> instance;

    public GameObject _poolItemPrefab;
    public Transform _poolItemParent;
    public SizedObject _visibleAreaSize;

    public int _poolSize = 50;
    public Vector2 _startingPosition;
    public float _deltaBetweenItems;
    public bool _isDeltaStatic = true;

    protected Transform _contentContainer;

    protected List<PoolItemType> _pool = new List<PoolItemType>();
    protected List<ItemType> _items = new List<ItemType>();

    private int _visiblePoolSize;
    protected bool _isInitialized = false;
    protected int _previousPsi = 0;

    protected virtual void Awake()
    {
        instance = this;
    }    

    protected virtual void Init()
    {
        if(_isInitialized)
            return;        

        if(contentContainer == null)
        {
            FC.Debug.LogError("ScrollableAreaWithPool.Awake: containContainer can't be null");
            return;
        }
        _contentContainer = contentContainer.transform;

        if(_visibleAreaSize == null)
        {
            FC.Debug.LogError("ScrollableAreaWithPool.Awake: _visibleAreaSize can't be null");
            return;
        }
        _visibleAreaSize.UpdateValues();
        // Takes the visible length along the scroll axis minus half the start offset. Example:
        // height 600, start y 40 and delta 100 give 580 and a visible pool size of round(5.8) = 6.
        VisibleAreaLength = scrollAxes == Axes.XAxis ? _visibleAreaSize._dimensions.x - _startingPosition.x * 0.5f : _visibleAreaSize._dimensions.y - _startingPosition.y * 0.5f;
        _visiblePoolSize = Mathf.RoundToInt(VisibleAreaLength / _deltaBetweenItems);

        GeneratePool(_poolSize, _poolItemPrefab, _poolItemParent);                
        SetupPositions();

        _isInitialized = true;
    }

    public virtual void Clear()
    {
        if(!_isInitialized) return;

        _items.Clear();
        for(int i = 0; i < _poolSize; i++)
        {
            _pool[i]._t.localScale = Vector3.one;
            _pool[i]._go.SetActive(false);
        }
        // Lays slots out again by their current list order, undoing the position changes made by
        // scrolling.
        SetupPositions();

        Value = 0;
        ContentLength = 0;
    }

    void GeneratePool(int poolSize, GameObject prefab, Transform parent)
    {
        if(_pool.Count != 0)
            FC.Debug.LogError("ScrollableAreaWithPool.GeneratePool : someone called generate pool after it was already was generated");

        for(int i = 0; i < poolSize; i++)
        {            
            GameObject go = UnityEngine.Object.Instantiate(prefab);
            PoolItemType item = go.GetComponent<PoolItemType>();

            item._t.parent = parent;
            item._t.localScale = Vector3.one;
            item._go.SetActive(false);

            _pool.Add(item);

            OnItemCreated(item);
        }                        
    }

    protected virtual void OnItemCreated(PoolItemType item)
    {

    }

    protected virtual void SetupPositions()
    {
        for(int i = _pool.Count - 1; i >= 0; i--)
            _pool[i]._t.localPosition = PositionAtIndex(i);                
    }

    protected virtual Vector3 PositionAtIndex(int index)
    {
        if(!_isDeltaStatic)
            return Vector3.zero;
        
        // Slot i sits i deltas from the start position along the scroll axis; with a non-static
        // delta every slot gets zero.
        return scrollAxes == Axes.XAxis ? _startingPosition.ToVector3() + new Vector3(_deltaBetweenItems * index, 0, 0) : _startingPosition.ToVector3() + new Vector3(0, _deltaBetweenItems * index, 0);        
    }

    protected virtual float CalculateContentLength()
    {
        if(_isDeltaStatic)
        {
            float length = Mathf.Clamp(Mathf.Abs(_deltaBetweenItems) * (_items.Count), 0, float.MaxValue);
            return length;
        }

        return 0;
    }

    public virtual PoolItemType AddItem(ItemType user)
    {
        if(!_isInitialized)
            Init();

        // Duplicates by Equals are rejected with null; the scan is linear in the item count.
        for(int i = 0, iMax = _items.Count; i < iMax; i++)
        {
            if(user.Equals(_items[i]))
                return null;
        }

        _items.Add(user);
        ContentLength = CalculateContentLength();

        int lastItemIndex = _items.Count - 1;
        // Only the first _poolSize items get a slot at once; later ones are bound when scrolling
        // recycles slots, and null is returned for them.
        if(lastItemIndex < _poolSize)
        {
            PoolItemType lastPoolItem = _pool[lastItemIndex];                        

            lastPoolItem._go.SetActive(true);
            lastPoolItem._data = user;                        

            return lastPoolItem;
        }

        return null;
    }

    public List<ItemType> GetItems()
    {
        List<ItemType> items = new List<ItemType>();

        for(int i = 0, iMax = _items.Count; i < iMax; i++)
            items.Add(_items[i]);

        return items;
    }

    public bool HasItems { get { return _items != null && _items.Count > 0; } }

    /// <summary>
    /// Value is the normalized scroll, and multiplying it by the overflow length gives content
    /// units. Example: content 2000, visible 580 and Value 0.5 give 710.
    /// </summary>
    protected float _scrollPosition { get { return Value * (ContentLength - VisibleAreaLength); } }
    protected virtual int _psi 
    { 
        get 
        {             
            if(_isDeltaStatic)
            {
                // Gives the first data index the pool should cover: the item under the scroll
                // position minus half the spare slots, clamped to the item range. Example: 710 /
                // 100 gives 7, and pool 50 with 6 visible spares 22, so 7 - 22 clamps to 0; at
                // 3000 the result is 30 - 22 = 8.
                int psi = Mathf.FloorToInt(_scrollPosition / Mathf.Abs(_deltaBetweenItems));
                return Mathf.Clamp(psi - Mathf.RoundToInt((_poolSize - _visiblePoolSize) * 0.5f), 0, _items.Count);
            }
  
            return 0;
        }
    }

    protected virtual float _valueExtremum
    {
        get
        {
            // Gives the position of the last item along the scroll axis; OnScrollMethod skips
            // recycling steps whose index lies beyond it.
            if(_isDeltaStatic)
                return _deltaBetweenItems * (_items.Count - 1) + (scrollAxes == Axes.XAxis ? _startingPosition.x : _startingPosition.y);

            return 0;
        }
    }

    protected virtual float ValueAtIndex(int index)
    {
        if(_isDeltaStatic)
            return _deltaBetweenItems * index + (scrollAxes == Axes.XAxis ? _startingPosition.x : _startingPosition.y);

        return 0;
    }

    protected virtual int Index(int i, int psi, int count)
    {
        // Moving forward yields psi - i + _poolSize - 1, the data index entering at the end;
        // moving back yields psi + i + _poolSize, the index leaving the end.
        return psi - Math.Sign(count) * i + _poolSize - (count > 0 ? 1 : 0);
    }

    protected override void OnScrollMethod()
    {
        base.OnScrollMethod();

        int psi = _psi;                
        int moveCount = psi - _previousPsi;

        float valueExtremum = _valueExtremum;

        // Performs one slot rotation per index step, ordered so indices fill in sequence. Example:
        // pool 50 covers items 8 to 57 and psi moves to 10. Step i=1 binds item 58 to the recycled
        // last slot and i=0 binds item 59, leaving 10 to 59.
        for(int i = Mathf.Abs(moveCount) - 1; i >= 0; i--)        
        {            
            int index = Index(i, psi, moveCount);

            float pv = ValueAtIndex(index);
            if(pv <= valueExtremum)
            {
                if(moveCount > 0)
                    MoveFirstItemToEnd(psi - i);
                else if(moveCount < 0)                
                    MoveLastItemToBegining(psi + i);
            }
        }

        _previousPsi = psi;
    }

    protected virtual void MoveFirstItemToEnd(int psi)
    {        
        PoolItemType first = _pool[0];
        _pool.RemoveAt(0);
        _pool.Add(first);

        // The new data index is psi + _poolSize - 1, and the slot is placed one delta past the
        // previous last slot in world space.
        UpdatePoolItemAtIndex(_poolSize - 1, psi);
        if(_isDeltaStatic)
        {
            Vector3 offset = scrollAxes == Axes.XAxis ? new Vector3(_deltaBetweenItems, 0.0f, 0.0f) : new Vector3(0.0f, _deltaBetweenItems, 0.0f);
            first._t.position = _pool[_poolSize - 2]._t.position + offset;
        }
    }

    protected virtual void MoveLastItemToBegining(int psi)
    {        
        PoolItemType last = _pool[_poolSize - 1];
        _pool.RemoveAt(_poolSize - 1);
        _pool.Insert(0, last);
        
        UpdatePoolItemAtIndex(0, psi);
        // Places the slot one delta before the new second slot along x; with a static delta the
        // next statement replaces this with the offset on the scroll axis.
        last._t.position = _pool[1]._t.position - new Vector3(_deltaBetweenItems, 0, 0);

        if(_isDeltaStatic)
        {
            Vector3 offset = scrollAxes == Axes.XAxis ? new Vector3(_deltaBetweenItems, 0.0f, 0.0f) : new Vector3(0.0f, _deltaBetweenItems, 0.0f);
            last._t.position = _pool[1]._t.position - offset;
        }
    }

    protected virtual void UpdatePoolItemAtIndex(int index, int psi)
    {
        int poolPsi = index + psi;        
        // Out-of-range indices leave the slot's previous binding unchanged.
        if(poolPsi >= 0 && poolPsi < _items.Count)
        {
            PoolItemType item = _pool[index];
            item._data = _items[poolPsi];
        }
    }

    public virtual void ScrollTo(float pos)
    {
        // pos is in content units; dividing by ContentLength gives the normalized Value, and
        // OnScrollMethod then rebinds slots straight away.
        Value = pos/ContentLength;
        OnScrollMethod();
    }

    public virtual void ScrollTo(float pos, float duration, Action cb = null)
    {   
        // HOTween drives the Value property by name and calls OnScrollMethod on each update, so
        // slots are recycled throughout the animation.
        HOTween.To(this, duration, new TweenParms().Prop("Value", pos/ContentLength).Ease(EaseType.Linear).OnComplete(()=>{
            if(cb != null)
                cb();
        }).OnUpdate(OnScrollMethod));
    }
}
