/*
 * Reuses instances of a prefab component: idle copies wait inactive in a FIFO queue and handed-out
 * copies are tracked in a list. CreatePool must run before the other methods, since it sets the
 * prefab and creates both collections. When the queue is empty GetFromPool instantiates one more
 * copy, so the pool grows on demand.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Debug = ZENLANIX.Debug;
#pragma warning disable 612, 618

using UnityEngine;

/// <summary>
/// Pool of reusable component instances created from a prefab.
/// </summary>
/// <typeparam name="T">Component type held by the pool.</typeparam>
public class ObjectPool<T> where T : Component {
    public Queue<T> _inPool;
    public List<T> _outOfPool;
    public T _prefab;

    private Action<T> _onObjectCreated;
    private Transform _poolRoot;

    public ObjectPool(Transform poolRoot = null, Action<T> onObjectCreated = null) {
        this._poolRoot = poolRoot;
        this._onObjectCreated = onObjectCreated;
    }

    public void CreatePool(T prefab, int initialPoolSize = 0) {
        _prefab = prefab;
        _inPool = new Queue<T>();
        _outOfPool = new List<T>();
        for (int i = 0; i < initialPoolSize; i++) {
            AddObjectToPool();
        }
    }

    /// <summary>
    /// Each new copy runs the creation callback, is parented under the pool root when one is set,
    /// and is queued inactive.
    /// </summary>
    private T AddObjectToPool() {
        var go = UnityEngine.Object.Instantiate(_prefab);
        if (_onObjectCreated != null) {
            _onObjectCreated(go);
        }
        if (_poolRoot != null) {
            go.transform.SetParent(_poolRoot);
        }
        go.gameObject.SetActive(false);
        _inPool.Enqueue(go);
        return go;
    }

    public void DestroyPool() {
        for (int i = 0; i < _outOfPool.Count; i++) {
            Object.Destroy(_outOfPool[i].gameObject);
        }
        while (_inPool.Count > 0) {
            Object.Destroy(_inPool.Dequeue().gameObject);
        }
    }

    public T GetFromPool() {
        if (_inPool.Count == 0) {
            AddObjectToPool();
        }
        var go = _inPool.Dequeue();
        _outOfPool.Add(go);
        go.gameObject.SetActive(true);
        return go;
    }

    public void ReturnToPool(T poolObject) {
        // Reparenting puts a returned object back under the root it had when created, before it is
        // deactivated.
        if (_poolRoot != null) {
            poolObject.transform.SetParent(_poolRoot);
        }
        poolObject.gameObject.SetActive(false);
        _outOfPool.Remove(poolObject);
        _inPool.Enqueue(poolObject);
    }

    public void ReturnAllToPool() {
        // Iterates over a copy because ReturnToPool removes items from _outOfPool, which would
        // otherwise change the list during the loop.
        var objects = _outOfPool.ToArray();
        foreach (var obj in objects) {
            ReturnToPool(obj);
        }
    }

    public override string ToString() {
        return string.Format("prefab({0}) inPool({1}) notInPool({2})", this._prefab.name, this._inPool.Count, this._outOfPool.Count);
    }
}
