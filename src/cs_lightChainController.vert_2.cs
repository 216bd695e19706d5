/*
 * Spawns lightsCount SingleLight copies as children and spreads them over length below this object
 * along Y. Each cycle fires every light's glow, lights and shine bursts once, at times set per
 * light. Start creates the copies and moves the last one down by length. It then sorts them by Y,
 * computes the burst times and evenly respaces them from bottom to top. Update recolours every
 * light from cs_lightChain_cc.currentColor and fires the bursts that are due. Once the timer
 * passes cycleTime, it wraps and every burst is rearmed.
 */
using UnityEngine;

public class cs_lightChainController_v_2 : MonoBehaviour 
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
        // lightsCount must be at least 1, because the last copy is indexed directly.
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
        Vector3 posit = _t.position;
        posit.y -= length;
        _child[_child.Length - 1]._t.position = posit;

        // Ascending Y, so the copy moved down becomes _child[0], and the array runs from bottom to
        // top.
        for (int i = 0; i < _child.Length; i++)
        {
            for (int j = 0; j < _child.Length - i - 1; j++)
            {
                if (_child[j]._t.position.y > _child[j + 1]._t.position.y)
                {
                    SingleLight swap = _child[j];
                    _child[j] = _child[j + 1];
                    _child[j + 1] = swap;
                }
            }
        }

        for (int i = 0; i < _child.Length; i++)
        {
            // Burst time grows with distance from the middle index. For example, with 5 lights and
            // cycleTime 1, glow times are 0.8, 0.4, 0, 0.4, 0.8, so the middle fires first and the
            // ends fire last.
            glowTime[i] = cycleTime / _child.Length * Mathf.Abs((_child.Length / 2) - i) * 2f;
            // Mathf.Repeat wraps the offset times into [0, cycleTime); for example, 0.8 + 0.05
            // gives 0.85.
            lightsTime[i] = Mathf.Repeat(cycleTime / _child.Length * Mathf.Abs((_child.Length / 2) - i) * 2f + 0.05f, cycleTime);
            shineTime[i] = Mathf.Repeat(cycleTime / _child.Length * Mathf.Abs((_child.Length / 2) - i) * 2f + 0.1f, cycleTime);
            glowBurst[i] = false;
            lightsBurst[i] = false;
            shineBurst[i] = false;
        }

        // After the sort, start is the bottom (length below this object) and finish is this
        // object's own height.
        float start = _child[0]._t.position.y;
        float finish = _child[_child.Length - 1]._t.position.y;

        for (int i = 0; i < _child.Length; i++)
        {
            posit = _child[i]._t.position;
            // Same spacing as the horizontal chain: with 5 lights and length 10, the lights sit 0,
            // 2.4, 4.8, 7.2 and 9.6 above the bottom.
            posit.y = start + ((finish - start) / _child.Length * i) + ((finish - start) / Mathf.Pow(_child.Length, 2) * i);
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

        // Wrapping keeps the leftover time; the flags are rearmed after this frame's checks.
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
