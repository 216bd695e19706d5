/*
 * Tracks one animated jackpot amount per tourney key and sends it to every JackpotCounter
 * registered under that key. Tournament list updates feed prize pools into UpdatePrizePool, which
 * either seeds a container and starts its coroutine or retargets it. Containers whose key has left
 * the list have their counter objects destroyed and are dropped, and amounts are then saved per
 * theme. Prize pool updates are ignored while a win is shown. Each container's coroutine adds
 * velocity times a fixed interval on every tick, and SetPrizePool re-derives that velocity so the
 * shown amount trails toward each new pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JackpotCounterManager : MonoBehaviour
{
    public static JackpotCounterManager instance;

    public Dictionary<string, CounterContainer> _counterList;
    public bool _showingWin;
    /// <summary>
    /// A value stored here takes the place of the tournament's own prize pool in
    /// TournamentsUpdated.
    /// </summary>
    public Dictionary<string, double> _blockUpdateKeys; // used for storing values of recent removed tourney while refetching new tournamnet list
    /// <summary>
    /// This is the time of the last tournament list sync; the gap to the next sync is the window
    /// over which SetPrizePool spreads growth.
    /// </summary>
    private DateTime _lastSync;

    public event Action<JackpotCounter> OnSet;

    private void Awake()
    {
        instance = this;
        _blockUpdateKeys = new Dictionary<string, double>();
        _counterList = new Dictionary<string, CounterContainer>();
    }

    public void SaveData()
    {
        if(DataPersister.instance == null)
        {
            return;
        }
        PersistedDataLog _log = DataPersister.instance._log;
        if(_log != null)
        { 
            var jackpotAmounts = new Dictionary<string, double>();
            var jackpotThemeToKey = new Dictionary<string, string>();

            foreach (KeyValuePair<string, CounterContainer> entry in _counterList)
            {
                // Several keys can share a theme. Only the first key met for each theme is saved,
                // since Dictionary.Add throws on a duplicate.
                if (string.IsNullOrEmpty(entry.Key) || entry.Value == null ||
                    string.IsNullOrEmpty(entry.Value._themeId) || jackpotAmounts.ContainsKey(entry.Value._themeId))
                {
                    continue;
                }
                jackpotAmounts.Add(entry.Value._themeId, entry.Value._currentAmount);
                jackpotThemeToKey.Add(entry.Value._themeId, entry.Key);
            }

            _log.jackpotAmounts = jackpotAmounts;
            _log.jackpotThemeToKey = jackpotThemeToKey;
        }
    }

    void Start()
    {
        _showingWin = false;
        _lastSync = DateTime.UtcNow;
        TournamentDataManager.instance.TournamentListUpdated += TournamentsUpdated;
    }
    
    private void TournamentsUpdated(Tournament[] tournaments)
    {
        for (int i = 0, t = tournaments.Length; i < t; i++)
        {
            Tournament tournament = tournaments[i];
            if (tournament.IsProgressiveTournament())
            {
                double prizePool = _blockUpdateKeys.ContainsKey(tournament.key) ? _blockUpdateKeys[tournament.key] : tournament.prizePool;
                UpdatePrizePool(tournament.key, prizePool, tournament.supportedThemes);
            }
        }

        // Any container whose key is missing from the new list loses its counter objects. Keys are
        // removed after the loop because a Dictionary cannot be changed while it is being
        // enumerated.
        var tourneyKeyList = tournaments.Select(t => t.key).ToList();
        var foundCounterKeys = new List<string>();
        foreach (KeyValuePair<string, CounterContainer> entry in _counterList)
        {
            if (tourneyKeyList.Contains(entry.Key))
            {
                continue;
            }

            entry.Value.DestroyCounters();
            foundCounterKeys.Add(entry.Key);
        }

        for (int i = 0, t = foundCounterKeys.Count; i < t; i++)
        {
            _counterList.Remove(foundCounterKeys[i]);
        }
        // This is set after the pools are applied, so the next sync measures the full gap.
        _lastSync = DateTime.UtcNow;
        SaveData();
    }

    public void SetWin(string key, double win)
    {
        // A nonzero win makes UpdatePrizePool return early until SetWin is called again with zero.
        _showingWin = win != 0 ? true : false;
        if (_counterList.ContainsKey(key))
        {
            CounterContainer container = _counterList[key];
            // Stopping the coroutine holds the counter at the win amount; once updates resume, the
            // null _animCor makes UpdatePrizePool or SetCounter restart it.
            container.ResetCounter(win);

            if (container._animCor != null)
            {
                StopCoroutine(container._animCor);
                container._animCor = null;
            }
        }
    }

    public void UpdatePrizePool(string key, double prizePool, string themeId)
    {
        if (_showingWin)
        {
            return;
        }

        var currentTime = DateTime.UtcNow;
        if (!_counterList.ContainsKey(key))
        {
            _counterList.Add(key, new CounterContainer());
        }

        // A container with no running coroutine is snapped straight to the pool; a running one
        // instead gets a new velocity over the seconds since the last sync.
        if (_counterList[key]._animCor == null)
        {
            _counterList[key].ResetCounter(prizePool);
            _counterList[key]._animCor = StartCoroutine(_counterList[key].UpdateAnimation());
        }
        else
        {
            _counterList[key].SetPrizePool(prizePool, (float)(currentTime - _lastSync).TotalSeconds);
        }

        _counterList[key]._themeId = themeId;
    }

    public void SetCounter(string key, JackpotCounter counter, double customPrizePool = -1)
    {
        if (string.IsNullOrEmpty(key))
        {
            FC.Debug.LogError("JackpotCounterManager.SetCounter Error: null tourney!!");
            return;
        }

        if (!_counterList.ContainsKey(key))
        {
            _counterList.Add(key, new CounterContainer());
        }

        // Registering pushes the container's current amount to the counter at once.
        _counterList[key].SetCounter(counter);
        TournamentDataManager dataManager = TournamentDataManager.instance;
        if (dataManager.ProgressiveTournamentActive())
        {
            if(UiManagerLights.instance != null)
            { 
                TextBoxProxy textProxy = UiManagerLights.instance._jackpotDescription;
                if(textProxy != null)
                {
                    counter._description = textProxy;
                }
            }
            counter.SetText(dataManager.GetProggressiveDescription());
        }

        if (_counterList[key]._animCor == null)
        {
            // A negative customPrizePool means none was given, so the data manager's pool for the
            // key is used.
            _counterList[key].ResetCounter(customPrizePool < 0 ? dataManager.GetPrizePool(key) : customPrizePool);
            _counterList[key]._animCor = StartCoroutine(_counterList[key].UpdateAnimation());
        }

        if (OnSet != null)
        {
            OnSet(counter);
        }
    }

    public double GetCounterShowAmount(string tournementKey)
    {
        if (_counterList.ContainsKey(tournementKey))
        {
            return _counterList[tournementKey]._currentAmount;
        }
        return 0.0f;
    }

    public class CounterContainer
    {
        public double _currentAmount { get; private set; }

        /// <summary>
        /// Counters are Unity objects, so destroyed ones compare equal to null and are skipped or
        /// pruned.
        /// </summary>
        List<JackpotCounter> _counters;

        private double _targetPrizePool;
        private double _velocity;
        /// <summary>
        /// Seconds between animation ticks. The same value is the tween time given to each counter,
        /// so each step animates across the whole interval.
        /// </summary>
        private float _animInterval;
        /// <summary>
        /// Holds at most four recent velocity samples; ResetVelocity seeds two zeros so early
        /// averages start damped.
        /// </summary>
        private Queue<double> _velocityList;
        public Coroutine _animCor;
        public string _themeId; //This get set externally

        public CounterContainer()
        {
            _animInterval = 2f;
            _velocity = 0.0f;
            _velocityList = new Queue<double>();
            _counters = new List<JackpotCounter>();
        }

        public void SetCounter(JackpotCounter counter)
        {
            if (counter == null)
            {
                return;
            }

            // Prunes destroyed counters, stepping the index back after each RemoveAt so the next
            // element is not skipped.
            for (int i = 0; i < _counters.Count; i++)
            {
                if (_counters[i] == null)
                {
                    _counters.RemoveAt(i);
                    i--;
                }
            }
            if (!_counters.Contains(counter))
            {
                _counters.Add(counter);
            }

            counter.SetAmount(_currentAmount);
        }

        public void ResetCounter(double newValue)
        {
            _currentAmount = newValue;
            _targetPrizePool = _currentAmount;

            foreach (JackpotCounter counter in _counters)
            {
                if (counter != null)
                {
                    counter.SetAmount(_currentAmount, _animInterval);
                }
            }

            ResetVelocity();
        }

        void ResetVelocity()
        {
            _velocity = 0.0f;
            _velocityList.Clear();
            _velocityList.Enqueue(0);
            _velocityList.Enqueue(0);
        }

        public void DestroyCounters()
        {
            for(int i =0, count = _counters.Count; i < count; i++)
            {
                if (_counters[i] != null && _counters[i].gameObject != null)
                {
                    GameObject.Destroy(_counters[i].gameObject);
                }
            }
        }

        public void SetPrizePool(double prizePool, float syncTimeDifference)
        {
            // A falling pool cannot be reached by adding, so the amount snaps down first; the
            // target then equals prizePool and the velocity math below yields zero growth.
            if (prizePool < _targetPrizePool)
            {
                ResetCounter(prizePool);
            }

            var oldTarget = _targetPrizePool;
            _targetPrizePool = prizePool;

            if (_currentAmount > _targetPrizePool)
            {
                ResetVelocity();
            }
            else if (syncTimeDifference != 0)
            {
                // Example: current 1000, old target 1000, new target 1300 over 10 s, queue [0,0].
                // The one-third target is 1100 and newVel is 30. The queue [0,0,30] averages 10,
                // so futureValue is 1100 and averageTarget is 1100. Velocity becomes 10 per
                // second.
                double target = ( ( _targetPrizePool - _currentAmount ) / 3.0) + _currentAmount;

                double newVel = (_targetPrizePool - oldTarget) / syncTimeDifference;

                UpdateVelocityList(newVel);

                double avg = _velocityList.Sum(v => v) / _velocityList.Count;
                double futureValue = avg * syncTimeDifference + _currentAmount;

                double averageTarget = (futureValue + target) / 2.0;

                double enhancedVelocity = (averageTarget - _currentAmount) / syncTimeDifference;
                _velocity = enhancedVelocity;
            }
        }

        private void UpdateVelocityList(double newVel)
        {
            _velocityList.Enqueue(newVel);
            while (_velocityList.Count > 4)
            {
                _velocityList.Dequeue();
            }
        }

        /// <summary>
        /// Runs until stopped, adding _velocity times the interval to the shared amount and passing
        /// the same step to each counter, so counters and _currentAmount stay in step.
        /// </summary>
        public IEnumerator UpdateAnimation()
        {
            while (true)
            {
                double addAmount = _velocity * _animInterval;

                _currentAmount += addAmount;
                foreach (JackpotCounter counter in _counters)
                {
                    if (counter != null)
                    {
                        counter.AddToCounter(addAmount, _animInterval);
                    }
                }

                yield return new WaitForSeconds(_animInterval);
            }
        }
    }
}
