/*
 * Keeps one object pool per SymbolAnimation prefab under a shared "Symbol Pool" root. CreatePools
 * rebuilds the pools from a theme config, pre-filling each prefab's pool, and sets _ready.
 * GetFromPool creates a pool on demand for a prefab not seen before. Each pooled instance records
 * its pool's position in the list, which ReturnToPool uses to send it back after notifying
 * OnReturnToPool listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SymbolPoolManager
{
    private const int _initialPoolSize = 3;

    public static bool _ready;

    private static List<ObjectPool<SymbolAnimation>> _pools;
    private static Transform _poolRoot;
    public static event Action<SymbolAnimation> OnReturnToPool;

    public static void CreatePools(SlotMachineThemeConfig themeConfig)
    {
        DestroyPools();

        // The root object is kept across rebuilds and only created the first time.
        if (_poolRoot == null)
            _poolRoot = new GameObject("Symbol Pool").transform;

        _pools = new List<ObjectPool<SymbolAnimation>>();

        var symbols = themeConfig.GetSymbols(false);

        // A prefab shared by several symbols or roles gets a single pool, since GetOrCreatePool
        // reuses an existing pool for the same prefab.
        foreach (var symbol in symbols)
        {
            if (symbol._symbolAnimation != null)
                GetOrCreatePool(symbol._symbolAnimation, _initialPoolSize);

            if (symbol._symbolStatic != null)
                GetOrCreatePool(symbol._symbolStatic, _initialPoolSize);

            if (symbol._expandingSymbolAnimation != null)
                GetOrCreatePool(symbol._expandingSymbolAnimation, _initialPoolSize);

            if (symbol._replacementStaticSymbolAnimation != null)
                GetOrCreatePool(symbol._replacementStaticSymbolAnimation, _initialPoolSize);
        }

        _ready = true;
    }

    public static void DestroyPools()
    {
        _ready = false;

        if (_pools != null)
        {
            for (int i = 0, max = _pools.Count; i < max; ++i)
            {
                var pool = _pools[i];

                if (pool != null)
                    pool.DestroyPool();
            }
        }

        _pools = null;

        FC.Debug.Log("SymbolPoolManager.DestroyPools: done!");
    }

    public static SymbolAnimation GetFromPool(SymbolAnimation prefab)
    {
        // A pool made here on demand is created with an initial size of 0 rather than the 3 used
        // by CreatePools.
        var pool = GetOrCreatePool(prefab, 0);
        return pool.GetFromPool();
    }

    public static void ReturnToPool(SymbolAnimation symbolAnimation)
    {
        var onReturn = OnReturnToPool;

        if (onReturn != null)
            onReturn(symbolAnimation);
        
        // Relies on the _poolIndex set by the pool's creation callback; indices stay valid because
        // pools are only appended until DestroyPools clears the list.
        var pool = _pools[symbolAnimation._poolIndex];
        pool.ReturnToPool(symbolAnimation);

        symbolAnimation.name = "static-animation in pool";
        symbolAnimation.SetBlurredStatic(false);
    }

    private static ObjectPool<SymbolAnimation> GetPool(SymbolAnimation prefab)
    {
        for (int i = 0; i < _pools.Count; ++i)
        {
            var pool = _pools[i];

            if (pool != null && pool._prefab == prefab)
            {
                return pool;
            }
        }

        return null;
    }

    private static ObjectPool<SymbolAnimation> GetOrCreatePool(SymbolAnimation prefab, int initialPoolSize)
    {
        var pool = GetPool(prefab);

        if (pool == null)
        {
            // The index is captured before Add, so it equals the new pool's position; with two
            // pools already present it is 2.
            var poolIndex = _pools.Count;

            pool = new ObjectPool<SymbolAnimation>(_poolRoot, (obj) => { obj._poolIndex = poolIndex; });
            pool.CreatePool(prefab, initialPoolSize);

            _pools.Add(pool);
        }

        return pool;
    }
}
