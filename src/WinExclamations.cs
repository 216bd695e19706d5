/*
 * On each payout, spawns a random exclamation prefab left or right of the reels at a random height
 * and tilt. On spin start, each spawned exclamation shrinks to zero and is destroyed. Init and
 * Unload add and remove the slot machine subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class WinExclamations : CustomMechanicsView
{
    [System.Serializable]
    public class Entry
    {
        public Transform _prefab;
        public float _xOffset = 100;
    }

    [System.Serializable]
    public class Spawn
    {
        public FloatRange _y = new FloatRange(100, 700);
        public int _xOffset = 450;
        public FloatRange _zRotation = new FloatRange(-25, 25);
    }

    private SlotMachine _sm;

    [SerializeField]
    private List<Entry> _entries = new List<Entry>();

    [SerializeField]
    private Spawn _spawn = new Spawn();

    private List<Transform> _instances = new List<Transform>();

    protected override void Init()
    {
        _sm = SlotMachine.instance;
        _sm.OnPayout += OnPayout;
        _sm.OnSpinStart += OnSpinStart;
    }

    protected override void Unload()
    {
        _sm.OnPayout -= OnPayout;
        _sm.OnSpinStart -= OnSpinStart;
    }

    private void OnPayout()
    {
        Entry e = GetRandom();
        Transform t = GameObject.Instantiate(e._prefab);

        int x = Random.value > 0.5f ? 1 : -1;
        // A coin flip picks the side. With the defaults, the prefab lands 450 + 100 = 550 units
        // left or right of the reels' x, at z 0.
        t.position = new Vector3(_sm._reelsHolder.position.x + (x * (_spawn._xOffset + e._xOffset)), _spawn._y.GetRandomValue(), 0);
        t.eulerAngles = new Vector3(0, 0, _spawn._zRotation.GetRandomValue());
        _instances.Add(t);
    }

    private void OnSpinStart()
    {
        for (int i = 0; i < _instances.Count; i++)
        {
            Transform inst = _instances[i];
            if (inst != null)
            {
                // inst is a per-iteration local, so each callback destroys its own instance. The
                // null check covers objects already destroyed before the tween ends, and the list
                // can be cleared at once because the tweens hold their own references.
                inst.DOScale(0f, 0.3f).OnComplete(() =>
                {
                    if (inst != null)
                    {
                        GameObject.Destroy(inst.gameObject);
                    }
                });
            }
        }

        _instances.Clear();
    }

    private Entry GetRandom()
    {
        return _entries[Random.Range(0, _entries.Count)];
    }
}
