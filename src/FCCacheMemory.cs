/*
 * Keeps up to maxSize objects by string key in a slot array indexed alongside a dictionary,
 * evicting the least recently accessed ones in batches. New entries fill the slot at _cacheIdx.
 * When the index reaches the end, the array is sorted most recent first and the index drops to
 * maxSize - purgeAmount, so the next purgeAmount adds overwrite the oldest entries, each reported
 * through the removal callback. Get refreshes an entry's access time and moves it out of that
 * pending-eviction zone.
 */
using System;
using System.Collections.Generic;

public class FCCacheMemory<T> where T : class
{
    private int _maxSize;
    private int _purgeAmount;
    private FCLRUCacheObject<T>[] _cache;

    private Dictionary<string, FCLRUCacheObject<T>> _cacheDict;
    private int _cacheIdx;
    private Action<T> _objectRemovedCallback;

    public FCCacheMemory(int maxSize, int purgeAmount, Action<T> objectRemovedCallback = null)
    {
        // Both limits must be positive; otherwise the constructor throws
        // InvalidOperationException.
        if (purgeAmount <= 0)
        {
            throw new InvalidOperationException("purgeAmount must be greater than 0");
        }
        if (maxSize <= 0)
        {
            throw new InvalidOperationException("maxSize must be greater than 0");
        }
        _cache = new FCLRUCacheObject<T>[maxSize];
        _cacheDict = new Dictionary<string, FCLRUCacheObject<T>>(maxSize);
        _maxSize = maxSize;
        _purgeAmount = purgeAmount;
        _objectRemovedCallback = objectRemovedCallback;
    }

    public event Action<string> _usageStarted;
    public event Action<string> _usageEnded;

    private void IncrementCacheIndex()
    {
        _cacheIdx++;
        if (_cacheIdx >= _maxSize)
        {
            // The slots are full when the index first reaches the end. After sorting, the least
            // recently accessed entries sit at the tail.
            Array.Sort(_cache, FCLRUCacheObject<T>.Sort);
            // For example, with maxSize 10 and purgeAmount 3, the index becomes 7, so slots 7, 8
            // and 9 hold the three oldest entries and are overwritten next.
            _cacheIdx = _maxSize - _purgeAmount;
            // Slot positions change during the sort, so each entry's stored index is rewritten to
            // match.
            for (int i = 0; i < _maxSize; i++)
            {
                _cache[i]._idx = i;
            }
        }
    }

    public void Add(string key, T obj, string debug = null)
    {
        FCLRUCacheObject<T> cacheObj = _cache[_cacheIdx];
        FCLRUCacheObject<T> current;
        // A slot is only evicted if the dictionary still maps its key to this very object, so
        // entries already deleted are not reported twice.
        if (cacheObj != null && _cacheDict.TryGetValue(cacheObj._key, out current) && current == cacheObj)
        {
            _cacheDict.Remove(cacheObj._key);
            if (_objectRemovedCallback != null)
            {
                _objectRemovedCallback(cacheObj._obj);
            }
        }
        cacheObj = new FCLRUCacheObject<T>(key, obj, _cacheIdx);
        _cache[_cacheIdx] = cacheObj;
        cacheObj._idx = _cacheIdx;
        IncrementCacheIndex();
        // Dictionary.Add throws for a key already present, so callers must not add a key twice.
        _cacheDict.Add(key, cacheObj);
    }

    public bool Access(string key)
    {
        // A stored null object also reports false.
        return (Get(key) != null);
    }

    public T Get(string key)
    {
        FCLRUCacheObject<T> cacheObj = null;
        if (_cacheDict.TryGetValue(key, out cacheObj))
        {
            cacheObj.Access();
            // No need to necessarily reoder if cacheObj._idx = _cacheIdx
            if (cacheObj._idx > _cacheIdx)
            {
                FCLRUCacheObject<T> old = _cache[_cacheIdx];
                _cache[cacheObj._idx] = old;
                old._idx = cacheObj._idx;
                _cache[_cacheIdx] = cacheObj;
                cacheObj._idx = _cacheIdx;
                IncrementCacheIndex();
            }
            else if (cacheObj._idx == _cacheIdx)
            {
                // The entry sits in the next slot to be overwritten, so advancing the index
                // protects it.
                IncrementCacheIndex();
            }
            else
            {
                // If cacheObj._idx is already less than _cacheIdx cache refersh not necessary
            }
            return cacheObj._obj;
        }
        return null;
    }

    /// <summary>
    /// Only the dictionary entry is removed. The slot keeps the object, and the key check in Add
    /// skips the slot when it is reused.
    /// </summary>
    public void Delete(string key)
    {
        FCLRUCacheObject<T> cacheObj = null;
        if (_cacheDict.TryGetValue(key, out cacheObj))
        {
            _cacheDict.Remove(key);
            if (_objectRemovedCallback != null)
            {
                _objectRemovedCallback(cacheObj._obj);
            }
        }
    }

    /// <summary>
    /// Only raises the event; cache contents are not affected.
    /// </summary>
    public void UsageStarted(string usingName)
    {
        if (_usageStarted != null)
        {
            _usageStarted(usingName);
        }
    }

    public void UsageEnded(string usingName)
    {
        if (_usageEnded != null)
        {
            _usageEnded(usingName);
        }
    }
}

public class FCLRUCacheObject<T> where T : class
{
    public string _key;
    public DateTime _lastAccess;
    public T _obj;
    public int _idx;

    public FCLRUCacheObject(string key, T obj, int idx)
    {
        _key = key;
        _obj = obj;
        _lastAccess = DateTime.UtcNow;
        _idx = idx;
    }

    public void Access()
    {
        _lastAccess = DateTime.UtcNow;
    }

    /// <summary>
    /// Null slots sort first, then entries by last access from newest to oldest.
    /// </summary>
    public static int Sort(FCLRUCacheObject<T> a, FCLRUCacheObject<T> b)
    {
        if (a == null && b == null)
        {
            return 0;
        }

        if (a == null && b != null)
        {
            return -1;
        }

        if (b == null && a != null)
        {
            return 1;
        }
        // Reverse order
        return (b._lastAccess.CompareTo(a._lastAccess));
    }
}
