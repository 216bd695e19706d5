/*
 * A board peg that reacts to ball hits and works through an ordered list of configs, each lasting
 * a set number of hits. Start gets the flattened list from _baseConfig, applies the first entry
 * and pops the peg in with a scale tween. It also takes hit effects and sounds from _baseView.
 * Each hit notifies _onHit, punches the sprite scale and advances the view stage per
 * config._numHits. When a config's total is reached it fires _onDestroy and moves to the next
 * config; past the last one the peg destroys itself. Collisions may replace the ball's bounce
 * velocity.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;

public class SuperMonkeyBonusPeg : MonoBehaviour
{
    public SpriteRenderer _spriteRenderer;
    [SerializeField]
    private SuperMonkeyBonusPegConfig _baseConfig;
    [SerializeField]
    private SuperMonkeyBonusPegView _baseView;

    public TextMeshPro _valueText;
    [HideInInspector]
    public bool _showValueText;
    [HideInInspector]
    public Transform _onHitPlayerEffect;
    [HideInInspector]
    public Transform _onHitNormalEffect;
    [HideInInspector]
    public FCSoundClip[] _onHitSounds;

    [HideInInspector]
    public bool _useSpeedBasedVolume;
    [HideInInspector]
    public float _speedMaxPegVolume;
    [HideInInspector]
    public float _minPegVolume;

    public Action<SuperMonkeyBonusPeg, SuperMonkeyBonusBall> _onHit;
    public Action<SuperMonkeyBonusPeg, SuperMonkeyBonusBall> _onDestroy;

    private Collider2D _collider;

    private SuperMonkeyBonusPegConfig[] _configList;
    private int _currentPegIndex;

    private SuperMonkeyBallTuning _tuning;

    /// <summary>
    /// Per-ball collection counts, filled by AddCollect and checked by CanCollect.
    /// </summary>
    private Dictionary<SuperMonkeyBonusBall, int> _pegCollections = new Dictionary<SuperMonkeyBonusBall, int>();

    //Customized checks on configs
    private bool _isDestroyed;
    /// <summary>
    /// Hits in the current config; _subHits counts hits within the current view stage, and
    /// _viewIndex indexes both config._numHits and the view.
    /// </summary>
    private int _hitCount;
    private int _viewIndex;
    private int _subHits;

    private Tween _tween;
    private Vector3 _startScale;

    private void Start()
    {
        _tuning = SuperMonkeyBallTuning.instance;

        _collider = GetComponent<Collider2D>();

        _currentPegIndex = 0;
        _viewIndex = 0;

        _startScale = _spriteRenderer.transform.localScale;

        if(_baseConfig == null)
        {
            Debug.LogError("SMB Peg: Null Config - " + transform.parent.gameObject.name + "/" + gameObject.name);
        }
        _configList = _baseConfig.GetConifgs();
        UpdatePegInfo();

        Vector3 finalScale = transform.localScale;
        if(_valueText != null)
        {
            // Counter-scales the label so it keeps its own size; e.g. a peg scale of 2 gives the
            // text 0.5.
            _valueText.transform.localScale = new Vector3(1f / transform.localScale.x, 1f / transform.localScale.y, 1f);
        }
        // Pop-in: grows from 1% to 115% of the final scale over 0.35 s, then settles over 0.15 s.
        transform.localScale = Vector3.one * 0.01f;

        DOTween.Sequence()
            .Append(transform.DOScale(finalScale * 1.15f, 0.35f))
            .Append(transform.DOScale(finalScale, 0.15f));

        _baseView.SetPegViewEffects(this);
    }

    public SuperMonkeyBonusPegConfig GetConfig()
    {
        return _configList[_currentPegIndex];
    }

    public string GetStatsName()
    {
        return _baseConfig.gameObject.name;
    }

    public void UpdatePegInfo()
    {
        // An index past the end means every config has been used up.
        if (_currentPegIndex < _configList.Length)
        {
            var info = GetConfig();
            _collider.sharedMaterial = info._physicsMaterial;
            // Collectable configs make the collider a trigger, so balls pass through and
            // OnTriggerEnter2D runs instead of a bounce.
            _collider.isTrigger = info._collectable;

            if (_valueText != null)
            {
                // Individual points are shown if positive, else team points; e.g. 0 and 1.5 show
                // "x1.5".
                var points = info._onHitIndiviualPoints > 0f ? info._onHitIndiviualPoints : info._onHitTeamPoints;

                _valueText.text = "x" + points.ToString("N1");
                _valueText.gameObject.SetActive(_showValueText);
            }
        }
        else
        {
            _spriteRenderer.enabled = false;
            if(_valueText != null)
            {
                _valueText.gameObject.SetActive(false);
            }
            _isDestroyed = true;
            Destroy(gameObject);
        }
    }

    public void AddCollect(SuperMonkeyBonusBall ball)
    {
        if (!_pegCollections.ContainsKey(ball))
        {
            _pegCollections.Add(ball, 0);
        }

        _pegCollections[ball]++;
    }

    public bool CanCollect(SuperMonkeyBonusBall ball)
    {
        // -1 means unlimited; otherwise a ball may collect while its count is below max, so a max
        // of 1 allows one collection.
        int max = GetConfig()._maxCollectPerPlayer;
        if(max == -1)
        {
            return true;
        }
        int playerCollected = 0;

        _pegCollections.TryGetValue(ball, out playerCollected);

        return playerCollected < max;
    }

    private void OnHit(GameObject other)
    {
        SuperMonkeyBonusPegConfig config = GetConfig();

        // Simple configs ignore hits entirely: no counters, events, effects or sounds.
        if (config._simple)
            return;

        ++_hitCount;
        ++_subHits;
        SuperMonkeyBonusBall ball = other.GetComponent<SuperMonkeyBonusBall>();

        if (_onHit != null)
        {
            _onHit(this, ball);
        }

        //Scale up / Down Punch
        if (config._hitExpandTime > 0f)
        {
            if (_tween != null)
            {
                // Killing the running punch makes each hit start from _startScale, so rapid hits
                // don't stack.
                _tween.Kill(false);
            }

            _tween = DOTween.Punch(
                () => { return _startScale; },
                (Vector3 s) => { _spriteRenderer.transform.localScale = s; },
                new Vector3(config._hitExpandMod.x, config._hitExpandMod.y, 0f),
                config._hitExpandTime,
                0,
                1f)
                .OnComplete(() => { _tween = null; });
        }

        //Handle Swapping the Peg Views
        int numHits = config._numHits[_viewIndex];
        // A stage value of -1 means the peg never changes view or advances config. With _numHits
        // {2, 3}, the view changes on the 2nd hit and the config ends on the 5th.
        if (numHits != -1)
        {
            if (_subHits >= numHits)
            {
                _subHits = 0;
                _viewIndex++;
                _baseView.SetPegView(_spriteRenderer, _viewIndex);
            }

            //Destroy the peg after it has fully completed its pattern
            if (_hitCount >= config._totalHits)
            {
                // _onDestroy fires for the config that just ended, before the next one is applied.
                if(_onDestroy != null)
                {
                    _onDestroy(this, ball);
                }

                //Reset the counters for the hits and view index
                _hitCount = 0;
                _viewIndex = 0;
                // If no config is left, UpdatePegInfo sets _isDestroyed and destroys the peg; the
                // effect code below checks that flag.
                ++_currentPegIndex;
                UpdatePegInfo();
            }
        }

        Transform hitPfx = null; 
        // The player-specific effect is used when set, otherwise the normal one.
        if (ball._isPlayer && _onHitPlayerEffect != null)
        {
            hitPfx = _onHitPlayerEffect;
        }
        else if(_onHitNormalEffect != null)
        {
            hitPfx = _onHitNormalEffect;
        }

        if (hitPfx != null)
        {
            var pfx = FCUtils.InstantiateAsChild(hitPfx, transform, true);

            //If that was the last hit, let the particles die
            if (_isDestroyed)
            {
                // On the final hit the effect is moved off the peg onto the mini game root (or the
                // scene root), so it outlives the peg for 1 second.
                pfx.SetParent(MiniGameBase._instanceBase != null ? MiniGameBase._instanceBase._t : null);

                if (Brain.instance != null)
                {
                    HelperMethods.CallAfterDelay(() => { Destroy(pfx.gameObject); }, 1f);
                }
                else
                {
                    Destroy(pfx.gameObject, 1f);
                }
            }
        }

        if (ball._isPlayer)
        {
            if(AudioPlayer.instance != null && _onHitSounds != null && _onHitSounds.Length > 0)
            {
                float volume = 1f;
                if (_useSpeedBasedVolume)
                {
                    // Volume follows ball speed: speed / _speedMaxPegVolume, clamped to 0..1 and
                    // floored at _minPegVolume; e.g. speed 5, max 10, min 0.2 gives 0.5.
                    volume = Mathf.Max(Mathf.Clamp01( ball.Magnitude / _speedMaxPegVolume), _minPegVolume);
                }

                AudioPlayer.instance.PlayRandomSoundEffect(_onHitSounds, 0f, volume);
            }

            ball.PlayRandomVoiceOver();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        OnHit(other.gameObject);

        // This applies when the hit just used up the last config.
        if (_isDestroyed)
        {
            Destroy(gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // A used-up peg only removes itself and does not react.
        if (_isDestroyed)
        {
            Destroy(gameObject);
            return;
        }
        SuperMonkeyBonusPegConfig config = GetConfig();

        if (config._overrideCollision)
        {
            Rigidbody2D rb = collision.gameObject.GetComponent<Rigidbody2D>();
            float angleMod = UnityEngine.Random.Range(-config._collisionNormalRandomRange.x, config._collisionNormalRandomRange.x);
            float magMod = UnityEngine.Random.Range(-config._collisionNormalRandomRange.y, config._collisionNormalRandomRange.y);

            Vector2 normal = collision.contacts[0].normal.normalized * -(config._collisionNormalBase + magMod);
            // A sideways nudge perpendicular to the contact normal, sized by a random value within
            // ±_collisionNormalRandomRange.x.
            Vector2 rand = new Vector2(normal.y, -normal.x).normalized * angleMod;

            Vector2 incoming = rb.velocity;
            Vector2 normal2 = collision.contacts[0].normal;
            // Mirror reflection v − 2(v·n)n; e.g. (0, −5) against normal (0, 1) becomes (0, 5).
            Vector2 result = incoming - 2F * Vector2.Dot(incoming, normal2) * normal2;

            // Adds a push of _collisionNormalBase along the negated normal plus the nudge. It then
            // fixes the speed at base + magMod, e.g. base 8 and magMod 1 give 9, whatever the
            // incoming speed.
            result += -normal2.normalized * config._collisionNormalBase + rand;
            result = result.normalized * (config._collisionNormalBase + magMod);

            rb.velocity = result;

            if(_tuning != null && _tuning._showCollisionNormals)
            {
                Vector3 cp = new Vector3(collision.contacts[0].point.x, collision.contacts[0].point.y, transform.position.z);
                // Stores the contact point and outgoing velocity for Update to draw.
                _linePoints.Add(cp);
                Vector3 v3 = new Vector3(result.x, result.y, 0f);
                _linePoints2.Add(cp + v3);
                _colors.Add(collision.gameObject.GetComponent<SuperMonkeyBonusBall>()._pointsTextColor);
            }
        }

        OnHit(collision.gameObject);
    }


    [Serializable]
    public class RoundInfo
    {
        public int _boardIndex;
        public float _pegTeamMod;
        public float _pegIndividualMod;
    }

    #region DebugRegion
    private List<Vector3> _linePoints = new List<Vector3>();
    private List<Vector3> _linePoints2 = new List<Vector3>();
    private List<Color> _colors = new List<Color>();

    /// <summary>
    /// Redraws every recorded line each frame while enabled; the lists only grow.
    /// </summary>
    private void Update()
    {
        if(_tuning != null && _tuning._showCollisionNormals)
        {
            for (int i = 0; i < _linePoints.Count; i++)
            {
                Debug.DrawLine(_linePoints[i], _linePoints2[i], _colors[i]);
            }
        }
    }
    #endregion
}
