/*
 * Spawns lightsCount SingleLight copies as children and spreads them along +X from this object
 * over just under length. Each cycle fires every light's glow, lights and shine bursts once, at
 * times set per light. Start creates the arrays and copies, moves the last copy out to +length and
 * sorts the copies by X. It then computes the burst times and evenly respaces the copies. Update
 * recolours every light from cs_lightChain_cc.currentColor and fires the bursts that are due. Once
 * the timer passes cycleTime, it wraps and every burst is rearmed.
 */
using UnityEngine;

public class cs_lightChainController_h_2 : MonoBehaviour
{
    public float cycleTime;
    public int lightsCount;
    public float length;

    public SingleLight _light;

    private SingleLight[] _child;

    private float[] glowTime;
    private float[] lightsTime;
    private float[] shineTime;
    private bool[] glowBurst;
    private bool[] lightsBurst;
    private bool[] shineBurst;
    private float timer = 0f;
    Transform _t;

    void Start()
    {
        _t = transform;
        timer = 0f;
        // lightsCount must be at least 1, because the first and last copies are indexed directly.
        _child = new SingleLight[lightsCount];
        glowTime = new float[lightsCount];
        lightsTime = new float[lightsCount];
        shineTime = new float[lightsCount];
        glowBurst = new bool[lightsCount];
        lightsBurst = new bool[lightsCount];
        shineBurst = new bool[lightsCount];

        for (int i = 0; i < lightsCount; i++)
        {
            _child[i] = Instantiate(_light);
            _child[i]._t.position = _t.position;
            _child[i]._t.parent = _t;
        }
        // Every copy starts at this object's position, and only the last is moved out to +length;
        // with one light, that light ends at +length.
        _child[0]._t.position = _t.position;
        Vector3 posit = _t.position;
        posit.x += length;
        _child[_child.Length - 1]._t.position = posit;

        // Bubble sort by X, ascending, so _child[0] is the leftmost copy.
        for (int i = 0; i < _child.Length; i++)
        {
            for (int j = 0; j < _child.Length - i - 1; j++)
            {
                if (_child[j]._t.position.x > _child[j + 1]._t.position.x)
                {
                    SingleLight swap = _child[j];
                    _child[j] = _child[j + 1];
                    _child[j + 1] = swap;
                }
            }
        }

        for (int i = 0; i < _child.Length; i++)
        {
            // Burst time grows with closeness to the middle index (n/2, integer division). For
            // example, with 5 lights and cycleTime 1, the raw times 1.2, 1.6, 2.0, 1.6, 1.2 become
            // 0.2, 0.6, 1.0, 0.6, 0.2 after one subtraction. The ends fire first and the middle
            // fires last.
            glowTime[i] = cycleTime / _child.Length * Mathf.Abs(_child.Length - Mathf.Abs((_child.Length / 2) - i)) * 2f;
            // Lights and shine follow the glow by 0.05 s and 0.1 s.
            lightsTime[i] = cycleTime / _child.Length * Mathf.Abs(_child.Length - Mathf.Abs((_child.Length / 2) - i)) * 2f + 0.05f;
            shineTime[i] = cycleTime / _child.Length * Mathf.Abs(_child.Length - Mathf.Abs((_child.Length / 2) - i)) * 2f + 0.1f;
            if (glowTime[i] > cycleTime)
            {
                glowTime[i] -= cycleTime;
            }
            if (lightsTime[i] > cycleTime)
            {
                lightsTime[i] -= cycleTime;
            }
            if (shineTime[i] > cycleTime)
            {
                shineTime[i] -= cycleTime;
            }

            glowBurst[i] = false;
            lightsBurst[i] = false;
            shineBurst[i] = false;
        }

        float start = _child[0]._t.position.x;
        float finish = _child[_child.Length - 1]._t.position.x;

        for (int i = 0; i < _child.Length; i++)
        {
            posit = _child[i]._t.position;
            // x_i = start + (finish − start) × i × (1/n + 1/n²); with 5 lights and length 10, this
            // gives 0, 2.4, 4.8, 7.2 and 9.6.
            posit.x = start + ((finish - start) / _child.Length * i) + ((finish - start) / Mathf.Pow(_child.Length, 2) * i);
            _child[i]._t.position = posit;
        }
    }

	void Update()
	{
        timer += Time.deltaTime;

        for (int i = 0; i < _child.Length; i++)
        {
            _child[i].SetColor(cs_lightChain_cc.currentColor);
            // The flags make each burst fire only once per cycle, even though the timer stays past
            // its time.
            if (timer >= glowTime[i] && !glowBurst[i])
            {
                _child[i].EmitGlow();
                glowBurst[i] = true;
            }
            if (timer >= lightsTime[i] && !lightsBurst[i])
            {
                _child[i].EmitLights();
                lightsBurst[i] = true;
            }
            if (timer >= shineTime[i] && !shineBurst[i])
            {
                _child[i].EmitShine();
                shineBurst[i] = true;
            }
        }

        // Wrapping keeps the leftover time; the flags are rearmed only after this frame's checks,
        // so nothing fires twice on the wrap frame.
        if (timer > cycleTime)
        {
            timer -= cycleTime;
            for (int i = 0; i < _child.Length; i++)
            {
                glowBurst[i] = false;
                lightsBurst[i] = false;
                shineBurst[i] = false;
            }
        }
    }
}
