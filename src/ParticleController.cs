/*
 * Plays a set of particle systems either continuously or in response to slot machine events, and
 * stops them on other events. Awake plays or stops each emitter according to _playOnAwake.
 * OnEnable and OnDisable add and remove handlers on SlotMachine.instance according to the flags.
 * Each play request starts WaitForDelayedtime, which clears _isReady and waits the two spawn times
 * added together. It then either spawns temporary copies of every emitter or restarts the
 * originals after an optional random delay. With _triggerContinuously set, Update starts a new
 * request whenever the last one has finished, so the effect repeats.
 */
using System;
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

public class ParticleController : MonoBehaviour
{
  
  public ParticleSystem[] particleEmissors;
  
  
  /// <summary>
  /// These flags are read in both OnEnable and OnDisable, so they must not change while the
  /// component is enabled, or the handlers removed will not match the ones added.
  /// </summary>
  public bool _triggerOnSpinStart;
  public bool _triggerOnPlayerWins;
  public bool _triggerOnFreeSpinStart;
  public bool _playOnAwake;
  
  public bool _stopOnSpinStop;
  public bool _stopOnFreeSpinStop;
	
	public bool _loop;
	
  public bool _triggerContinuously = true;
  public bool _InstantiateParticles = true;
  /// <summary>
  /// The two values are added, not randomised: with the defaults, each request waits 10 + 2 = 12
  /// seconds before playing.
  /// </summary>
  public float _secondsBetweenSpawns = 10f;
  public float _secondsBetweenSpawnsRandom = 2f;
  public bool _randomSpawnTimes = true;
  /// <summary>
  /// False while WaitForDelayedtime is running; Update only issues a new request while it is true,
  /// but event-driven requests do not check it.
  /// </summary>
  bool _isReady = true;

    
  void Awake()
  {
		for (int i = 0, n = particleEmissors.Length; i < n; i++)
		{
			if (particleEmissors[i] == null)
			{
				Debug.LogError("null particles - Sam");
				continue;
			}
				
			if (_playOnAwake)
			{
				particleEmissors[i].Play();				
			}
			else
			{
				particleEmissors[i].Stop();
			}
		}
  }

  
    void OnEnable()
    {
        if (_triggerOnSpinStart)
        {
            // SlotMachine.instance must exist by the time this component is enabled.
            SlotMachine.instance.OnSpinStart += PlayParticleSystems;            
        }

        if (_triggerOnPlayerWins)
        {
            SlotMachine.instance.OnPayout += PlayParticleSystems;
        }
        
        if (_triggerOnFreeSpinStart)
        {
            SlotMachine.instance.OnStartFreeSpins += PlayParticleSystems;
        }

        if (_stopOnSpinStop)
        {
            SlotMachine.instance.OnReelStop += StopParticleSystems;
        }
        
        if (_stopOnFreeSpinStop)
        {
            SlotMachine.instance.OnEndFreeSpins += StopParticleSystems;
        }

    }

    void OnDisable()
    {
        if (_triggerOnSpinStart)
        {            
            SlotMachine.instance.OnSpinStart  -= PlayParticleSystems;
        }

        if (_triggerOnPlayerWins)
        {           
            SlotMachine.instance.OnPayout  -= PlayParticleSystems;
        }
        
        if (_triggerOnFreeSpinStart)
        {
            SlotMachine.instance.OnStartFreeSpins  -= PlayParticleSystems;
        }
        
        
        if (_stopOnSpinStop)
        {
            SlotMachine.instance.OnReelStop -= StopParticleSystems;
        }
        
        if (_stopOnFreeSpinStop)
        {
            SlotMachine.instance.OnEndFreeSpins -= StopParticleSystems;
        }        

    }


    void Update()
    {

      if (_triggerContinuously && _isReady)
      {
				PlayParticleSystems();                
      }
    }

    /// <summary>
    /// These overloads only adapt the event signatures, and their argument is ignored.
    /// </summary>
    void PlayParticleSystems(int freeSpins)
    {
        PlayParticleSystems();
    }
    void PlayParticleSystems(double totalWin)
    {
        PlayParticleSystems();
    }
    void PlayParticleSystems()
    {
    // With _triggerOnPlayerWins set, every request plays only if the current spin paid out more
    // than zero, including requests from Update and spin start.
    if (_triggerOnPlayerWins)
    {
      if (SlotMachine.instance._model._currentSpinResultSummary._totalPayout > 0)
      {
        StartCoroutine(WaitForDelayedtime());
      }
      
    }
    else
    {
      StartCoroutine(WaitForDelayedtime());
    }
  }
    
    void StopParticleSystems(int freeSpins)
    {
        StopParticleSystems();
    }
    void StopParticleSystems(double totalWin)
    {
        StopParticleSystems();
    }
    void StopParticleSystems()
    {
			// Null entries are logged and skipped, so the remaining emitters still stop.
			for (int i = 0, n = particleEmissors.Length; i < n; i++)
			{
				if (particleEmissors[i] == null)
				{
					Debug.LogError("null particles - Sam");
					continue;
				}

				particleEmissors[i].Stop();
			}
    }
    
    void TriggerParticles()
    {
			for (int i = 0, n = particleEmissors.Length; i < n; i++)
			{
				// Each emitter gets its own coroutine, so their random delays run independently.
				StartCoroutine(triggerParticle(particleEmissors[i]));				
			}
    }

		IEnumerator DestroyParticleDelay(GameObject psGameObject, float secondsBeforeDestroy)
		{
			yield return new WaitForSeconds(secondsBeforeDestroy);
			Destroy(psGameObject);
		}
		
    IEnumerator WaitForDelayedtime()
    {
      _isReady = false;

      yield return new WaitForSeconds(_secondsBetweenSpawns + _secondsBetweenSpawnsRandom);

      // The object may have been destroyed during the wait; Unity's overloaded == reports
      // destroyed objects as null.
      if (this == null || gameObject == null)
      {
				yield break;
			}
			
      if (_InstantiateParticles)
      {
				for (int i = 0, n = particleEmissors.Length; i < n; i++)
				{
					// Copies are placed at this object's position with no rotation and no parent,
					// so they do not follow it.
					GameObject go = Instantiate (particleEmissors[i].gameObject, 
					                             gameObject.transform.position, Quaternion.identity);		
					
					// Each copy is destroyed after its source emitter's duration.
					StartCoroutine(DestroyParticleDelay(go, particleEmissors[i].duration));
					
					
					}			
				}
      else
      {
        TriggerParticles();
      }
      // Set as soon as the copies are spawned or the per-emitter coroutines are started, without
      // waiting for their random delays to finish.
      _isReady = true;
    }

    IEnumerator triggerParticle(ParticleSystem ps)
    {
	   if (ps == null)
		{
          yield break;
      }
      
		// _loop is applied to each emitter before it restarts.
		ps.loop = _loop;
		
		// The delay falls between 0 and 2 seconds and is drawn even when _randomSpawnTimes is off.
		float randomFloat = UnityEngine.Random.Range(0f, 2f);

        if (_randomSpawnTimes)
        {
            yield return new WaitForSeconds(randomFloat);
            
            //after waiting we need to check we still exist
            if (this == null || gameObject == null)
            {
              yield break;
            }
        }

        		
            
         // Clear removes live particles, so Play starts the emitter from empty.
         ps.Clear();
         ps.Play();

    }

}
