/*
 * Spawns copies of _prefab under this object with their local position, rotation and scale reset.
 * It spawns once in Awake or Start, or repeatedly from Update. In Update mode, it spawns bursts of
 * _burst copies _burstDelay apart, with a pause of _secondsBetweenSpawns after each burst. This
 * continues until _maxInstances is reached, unless _limitInstances is off.
 */
using System.Collections;
using FC;
using UnityEngine;
using Sirenix.OdinInspector;

public class instanciateNumTimes : MonoBehaviour
{
    public enum MethodOption
    {
        Awake,
        Start,
        Update
    }
    public Transform _prefab;
    public MethodOption _methodOption;
    
    /// <summary>
    /// Counts every Create call in every mode and is never reset.
    /// </summary>
    int _spawnedTimes;
    public bool _limitInstances = true;
    public int _maxInstances = 10;
    public float _secondsBetweenSpawns = 1f;
    public int _burst = 3;
    public float _burstDelay = .1f;
    bool _isReadyForSpawn = true;


    void Awake()
    {
        if (_methodOption == MethodOption.Awake)
        {
            Create();
        }
    }
    
    void Start()
    {
        if (_methodOption == MethodOption.Start)
        {
            Create();
        }
    }

    void OnEnable()
    {
        // Deactivating the object stops a running burst before it sets the flag back; this rearms
        // spawning when the object is enabled again.
        _isReadyForSpawn = true;
    }
    
    void Create()
    {
        if (_prefab != null)
        {
            Transform instance = Instantiate(_prefab);
            _spawnedTimes++;
            // Parented after Instantiate, then reset in local space, so each copy sits at this
            // object's origin and inherits its scale.
            instance.parent = transform;
            instance.localPosition = Vector3.zero;
            instance.localRotation = Quaternion.identity;
            instance.localScale = Vector3.one;
        }
        else
        {
            FC.Debug.LogError("Prefab is null.");
        }
    }
    
    void Update()
    {
        if (_methodOption == MethodOption.Update)
        {
            // The limit is checked only before a burst starts, so a burst can go past it: with a
            // maximum of 10 and a burst of 3, the count goes 3, 6, 9 and then 12.
            if (_spawnedTimes < _maxInstances || !_limitInstances)
            {
                if (_isReadyForSpawn)
                {
                    StartCoroutine(newInstance());
                }
            }
        }
    }

    IEnumerator newInstance()
    {
        _isReadyForSpawn = false;
        
        for (int i = 0; i < _burst; i++)
        {
            yield return new WaitForSeconds(_burstDelay);
            Create();
        }
        
        yield return new WaitForSeconds(_secondsBetweenSpawns);
        _isReadyForSpawn = true;
    }
}
