/*
 * When ReelsDamage is called, flashes the reels' additive tint in a short, decaying white pulse.
 * It writes to the shared material, so every renderer using that material flashes together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReelsFXController : MonoBehaviour 
{
	public Renderer _Reels;
	
	private Material M_Reels;
	
	private int _ReelsAdditiveTintID;
	
		
	void Awake () 
	{
		_ReelsAdditiveTintID = Shader.PropertyToID("_Tint");

		
		if (_Reels != null)
		{
				M_Reels = _Reels.sharedMaterial;
		}
	}
	
	
	
	
	public RunnerPrefabController _runnerPrefabController;

	public void ReelsDamage()
	{
		StartCoroutine(ReelHitWhite());
	}
	
	
	IEnumerator ReelHitWhite()
		{	
		
		if (M_Reels == null)
		{yield break;}
				
		Color originalColor = 	Color.black;
		
		float x = 0.0f;	
			
		do 
			{
				// intensity = |sin(30x) × (0.3 − x)|, which starts at 0, wobbles below 0.3 and
				// shrinks to 0 as x nears 0.3; since x grows by 0.6 per second, the pulse lasts
				// about 0.5 s.
				float intensity = Mathf.Abs (Mathf.Sin(10f * x * 3f) * (0.3f - x));
				Color destColor = Color.Lerp(originalColor, Color.white, intensity);
		
		
		
		
				M_Reels.SetColor(_ReelsAdditiveTintID, new Color(intensity,intensity,intensity));
		
				yield return null;
				x += Time.deltaTime*0.6f;
		
				
		
			} while (x < 0.3f);
		
	
		
			// Black restores the additive tint to no change.
			M_Reels.SetColor(_ReelsAdditiveTintID, originalColor);
		
		
			yield return null;
	}




}
