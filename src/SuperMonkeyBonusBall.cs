/*
 * A cannon-fired physics ball for a bonus round: it sits parked at its start point with gravity
 * and collider off, is launched at a random angle and speed, and is reset once it falls below
 * _despawnY. Init hooks the bonus's round events: each round start appends a RoundStats entry and
 * arms a spawn timer. Update then fires the ball at the player's click x or at a random x when the
 * timer runs out. While a round is on, Update adds frame time to the active or inactive total of
 * the latest stats entry. _stats needs at least one round entry, so a round must start before
 * anything reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SuperMonkeyBonusBall : MonoBehaviour
{
    public string _statsName;
    public float _despawnY;
    public RectTransform _cannonRt;
    public Image[] _playerIamges;
    public Color _pointsTextColor;
    public TMPro.TextMeshProUGUI _multiplierText;
    [HideInInspector]
    public bool _isPlayer;
    public GameObject _playerEffect;

    public FCSoundClip _fallOff;
    public FCSoundClip[] _characterVoiceOvers;
    /// <summary>
    /// Compared against UnityEngine.Random.value, so it works as a probability from 0 to 1.
    /// </summary>
    public float _voiceOverRandomChance;
    public Camera _gameCamera;

    private Rigidbody2D _rb;
    private Collider2D _collider;
    private float _startGravity;
    public Vector2 _startPos { get; private set; }
    private float _multiplier;
    private bool _roundStarted;
    public bool _isAlive { get; private set; }
    public bool _outOfGame { get; private set; }

    public List<RoundStats> _roundStats = new List<RoundStats>();

    private float _spawnTimer;

    private SuperMonkeyBonus _bonus;

    public event Action<SuperMonkeyBonusBall, bool> _onDespawn;
    public event Action<SuperMonkeyBonusBall> _onBeforeSpawn;

    /// <summary>
    /// The current round is the last list entry; with an empty list both accessors throw because
    /// the index is -1.
    /// </summary>
    public RoundStats _stats
    {
        get { return _roundStats[_roundStats.Count - 1]; }
        set { _roundStats[_roundStats.Count - 1] = value; }
    }

    private void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _collider = GetComponent<Collider2D>();
        // Cached because Reset zeroes the gravity scale and FireAfterDelay restores it from here.
        _startGravity = _rb.gravityScale;
        // Spawns keep only this y; their x comes from a click or a random viewport position.
        _startPos = _rb.position;

        Reset();
    }

    public void Init(SuperMonkeyBonus bonus, bool isPlayer)
    {
        _bonus = bonus;
        // Init must run before the first round starts, so that OnRoundStart adds the stats entry
        // that _stats reads.
        _bonus._onRoundStart += OnRoundStart;
        _bonus._onRoundEnd += OnRoundEnd;

        _isPlayer = isPlayer;

        for (int i = 0; i < _playerIamges.Length; i++)
        {
            // Player balls keep their normal tint and AI balls are greyed.
            _playerIamges[i].color = _isPlayer ? Color.white : Color.grey;
        }
    }

    public float Magnitude
    {
        get
        {
            return _rb.velocity.magnitude;
        }
    }

    private void Update()
    {
        // A positive timer means the ball is waiting to launch; OnRoundStart arms it.
        if (_spawnTimer > 0)
        {
            _spawnTimer -= Time.deltaTime;

            // A click launches the player at once at the clicked x. Zeroing the timer stops the
            // countdown, so a later frame cannot launch a second time.
            if (_isPlayer && Input.GetMouseButtonDown(0))
            {
                Vector3 worldPos = _gameCamera.ScreenToWorldPoint(Input.mousePosition);
                Vector2 newStartPos = new Vector2(worldPos.x, _startPos.y);
                _rb.position = newStartPos;

                StartCoroutine(FireAfterDelay(0f));
                _spawnTimer = 0f;
            }
            else if (_spawnTimer <= 0)
            {
                Vector3 worldPos = _gameCamera.ViewportToWorldPoint(new Vector3(UnityEngine.Random.Range(0.1f, 0.9f), 0f, 0f));
                Vector2 newStartPos = new Vector2(worldPos.x, _startPos.y);
                _rb.position = newStartPos;

                StartCoroutine(FireAfterDelay(0f));
            }
        }

        if (_roundStarted)
        {
            if (_collider.enabled)
            {
                // The collider is on only while the ball is in play, so the time splits into play
                // time and parked time.
                _stats._activeTime += Time.deltaTime;
            }
            else
            {
                _stats._inactiveTime += Time.deltaTime;
            }
        }
    }

    private void FixedUpdate()
    {
        // Despawn(true) marks the ball out of the game, so OnRoundStart never arms its timer
        // again.
        if (_rb.position.y < _despawnY)
        {
            if (AudioPlayer.CanPlay(_fallOff))
            {
                AudioPlayer.instance.PlaySoundEffect(_fallOff, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
            }
            Despawn(true);
        }
    }

    public RoundStats GetTotalStats()
    {
        return RoundStats.CombineStats(_roundStats.ToArray());
    }

    public RoundStats GetAverageStats()
    {
        RoundStats total = GetTotalStats();
        // Totals are scaled by 1/round count; e.g. 3 rounds with 6 s of total active time give 2
        // s.
        total.ModStats(1f / _roundStats.Count);
        return total;
    }

    public void Reset()
    {
        // With its collider off, the parked ball cannot touch pegs, and Update counts the time as
        // inactive.
        _collider.enabled = false;

        _rb.position = _startPos;
        _rb.velocity = Vector2.zero;
        _rb.gravityScale = 0f;

        _playerEffect.gameObject.SetActive(false);

        _isAlive = false;
    }

    public void Despawn(bool permanent)
    {
        // A non-permanent despawn leaves the ball eligible to spawn next round.
        _outOfGame = permanent;

        Reset();

        if(_onDespawn != null)
        {
            _onDespawn(this, permanent);
        }
    }

    public void TeleportToTop()
    {
        Reset();

        // Parks the ball and relaunches it after 1 second. It is not marked out of the game, and
        // _onBeforeSpawn fires again.
        StartCoroutine(FireAfterDelay(1f));
    }

    void OnRoundEnd()
    {
        _roundStarted = false;
    }

    private void OnRoundStart()
    {
        // An entry is added even for out-of-game balls, so every ball holds one entry per round.
        _roundStats.Add(new RoundStats());

        if (!_outOfGame)
        {
            // The player gets 5 s to click; AI balls wait a random 0.5–5 s.
            _spawnTimer = _isPlayer ? 5f : UnityEngine.Random.Range(0.5f, 5f);
        }
    }

    IEnumerator FireAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Listeners run after the start position is set but before the collider, gravity and
        // velocity are.
        if(_onBeforeSpawn != null)
        {
            _onBeforeSpawn(this);
        }

        _roundStarted = true;

        _isAlive = true;
        _playerEffect.SetActive(_isPlayer);
        _collider.enabled = true;

        SuperMonkeyBallTuning tuning = _bonus._tuning;

        // Uniform in angle ± variance; e.g. 60 ± 10 gives 50 to 70 degrees.
        float angle = UnityEngine.Random.Range(tuning._cannonAngle - tuning._cannonAngleVariance, tuning._cannonAngle + tuning._cannonAngleVariance);

        const float deg2Rad = (float) Math.PI / 180F;
        float radAngle = deg2Rad * angle;
        // Turns degrees into a unit direction; 90 degrees gives (0, 1).
        Vector2 dir = new Vector2(Mathf.Cos(radAngle), Mathf.Sin(radAngle)).normalized;

        _cannonRt.localRotation = Quaternion.Euler(0f, 0f, angle);

        float speed = UnityEngine.Random.Range(tuning._cannonInitialSpeed - tuning._cannonInitialSpeedVariance, tuning._cannonInitialSpeed + tuning._cannonInitialSpeedVariance);
        _rb.velocity = dir * speed;
        _rb.gravityScale = _startGravity;
    }

    public void AddToMultiplier(float points)
    {
        _multiplier += points;

        // Shown with one decimal; e.g. adding 0.5 to 1 displays "1.5".
        _multiplierText.text = string.Empty + _multiplier.ToString("N1");
    }

    public double GetMultiplier()
    {
        return _multiplier;
    }

    public void PlayRandomVoiceOver()
    {
        if(AudioPlayer.instance != null && UnityEngine.Random.value < _voiceOverRandomChance)
        {
            AudioPlayer.instance.PlayRandomSoundEffect(_characterVoiceOvers);
        }
    }

    public class RoundStats
    {
        public RoundStats()
        {
            _pegHitCount = new Dictionary<string, float>();
        }

        public float _activeTime;
        public float _inactiveTime;
        public float _individualMultiplier;
        public float _teamMultiplier;
        public Dictionary<string, float> _pegHitCount;

        public void AddPegHit(string key)
        {
            // Keys for which IsEmpty is true are not counted.
            if (key.IsEmpty()) return;

            if (!_pegHitCount.ContainsKey(key))
            {
                _pegHitCount.Add(key, 0);
            }
            // Counts are floats so that averaged stats can hold fractions.
            _pegHitCount[key] += 1f;
        }

        public float GetHits(string key)
        {
            float hits = 0f;
            // A missing key leaves hits at 0.
            _pegHitCount.TryGetValue(key, out hits);
            return hits;
        }

        public static RoundStats CombineStats(RoundStats[] roundStats)
        {
            RoundStats newStats = new RoundStats();
            for (int i = 0; i < roundStats.Length; i++)
            {
                newStats._activeTime += roundStats[i]._activeTime;
                newStats._inactiveTime += roundStats[i]._inactiveTime;
                newStats._individualMultiplier += roundStats[i]._individualMultiplier;
                newStats._teamMultiplier += roundStats[i]._teamMultiplier;
                foreach (var item in roundStats[i]._pegHitCount)
                {
                    // Sums per-peg counts across rounds; e.g. {A:2} and {A:1, B:4} give {A:3,
                    // B:4}.
                    if (!newStats._pegHitCount.ContainsKey(item.Key))
                    {
                        newStats._pegHitCount.Add(item.Key, 0f);
                    }

                    newStats._pegHitCount[item.Key] += item.Value;
                }
            }
            return newStats;
        }

        public void ModStats(float mod)
        {
            _activeTime *= mod;
            _inactiveTime *= mod;
            _individualMultiplier *= mod;
            _teamMultiplier *= mod;

            // The keys are copied first, because writing through the indexer while enumerating
            // Keys would invalidate the enumerator.
            var keys = _pegHitCount.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                _pegHitCount[keys[i]] *= mod;
            }
        }
    }
}
