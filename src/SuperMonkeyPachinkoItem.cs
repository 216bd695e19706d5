/*
 * A falling item that reports itself once it enters a trigger or drops below y = -15, passing the
 * catching player or null to the callback and then destroying itself. Init sets it up right after
 * spawning and subscribes to the round's end event, so live items are destroyed when the round
 * ends, and OnDestroy removes the subscription.
 */
using System;
using UnityEngine;

public class SuperMonkeyPachinkoItem : MonoBehaviour
{
    public enum Type
    {
        None,
        Banana,
        Bomb,
        Revive
    }
    
    public SuperMonkeyPachinko.SpawnItem _config { get; private set; }
    public Type _type;
    public float _randomStartOffset;
    
    Action<SuperMonkeyPachinkoPlayer, SuperMonkeyPachinkoItem> _collectedCb;
    SuperMonkeyPachinko _bonus;
    FCSoundClip _onHit;

    public void Init(SuperMonkeyPachinko.SpawnItem config, SuperMonkeyPachinko bonus, Action<SuperMonkeyPachinkoPlayer, SuperMonkeyPachinkoItem> collectedCb, FCSoundClip onHit)
    {
        _collectedCb = collectedCb;
        _config = config;
        _bonus = bonus;
        _onHit = onHit;

        bonus._onEndOfGame += OnBonusEnd;

        var rb = GetComponent<Rigidbody2D>();
        // A random sideways start speed within _randomStartOffset either way spreads items dropped
        // from one point.
        rb.velocity = new Vector2(UnityEngine.Random.Range(-_randomStartOffset, _randomStartOffset), 0);
    }

    private void OnDestroy()
    {
        _bonus._onEndOfGame -= OnBonusEnd;
    }

    void Update()
    {
        if (transform.position.y < -15f)
        {
            Collect(null);
        }
    }

    void Collect(SuperMonkeyPachinkoPlayer player)
    {
        if (_collectedCb != null)
            _collectedCb(player, this);
        
        Destroy(gameObject);
    }

    void OnBonusEnd()
    {
        Destroy(gameObject);
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (_onHit != null)
        {
            AudioPlayer.instance.PlaySoundEffect(_onHit);
        }
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        // Any trigger counts; without a player component the item is reported with null, as if it
        // fell off.
        var player = other.gameObject.GetComponent<SuperMonkeyPachinkoPlayer>();
        Collect(player);
    }
}
