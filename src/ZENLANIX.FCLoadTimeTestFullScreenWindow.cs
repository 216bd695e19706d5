/*
 * Logs the frame count and real time around Awake and Start, during Update for the first 20
 * frames, and at the end of the frame Start ran in, to time how a full-screen window prefab loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FCLoadTimeTestFullScreenWindow : FullScreenWindow
{
	public int _i;

	public override void Awake()
	{
		ZENLANIX.Debug.Log("prefab AwakeStart: " + Time.frameCount + ", " + Time.realtimeSinceStartup);
		base.Awake();
		ZENLANIX.Debug.Log("prefab AwakeEnd: " + Time.frameCount + ", " + Time.realtimeSinceStartup);
	}
	
	public override void Start()
	{
		ZENLANIX.Debug.Log("prefab StartStart: " + Time.frameCount + ", " + Time.realtimeSinceStartup);
		base.Start();
		DoneLoading();
		StartCoroutine(EndOfFrame());
		ZENLANIX.Debug.Log("prefab StartEnd: " + Time.frameCount + ", " + Time.realtimeSinceStartup);
	}
	
	void Update()
	{
		if (Time.frameCount <= 20)
		{
			ZENLANIX.Debug.Log("prefab UpdateFrame#" + Time.frameCount + ": " + Time.realtimeSinceStartup);
		}
	}

	/// <summary>
	/// Waiting for end of frame logs the moment after that frame has rendered; _i tags which prefab
	/// instance wrote the line.
	/// </summary>
	IEnumerator EndOfFrame()
	{
		yield return new WaitForEndOfFrame();
		ZENLANIX.Debug.Log("prefab#" + _i + " EndOfFrame: " + Time.frameCount + ", " + Time.realtimeSinceStartup);
	}

}
