/*
 * Runs a timed drop-and-catch bonus round: a chain of waves drops weighted random items from
 * above, and physics carries them into the players' buckets, where they add points, knock players
 * out or revive them. SpawnCor drives the waves in order, spawning a starting batch and then timed
 * batches, while Update lets the user drop the wave's player item by clicking. Items report back
 * through OnItemCollected, which keeps _itemCount in step with live items and sets _endGame once
 * no player is active. When the round ends, _onEndOfGame clears the remaining items, and the
 * selected player's points, times 100, become the winnings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using URandom;
using UnityEngine;

public class SuperMonkeyPachinko : MiniGameBase
{
    /// <summary>
    /// One entry of a wave's drop table: the prefab to spawn, its relative weight in the shuffle
    /// bag, and the points each active player gets when it is collected.
    /// </summary>
    [Serializable]
    public class SpawnItem
    {
        public SuperMonkeyPachinkoItem _item;
        public int _weight;
        public int _points;
    }
    
    /// <summary>
    /// Settings for one wave. The Vector2 fields are min/max ranges sampled as floats, and
    /// _nextWaveId chains to the next wave; a negative id ends the round.
    /// </summary>
    [Serializable]
    public class ItemWave
    {
        public Vector2 _numStartingObjs;
        public bool _addNumDisabledMonkeys;
        public Vector2 _numObjsPerInterval; 
        public Vector2 _spawnIntervalRange;
        public SpawnItem[] _items;
        public SpawnItem _playerItem;
        public float _playerItemCooldown;
        public float _duration;
        public float _onCompleteDelay;
        public bool _waitForItems;
        public int _nextWaveId;
        
        /// <summary>
        /// True only while the wave is spawning, and Update accepts clicks only then.
        /// </summary>
        public bool _alive { get; set; }
    }
    
    [Header("Setup")]
    public Camera _gameCamera;
    public Transform _playerIndicator;
    public Transform _spawn;
    public GameObject _collectVfx;
    public TextBoxProxy _timerText; 
    public TextBoxProxy _tapText;
    public SuperMonkeyPachinkoPlayer[] _players;
    public GameObject[] _countdown;
    public float _spawnRange;
    /// <summary>
    /// Centre point and size of the area where tap prompts appear, in the prompt parent's anchored
    /// coordinates.
    /// </summary>
    public Rect _tapBox;

    [Header("Tuning")]
    public float _tapTextInterval;
    public float _tapTextHoldTime;
    public float _tapTextFadeTime;
    public int _startWave;
    public ItemWave[] _waves;

    [Header("Sounds")]
    public FCSoundClip[] _hitsSounds;
    public FCSoundClip[] _bucketCollects;
    public FCSoundClip[] _bucketBombs;
    public FCSoundClip[] _bucketRevives;
    public FCSoundClip[] _onTapSounds;
    
    /// <summary>
    /// Rebuilt at the start of each wave from that wave's items and weights.
    /// </summary>
    URandom.ShuffleBagCollection<SpawnItem> _itemBag;
    /// <summary>
    /// Seeded with a fixed value, so bag draws repeat from run to run, while positions and counts
    /// come from UnityEngine.Random.
    /// </summary>
    UnityRandom _rnd;
    /// <summary>
    /// Set by OnItemCollected when the last active player is knocked out; the spawning loops check
    /// it and stop.
    /// </summary>
    bool _endGame;
    ItemWave _currentWave;

    public event System.Action _onEndOfGame;

    /// <summary>
    /// Live item count: raised in Spawn, lowered in OnItemCollected, and read when a wave waits for
    /// its items.
    /// </summary>
    int _itemCount;
    /// <summary>
    /// The player whose points become the winnings; the indicator is parented to it.
    /// </summary>
    int _playerId;
    /// <summary>
    /// Time.time before which another click-spawned item is refused.
    /// </summary>
    float _cooldownTime;
    
    SuperMonkeyPachinkoPlayer _Player => _players[_playerId];

    protected override void Start()
    {
        // Without a Brain the round runs standalone, skipping the base setup and all sounds.
        if (!QuickPlay())
        {
            base.Start();
        }
        
        _currentWave = _waves[_startWave];
        
        _rnd = new UnityRandom(123);

        var ind = SuperMonkeyBonusTriggerView.instance;
        // Uses the player chosen by the trigger view when one exists, otherwise a random index.
        _playerId = ind != null ? ind.GetPlayerId() : UnityEngine.Random.Range(0, _players.Length);
        
        _playerIndicator.SetParent(_Player.transform);
        _playerIndicator.localPosition = Vector3.zero;

        // Shortens the physics step to 0.008 s, which is 125 steps per second.
        Time.fixedDeltaTime = 0.008f;
        
        StartCoroutine(SpawnCor());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // Only the hosted run clears UiManager's physics flag and has it reapply its settings.
        if (!QuickPlay())
        {
            UiManager._needsPhysics = false;
            UiManager.instance.SetPhysicsSettings();
        }
    }

    void Update()
    {
        // A click spawns the wave's player item at the cursor's world x and starts the cooldown;
        // with a 1.5 s cooldown, clicks in the next 1.5 s are ignored.
        if (_currentWave != null && _currentWave._alive && _currentWave._playerItem != null && _currentWave._playerItem._item != null && Time.time >= _cooldownTime && Input.GetMouseButtonDown(0))
        {
            var worldPos = _gameCamera.ScreenToWorldPoint(Input.mousePosition);
            Spawn(_currentWave._playerItem, worldPos.x);
            PlayRandomSound(_onTapSounds);
            _cooldownTime = Time.time + _currentWave._playerItemCooldown;
        }
    }

    bool QuickPlay()
    {
        return Brain.instance == null;
    }

    void PlayRandomSound(FCSoundClip[] soundsList)
    {
        if (!QuickPlay())
        {
            if (soundsList.Length > 0)
            {
                var soundEff = soundsList[UnityEngine.Random.Range(0, soundsList.Length)];
                AudioPlayer.instance.PlaySoundEffect(soundEff);
            }
        }
    }
    
    public void OnItemCollected(SuperMonkeyPachinkoPlayer player, SuperMonkeyPachinkoItem item)
    {
        // Counted down before the null check, so items that fall off the board also leave the
        // count.
        _itemCount--;
        
        if (player == null)
        {
           return; 
        }

        // Points are offered to every player, but TryAddPoints skips inactive ones, and nothing is
        // added unless the catcher is active.
        if (player._active)
        {
            for (var i = 0; i < _players.Length; i++)
            {
                _players[i].TryAddPoints(item._config._points);
            }    
        }
        
        switch (item._type)
        {
            case SuperMonkeyPachinkoItem.Type.Banana:
                if (player._active)
                {
                    PlayRandomSound(_bucketCollects);
                    var collectVfxTform = Instantiate(_collectVfx).transform;
                    collectVfxTform.position = player.transform.position;
                    Destroy(collectVfxTform.gameObject, 1f);    
                }
                break;
            case SuperMonkeyPachinkoItem.Type.Bomb:
                if (player._active)
                {
                    PlayRandomSound(_bucketBombs);
                    // A bomb knocks out the catching player; the round ends only if the loop below
                    // finds no other active player.
                    player.SetActive(false);
                    _endGame = true;
                    
                    for (int i = 0; i < _players.Length; i++)
                    {
                        if (_players[i]._active)
                        {
                            _endGame = false;
                            break;
                        }
                    }    
                }
                break;
            case SuperMonkeyPachinkoItem.Type.Revive:
                // A revive only restores an inactive player; an active catcher just gets its
                // points.
                if (!player._active)
                {
                    PlayRandomSound(_bucketRevives);
                    player.SetActive(true);    
                }
                break;
        }
    }

    IEnumerator ShowCountDown()
    {
        // Each countdown object grows from 1% scale to full size over 0.15 s and stays 0.5 s
        // before hiding.
        for (var i = 0; i < _countdown.Length; i++)
        {
            var tform = _countdown[i].transform;
            tform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            tform.DOScale(Vector3.one, 0.15f);
            tform.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            tform.gameObject.SetActive(false);
        }
    }
    
    IEnumerator SpawnTapTextCor()
    {
        // Spawns a prompt every _tapTextInterval seconds until SpawnCor stops this coroutine at
        // wave end or the game ends.
        while (!_endGame && _currentWave != null)
        {
            SpawnTapText();
            yield return new WaitForSeconds(_tapTextInterval);    
        }
    }
    
    IEnumerator SpawnCor()
    {
        while (!_endGame && _currentWave != null)
        {
            Coroutine tapCor = null;
            
            // Only waves with a player item show the countdown, timer and tap prompts, and the
            // wave's clock starts after the countdown.
            if (_currentWave._playerItem != null && _currentWave._playerItem._item != null)
            {
                yield return StartCoroutine(ShowCountDown());
                _timerText.text = _currentWave._duration.ToString("N0");
                _timerText.gameObject.SetActive(true);
                
                tapCor = StartCoroutine(SpawnTapTextCor()); 
            }

            var startTime = Time.time;
            _currentWave._alive = true;
            
            // create item bag
            _itemBag = new ShuffleBagCollection<SpawnItem>(_rnd._rand);
            foreach (var item in _currentWave._items)
                _itemBag.Add(item, item._weight);

            var startObjs = UnityEngine.Random.Range(_currentWave._numStartingObjs.x, _currentWave._numStartingObjs.y);
            // A float count plus one per knocked-out player when _addNumDisabledMonkeys is set;
            // the loop rounds a fraction up, e.g. 2.3 spawns three items (i = 0, 1, 2).
            var numStart = startObjs + (_currentWave._addNumDisabledMonkeys ? _players.Count(p => !p._active) : 0);
            // create starting items (e.g. monkeys)
            for(var i = 0; i < numStart; i++)
                SpawnRandomItem();

            // The first timed batch comes one random interval after the starting items.
            yield return new WaitForSeconds(UnityEngine.Random.Range(_currentWave._spawnIntervalRange.x,
                _currentWave._spawnIntervalRange.y));
                
            // spawn default items
            while (!_endGame && startTime+_currentWave._duration > Time.time)
            {
                // Batches keep coming until the duration has passed, but the check runs only after
                // each full interval, so the final wait can run past the deadline.
                var numSpawn = UnityEngine.Random.Range(_currentWave._numObjsPerInterval.x, _currentWave._numObjsPerInterval.y);
                for (var i = 0; i < numSpawn; i++)
                    SpawnRandomItem();

                var waitTime = Time.time+UnityEngine.Random.Range(_currentWave._spawnIntervalRange.x, _currentWave._spawnIntervalRange.y);
                while (Time.time < waitTime)
                {
                    // Updated every frame; the added 0.5 rounds to whole seconds, e.g. 9.2 s left
                    // becomes 9.7 and shows "10".
                    _timerText.text = (startTime + _currentWave._duration - Time.time + 0.5f).ToString("N0");    
                    yield return 1;
                }
            }

            // Stops the prompts, and with _alive cleared below, clicks stop spawning too.
            if (tapCor != null)
            {
                StopCoroutine(tapCor);
                tapCor = null;
            }
            
            _timerText.gameObject.SetActive(false);
            _currentWave._alive = false;
            // After the completion delay, a wave with _waitForItems holds back the next wave until
            // every live item is collected or has fallen off.
            yield return new WaitForSeconds(_currentWave._onCompleteDelay);

            // wait until all items are collected
            while (!_endGame && _currentWave._waitForItems && _itemCount > 0)
                yield return 1;
                
            // next wave or end the game
            _currentWave = _currentWave._nextWaveId < 0 ? null : _waves[_currentWave._nextWaveId];
        }

        // Reached when no player is left or when the wave chain ends; either way the round ends
        // and pays.
        if (_endGame || _currentWave == null)
        {
            if (_onEndOfGame != null)
                _onEndOfGame.Invoke();
            
            // Only the selected player's points pay, at 100 per point, e.g. 37 points give 3700.
            _totalWinnings = (ObscuredDouble)(_Player._points * 100.0);
            StartCoroutine(EndGame(2f, true, null));
        }
    }

    void SpawnTapText()
    {
        var halfX = _tapBox.width / 2f;
        var halfY = _tapBox.height / 2f;
        
        var worldPos = new Vector2(_tapBox.x, _tapBox.y) + new Vector2(UnityEngine.Random.Range(-halfX,halfX), UnityEngine.Random.Range(-halfY, halfY));
        // Each prompt is a copy of the template under the same parent; it holds for
        // _tapTextHoldTime, fades from white to transparent over _tapTextFadeTime, then is
        // destroyed.
        var tap = Instantiate(_tapText);
        tap.transform.SetParent(_tapText.transform.parent);
        tap.GetComponent<RectTransform>().anchoredPosition = worldPos;
        tap.gameObject.SetActive(true);
        
        (DOTween.To(() => Color.white, c => tap.color = c, new Color(1,1,1,0), _tapTextFadeTime)).SetDelay(_tapTextHoldTime).OnComplete(() =>
        {
            UnityEngine.Object.Destroy(tap.gameObject);
        });
    }
    
    void SpawnRandomItem()
    {
        // Draws from the wave's shuffle bag and drops the item at a random x within _spawnRange
        // either side of the spawn point.
        var item = _itemBag.Next();
        var spawnX = UnityEngine.Random.Range(-_spawnRange, _spawnRange);
        Spawn(item, spawnX);
    }

    void Spawn(SpawnItem item, float spawnX)
    {
        var spawned = Instantiate(item._item);
        spawned.transform.position = _spawn.position + new Vector3(spawnX, 0, 0);
        // No hit sound is passed, so spawned items stay silent on collisions.
        spawned.Init(item, this, OnItemCollected, null);
        _itemCount++;
    }

    public void DebugEndGame()
    {
        // Ends at once without setting _totalWinnings, firing _onEndOfGame first so live items are
        // removed.
        StopAllCoroutines();

        if (_onEndOfGame != null)
            _onEndOfGame();
        
        StartCoroutine(EndGame(0.1f, true, null));
    }
}
