/*
 * Drives coin particle effects: callers pick a 0–1 power, which WinToPower can derive from a
 * win-to-bet ratio, and trigger a burst at a position, a timed top emission, or a one-off emitter
 * instance. Every emit call is refused while the wind zone is toggled off. Each successful call
 * raises a flag that makes Update keep the wind zone object active until both main emitters have
 * no live particles. Awake sets a static instance that OnSlotMachineUnload uses to clear
 * particles, and the pile registers itself with SpewManager once that manager exists.
 */
using UnityEngine;

/* Main coin spew script
 * 
 * -Takes in the power of explosion and spews accordingly. 
 */
public class CoinPileController : MonoBehaviour
{
    public ParticleSystem _explosionEmitter;
    public Transform _defaultExplosionPos;
    public ParticleSystem _topEmitter;
    public Transform _target;
    public ParticleSystem _emitPrefab;
    public FCSoundClip _burstSound;
    public FCSoundClip _rainSound;
    public FCSoundClip _burstSound2;
    public FCSoundClip _rainSound2;
    public WindZone _windZone;
    public GameObject _windZoneGo;

    [Header("Explosion settings")]
    public Range _explosionPower;
    public Renderer[] _explosionRenderers;

    [Header("Top emitter settings")]
    public Range _topEmitterPower;
    public bool _useCustomPosition;
    public float _delayTime = 0.6f;

    private Transform _explosionEmitterT;
    private bool _initialized;
    private bool _windZoneStatus;
    private bool _hasActiveSpew;

    private float _topEmissionTime;

    public static CoinPileController instance;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        _windZoneStatus = true;
        // Starting true lets the first frames check the emitters and switch the wind zone off if
        // nothing is playing.
        _hasActiveSpew = true;
        _explosionEmitterT = _explosionEmitter.transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Make sure Pile can self-register itself when alive
        if (!_initialized && SpewManager.instance != null)
        {
            SpewManager.instance._pile = this;
            _initialized = true;

            // Once registration happens, the wind zone object is taken from the WindZone component
            // itself.
            _windZoneGo = _windZone.gameObject;
        }

        // Emit from the top emitter
        if (_topEmissionTime > 0f)
        {
            _topEmissionTime -= Time.deltaTime;

            // Emission stops once the countdown set by EmitTop runs past zero.
            if (_topEmissionTime < 0f)
            {
                _topEmitter.enableEmission = false;
                _topEmitter.Stop();
            }
        }

        // Keep wind zone on while any explosion FX is occuring
        if (_windZoneStatus && _hasActiveSpew)
        {
            bool explosionEmitterAlive = _explosionEmitter.IsAlive(true);
            bool topEmitterAlive = _topEmitter.IsAlive(true);

            if (explosionEmitterAlive || topEmitterAlive)
            {
                if (!_windZoneGo.activeSelf)
                {
                    _windZoneGo.SetActive(true);
                }
            }
            else
            {
                // Clearing the flag ends these checks until the next emit or toggle, so an idle
                // pile makes no particle queries.
                _hasActiveSpew = false;

                if (_windZoneGo.activeSelf)
                {
                    _windZoneGo.SetActive(false);
                }
            }
        }
    }

    public static void OnSlotMachineUnload()
    {
        if (instance != null)
        {
            if (instance._explosionEmitter != null &&
                instance._explosionEmitter.IsAlive())
            {
                instance._explosionEmitter.Clear();
            }

            if (instance._topEmitter != null &&
                instance._topEmitter.IsAlive())
            {
                instance._topEmitter.Clear();
            }
        }
    }

    public void Explode(float power, Vector3 position, string layer = "Default", int sortingOrder = int.MaxValue)
    {
        if (!_windZoneStatus)
        {
            FC.Debug.Log("CoinPileController.Explode: Windzone is off!");
            return;
        }

        if (!GameSettings.instance._soundSettings._noCoinExplosionSounds)
        {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinBurstSound);
        }

        _explosionEmitterT.position = position;

        // Power is clamped to 0–1, mapped linearly into the configured range and truncated to an
        // int; for example, min 10, max 50 and power 0.5 give 30 particles.
        int emitPower = (int)Mathf.Lerp(_explosionPower._min, _explosionPower._max, Mathf.Clamp01(power));
        int n = _explosionRenderers.Length;

        for (int i = 0; i < n; i++)
        {
            _explosionRenderers[i].sortingLayerName = layer;

            // The default int.MaxValue means each renderer keeps its current sorting order; only
            // the layer is always set.
            if (sortingOrder != int.MaxValue)
                _explosionRenderers[i].sortingOrder = sortingOrder;
        }

        _explosionEmitter.Emit(emitPower);

        _hasActiveSpew = true;
    }

    public void Explode(float power, string layer = "Default")
    {
        if (!_windZoneStatus)
        {
            FC.Debug.Log("CoinPileController.Explode: Windzone is off!");
            return;
        }

        // Without a configured anchor, bursts fall back to a fixed point.
        Vector3 position = _defaultExplosionPos != null ? _defaultExplosionPos.position : new Vector3(512, 384 + 2, 0);

        Explode(power, position, layer, int.MaxValue);
    }

    public void EmitTop(float power, float duration = 0.1f)
    {
        if (!_windZoneStatus)
        {
            FC.Debug.Log("CoinPileController.Explode: Windzone is off!");
            return;
        }

        if (!GameSettings.instance._soundSettings._noCoinExplosionSounds)
        {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinRainSound);
        }

        _topEmitter.enableEmission = true;
        // Integer Random.Range excludes its upper bound, so the count lies in [_min, _max - 1].
        _topEmitter.Emit(Random.Range(_topEmitterPower._min, _topEmitterPower._max));
        // For a non-negative duration this equals the duration, and Update counts it down.
        _topEmissionTime = Mathf.Clamp(duration, 0f, duration);

        _hasActiveSpew = true;
    }

    public void EmitAt(Vector3 position, int count)
    {
        if (!_windZoneStatus)
        {
            FC.Debug.Log("CoinPileController.Explode: Windzone is off!");
            return;
        }

        // Each call makes its own emitter instance parented under this object, and Update's
        // liveness test does not check this instance.
        ParticleSystem emitter = Instantiate(_emitPrefab, position, Quaternion.identity);
        emitter.gameObject.SetActive(true);
        emitter.transform.parent = this.transform;
        emitter.Emit(count);
        emitter.gameObject.AddComponent<CFX_AutoDestructShuriken>();

        _hasActiveSpew = true;
    }

    // Coins will be spewed in the direction of the target
    public void SetTarget(Vector3 position)
    {
        if (_target != null)
        {
            _target.position = position;
        }
    }

    /// <summary>
    /// Maps the win-to-bet ratio into bands: above 0 and below 3 gives 0.1, 3–5 gives 0.4, 5–10
    /// gives 0.5, 10–15 gives 0.8, and anything else gives 1. For example, a win of 40 on a bet of
    /// 10 is a ratio of 4 and a power of 0.4. A zero bet returns 0.1.
    /// </summary>
    public static float WinToPower(double winAmount, double betAmount)
    {
        if (betAmount == 0)
            return 0.1f;

        float value = (float)(winAmount / betAmount);

        if (value > 0f && value < 3f)
        {
            return 0.1f;
        }
        else if (value >= 3f && value < 5f)
        {
            return 0.4f;
        }
        else if (value >= 5f && value < 10f)
        {
            return 0.5f;
        }
        else if (value >= 10f && value < 15f)
        {
            return 0.8f;
        }
        else
        {
            return 1f;
        }
    }

    public void ToggleWindZone(bool status)
    {
        _windZoneStatus = status;
        _windZoneGo.SetActive(status);
        // When the zone is on, the flag makes Update re-check the emitters next frame and turn the
        // zone off if nothing is playing; while the zone is off, Update skips that check.
        _hasActiveSpew = true;
        FC.Debug.Log("CoinPileController.ToggleWindZone: Windzone status: " + status);
    }

    [System.Serializable]
    public class Range
    {
        public int _min;
        public int _max;
    }
}
