/*
 * Replays a particle burst and, when ObjectToFade is set, briefly shows that object while a
 * coroutine fades its shared material's global opacity from 1 to 0 and enlarges it over 0.6
 * seconds, then hides it. Play restarts both effects. A fade that is still running is stopped and
 * its scale restored first, so repeated calls do not compound the growth.
 */
using UnityEngine;
using System.Collections;

public class AutospinFX : MonoBehaviour 
{
  public GameObject ObjectToFade;
  private ParticleSystem ps;
  private Material fadingMat;
  /// <summary>
  /// Shader property ID for _GlobalOpacity, looked up once in Awake and reused for every SetFloat.
  /// </summary>
  int _Opacity;
  private Coroutine fadeRoutine;
  private Vector3 fadeOriginalSize;
	
	// Use this for initialization
	void Start () 
  {
    ps = gameObject.GetComponent<ParticleSystem>();
    if (ObjectToFade != null)
      ObjectToFade.SetActive(false);
	}

  void Awake()
  {
    _Opacity = Shader.PropertyToID("_GlobalOpacity");

    if (ObjectToFade != null)
    {
      // A sharedMaterial is shared by every renderer that uses it, so the opacity changes made
      // here reach all of them.
      fadingMat = ObjectToFade.GetComponent<Renderer>().sharedMaterial;
    }
  }

  
	public void Play () 
  {
    ps.Clear(); //Cancel out any Old Animation
    ps.Play();  //Play it again Sam ^^

    if (ObjectToFade == null)
      return;
    
    if (fadeRoutine != null)
    {
      StopCoroutine(fadeRoutine);
      ObjectToFade.transform.localScale = fadeOriginalSize;
    }

    ObjectToFade.SetActive(true);
    fadingMat.SetFloat(_Opacity,1.0f);

    fadeRoutine = StartCoroutine(fading());

	}
  IEnumerator fading()
  {
    ZENLANIX.Debug.LogWarning("playing");
    float value = 1f;

    float fadingTime = .6f;
    Vector3 originalSize = ObjectToFade.transform.localScale;
    fadeOriginalSize = originalSize;

    for (float timer = 0; timer < fadingTime; timer += Time.deltaTime)
    {
      value = 1 - (timer / fadingTime);
      fadingMat.SetFloat(_Opacity, value);    
      // Scale grows by half the elapsed time. At timer 0.3 the object is 1.15 times its original
      // size, and it nears 1.3 by the end.
      ObjectToFade.transform.localScale = originalSize * (1+(timer/2));
      yield return null;
    }
    ObjectToFade.transform.localScale = originalSize;
    ObjectToFade.SetActive(false);
    ZENLANIX.Debug.LogWarning("active false");
    fadeRoutine = null;
    yield return null;
  }
} // AutospinFX
