/*
 * Sets the _EnableTrailHack shader integer to 1 or 0 on the trails object's shared material; does
 * nothing if no trails object was assigned.
 */
using UnityEngine;
using System;

public class SonicFXController : MonoBehaviour 
{
	public GameObject _GO_trails;
	
	
	
	private Material M_trails;
	
	
	
	private int _EnableTrailHack;
	
		
	void Awake () 
	{
		_EnableTrailHack = Shader.PropertyToID("_EnableTrailHack");
		
		if (_GO_trails != null)
		M_trails = _GO_trails.GetComponent<Renderer>().sharedMaterial;
	}
	
	
	
	public void SonicTrailGpuHack(bool state)
	{
		// Convert.ToInt32 turns true into 1 and false into 0.
		if (M_trails != null)				
		M_trails.SetInt(_EnableTrailHack, Convert.ToInt32(state));		
	}




}
