/*
 * A pachinko ball that works with 3D or 2D physics, depending on which rigidbody and collider
 * references are set. Launch places it and pushes it sideways by a random amount; peg collisions
 * spawn particles and a speed-scaled sound. When PachinkoBallCollider reports a trigger, OnCollide
 * either awards the bucket's coins with effects or asks the game for another ball, then starts the
 * Destroy coroutine, which freezes physics, fades the sprite, unregisters from PachinkoGame and
 * destroys the object. _caught makes these handlers act once per ball, and PachinkoGame's test
 * mode suppresses visuals and sounds.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;

public class PachinkoBall : MonoBehaviour 
{
	#region Public Members

    /// <summary>
    /// Bounds on squared relative collision speed, as passed from sqrMagnitude: 35e3 is a speed of
    /// about 187, 300e3 about 548.
    /// </summary>
    public const float BOUNCE_VOLUME_MIN = 35e3f;
    public const float BOUNCE_VOLUME_MAX = 300e3f;
    public const float BOUNCE_VOLUME_RANGE = BOUNCE_VOLUME_MAX - BOUNCE_VOLUME_MIN;

    [Header( "Config" )]
    public Transform _t;
    public tk2dSprite _sprite;
    public SpriteRenderer _spriteSR;
    public GameObject _vfx;
    /// <summary>
    /// Set at the start of the first Destroy run; later collisions, triggers and Destroy calls then
    /// return at once.
    /// </summary>
    public bool _caught;
    public float _spawnTime;
    public int _sleepingCheckCounter;
    public FCSoundClip[] _pegSounds;
    public FCSoundClip[] _bucketSounds;

    public Rigidbody _rb;
    public CapsuleCollider _coll;
    public Rigidbody2D _rb2D;
    public CircleCollider2D _collider;

    [Header( "Tuning" )]
    public float _randomSpawnPower = 50f;

    [HideInInspector]
    public Vector3 _lastTrackedPosition = Vector3.zero;

	#endregion

	#region Methods

	public void Awake()
	{
		_spawnTime = Time.time;

        // Reads PachinkoGame.instance, so the game must exist before any ball wakes.
        if( PachinkoGame.instance._testMode )
        {
            Destroy( _vfx );
        }
	}

	public IEnumerator Destroy()
	{
		if(_caught)
		{
			yield break;
		}
		
		_caught = true;

        // 3d
        if( _rb != null )
        {
            // Switching the bodies to kinematic and disabling colliders stops the ball moving and
            // colliding while it fades.
            _rb.isKinematic = true;
        }
        if( _coll != null )
        {
            _coll.enabled = false;
        }

        // 2d
        if( _rb2D != null )
        {
            _rb2D.isKinematic = true;
        }
        if( _collider != null )
        {
            _collider.enabled = false;
        }

		// Fade the sprite out
        UnityEngine.Object target = null;
        if (_spriteSR != null)
        {
            target = _spriteSR;
        }
        else if (_sprite != null)
        {
            target = _sprite;
        }

        // In test mode, or with no sprite, the fade is skipped and the coroutine waits a single
        // frame instead.
        if (target != null && !PachinkoGame.instance._testMode)
        {   
            Tweener tween = HOTween.To(target, 0.5f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Ease(EaseType.Linear));
            yield return StartCoroutine(tween.WaitForCompletion());
        }
        else
        {
            yield return 1;
        }

		// Destroy self
		PachinkoGame.instance._balls.Remove( this );
        Destroy(gameObject);

		// Add another ball if we should...
		PachinkoGame.instance.BallRemoved();
	}

    public void Launch(Vector3 pos)
    {
        if( _rb != null )
        {
            _rb.position = pos;
            // Raised so the body goes to sleep at a higher kinetic energy than the physics
            // default.
            _rb.sleepThreshold = 10f;
            // VelocityChange ignores mass: a Random.Range result of 0.4 with power 50 gives 20
            // units per second to the right. The 2D path uses Impulse, which does depend on mass.
            _rb.AddForce( new Vector3( UnityEngine.Random.Range( -1f, 1f ) * _randomSpawnPower, 0, 0 ), ForceMode.VelocityChange );
        }

        if( _rb2D != null )
        {
            _rb2D.position = pos;
            _rb2D.AddForce( new Vector2( UnityEngine.Random.Range( -1f, 1f ) * _randomSpawnPower, 0 ), ForceMode2D.Impulse );
        }
    }

    void OnCollisionEnter(Collision coll)
    {
        if(_caught)
        {
            return;
        }

        if (PachinkoGame.instance._testMode)
        {
            return;
        }
        else
        {
            PlayCollisionParticles(coll.contacts[0].point);
            PlayCollisionSound(coll.relativeVelocity.sqrMagnitude);
        }

    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (_caught)
        {
            return;
        }

        if (PachinkoGame.instance._testMode)
        {
            return;
        }
        else
        {
            Vector3 pos = new Vector3(coll.contacts[0].point.x, coll.contacts[0].point.y, 0);

            PlayCollisionParticles(pos);
            PlayCollisionSound(coll.relativeVelocity.sqrMagnitude);
        }
    }

    private void PlayCollisionParticles(Vector3 pos)
    {
        if (!Brain._slowDevice )
        {
            if (PachinkoGame.instance._ballCollisionParticlePrefab != null)
            {
                var go = Instantiate(PachinkoGame.instance._ballCollisionParticlePrefab);
                go.transform.parent = PachinkoGame.instance._t;
                go.transform.position = pos + new Vector3(0, 0, 1);
                // The world position set above is kept only for x and y; local z is then forced to
                // -10.
                go.transform.localPosition = go.transform.localPosition.SetZ(-10);
                var ps = go.GetComponent<ParticleSystem>();
                // Simulating a moment ahead with restart, then playing, starts the effect from a
                // fresh state; the object is destroyed once its duration plus particle lifetime
                // has passed.
                ps.Simulate(0.005f, true);
                ps.Play( true );
                Destroy(go, ps.duration + ps.startLifetime);
            }
        }
    }

    private void PlayCollisionSound(float magnitude)
    {
        // Maps squared speed to 0..1: 167500 gives (167500 - 35000) / 265000 = 0.5. Below the
        // minimum the result is negative and nothing plays; above the maximum it exceeds 1, which
        // Mathf.Lerp clamps to full volume.
        float volume = (magnitude - BOUNCE_VOLUME_MIN) / BOUNCE_VOLUME_RANGE;

        if (volume >= 0)
        {
            // Uses the ball's own peg clips when the array is non-empty, otherwise the global
            // peg-hit clips.
            var pegSounds = _pegSounds != null && _pegSounds.Length > 0 ? _pegSounds : AudioPlayer.instance._globalAudio._pachinkoPegHit;
            if (pegSounds.Length > 0)
            {
                AudioPlayer.instance.PlayRandomSoundEffect(pegSounds, 0, Mathf.Lerp(0, 1, volume));
            }
        }
    }

    public void OnCollide(Transform t)
    {
        if(_caught)
        {
            return;
        }

        var target = t.GetComponent<PachinkoTarget>();
        // A coin-giving target with a bucket awards coins; any other trigger instead asks the game
        // for another ball.
        if (target._giveCoins && target._bucket != null)
        {
            if (!PachinkoGame.instance._testMode)
            {
                // In lights mode the bucket's SpewCoins handles the award, otherwise coins are
                // added directly.
                if( GameSettings.instance._isLights )
                {
                    target._bucket.SpewCoins();
                }
                else
                {
                    PachinkoGame.instance.AddCoins(target._bucket._coinValueAfterMultiplier, true);
                }

                PlayBucketParticles(target, t.position);                

                PlayBucketSound(target);

                // hue shift the bucket
                target._bucket.PlayHueShiftEffect();
            }
        }
        else if (PachinkoGame.instance != null)
        {
            PachinkoGame.instance.AddBall();
        }

        // Started for every handled trigger, including test mode, so each caught ball is removed.
        StartCoroutine(Destroy());
    }       

    private void PlayBucketParticles(PachinkoTarget target, Vector3 position)
    {
        if (!Brain._slowDevice)
        {
            GameObject spec;
            // A bucket-specific particle prefab takes priority over the game's shared one.
            if (target._bucket != null && target._bucket._ballInBucketParticlePrefab != null)
            {
                spec = target._bucket._ballInBucketParticlePrefab;
            }
            else
            {
                spec = PachinkoGame.instance._ballInBucketParticlePrefab;
            }

            var go = Instantiate(spec);
            go.transform.parent = PachinkoGame.instance._t;
            Vector3 pp = position;
            // Placed 5 units below the game transform's z.
            pp.z = PachinkoGame.instance._t.position.z - 5f;
            go.transform.position = pp;

            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                ps.Simulate(0.005f, true);
                ps.Play(true);
                Destroy(go, ps.duration + ps.startLifetime);
            }

            // Each animated material on the bucket is triggered once per ball that lands.
            if (target._bucket._animatedMaterials != null && target._bucket._animatedMaterials.Length > 0)
                for (int i = 0, il = target._bucket._animatedMaterials.Length; 
                    i < il;
                    ++i)
                    target._bucket._animatedMaterials[i].SetValue();
        }
    }

    private void PlayBucketSound(PachinkoTarget target)
    {
        // Falls back to the global clips only when _bucketSounds is null; an empty own array is
        // kept.
        FCSoundClip[] type = _bucketSounds != null ? _bucketSounds : AudioPlayer.instance._globalAudio._pachinkoBasketHit;

        if (type.Length >= 0)
        {
            // With exactly three clips, the bucket's value picks one: LOW uses index 0, HIGH uses
            // index 2.
            if (type.Length == 3)
            {
                // Use the special sound
                var clip = type[(int)target._bucket._bucketValue];
                if (FCSoundClip.IsValid(clip))
                {
                    AudioPlayer.instance.PlaySoundEffect(clip);
                }
            }
            else
            {
                // Use generic sounds
                var clips = AudioPlayer.instance._globalAudio._pachinkoBasketHit;
                // Otherwise a random clip from the global basket-hit set plays.
                if (clips.Length > 0)
                {
                    AudioPlayer.instance.PlayRandomSoundEffect(clips);
                }
            }
        }
    }

	#endregion
}
