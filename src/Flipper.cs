/*
 * Accumulates elapsed time each frame and emits 10 flipper particles on every collision. The timer
 * is reset to zero only when at least MIN_DELAY (0.07 s) has passed.
 */
using ZENLANIX;
using UnityEngine;

public class Flipper : MonoBehaviour
{
  private const float MIN_DELAY = 0.07f;
  public UnityEngine.ParticleSystem _flipperParticles;

  float _soundTimer;
    
    // Use this for initialization
    void Start()
    {
    
    }

    void Update()
    {
        _soundTimer += Time.deltaTime;
    }
    
   void OnCollisionEnter()
    {
        if(_soundTimer >= MIN_DELAY)
        {
            _soundTimer = 0;
        }
         
        _flipperParticles.Emit(10);
      
    }    
}
