/*
 * Builds a pool of ten PaylineParticle instances under _t on Start, after destroying any existing
 * child particles, and then queues the children found again. GetParticle takes particles from the
 * queue, and ParticleSystemTotallyDone returns them. Six fixed colors are stored for use.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaylineParticleManager : MonoBehaviour
{
    public PaylineParticle _prefab;
    public Transform _t;
    private Queue<PaylineParticle> _pool = new Queue<PaylineParticle>();

    private Color[] _colors = new Color[6];
    private int _lastColor = -1;

    // Use this for initialization
    void Start()
    {
        var oldP = GetComponentsInChildren<PaylineParticle>(true);
        foreach (var o in oldP)
        {
            DestroyImmediate(o.gameObject);
        }
        for (int i = 0; i < 10; i++)
        {
            var x = Instantiate<PaylineParticle>(_prefab);
            x._t.parent = _t;
            x._t.position = Vector3.zero;
            x._t.localRotation = Quaternion.identity;
            x.name = "Payline Particle " + i;
            // With no payline yet, StopParticle stops and disables the particle at once; its
            // totallyDone callback is still null, so it is not queued a second time here.
            StartCoroutine(x.StopParticle());
            _pool.Enqueue(x);
        }
        oldP = GetComponentsInChildren<PaylineParticle>(true);
        foreach (var o in oldP)
        {
            o.StopParticle();
            _pool.Enqueue(o);
        }
        _colors[0] = Color.blue;
        _colors[1] = Color.red;
        _colors[2] = Color.green;
        _colors[3] = Color.cyan;
        _colors[4] = Color.yellow;
        _colors[5] = Color.magenta;

        Test();
    }

    private PaylineParticle GetParticle()
    {
        // Dequeue throws when the pool is empty.
        return _pool.Dequeue();
    }

    private void StoreParticle(PaylineParticle ps)
    {
        _pool.Enqueue(ps);
    }

    private void ParticleSystemDone(PaylineParticle p)
    {
    }

    private void ParticleSystemTotallyDone(PaylineParticle p)
    {
        // Called from the particle's StopParticle once it has fully stopped, returning it to the
        // pool.
        StoreParticle(p);
        Test();
    }

    private void Test()
    {
    }
}
