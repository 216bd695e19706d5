/*
 * Repeatedly fades the alpha of a set of objects' materials. Awake caches each object's material
 * and starting colour. Update starts the fade coroutine whenever the ready flag is set. The
 * coroutine clears the flag, waits, fades the materials one after another, then sets the flag
 * again so the cycle restarts.
 */
using UnityEngine;
using System.Collections;

public class MaterialFX : MonoBehaviour 
{
	[Header("Fade")]public GameObject[] _GameObjects;
	int _ColorID;
	Color[] originalColor;
	Material[] _materials;
	public float _fadeDelayStartingTime = 1;
	public float _fadeDuration = 1;
	bool _isReady = true;

	void Awake() 
	{
		_ColorID = Shader.PropertyToID ("_Color");
		_materials = new Material[_GameObjects.Length];
		originalColor = new Color[_GameObjects.Length];
		for (int i = 0; i < _GameObjects.Length; i++)
		{
			_materials[i] = _GameObjects[i].GetComponent<Renderer>().material;
			originalColor[i] = _materials[i].GetColor(_ColorID);
		}
	}

	// Use this for initialization
	void Start () 
	{
		_isReady = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (_isReady)
		{
			StartCoroutine(FadeMaterial());
		}
	}

	
	IEnumerator FadeMaterial()
	{
		_isReady = false;
		yield return new WaitForSeconds(_fadeDelayStartingTime);
		
		for(int i = 0; i < _materials.Length; i++)
		{
			// With alpha 1 and a 1-second duration the step is 1/30, so a material fades over
			// about 30 frames; alpha 0 skips the loop.
			float steps = originalColor[i].a / (_fadeDuration * 30);
			for (float t = 0; t < originalColor[i].a; t += steps) 
			{	
				float fadeValue = Mathf.SmoothStep(originalColor[i].a, 0, t);
				_materials[i].SetColor(_ColorID, new Color(originalColor[i].r, originalColor[i].g, originalColor[i].b, fadeValue));
				yield return null;
			}	
		}
		
		_isReady = true;
		
		yield return null;
	}
}
