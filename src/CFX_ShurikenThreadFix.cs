/*
 * On enable, turns off emission on every child particle system, then re-enables and restarts them
 * all one frame later.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour
{
	private ParticleSystem[] systems;

	void OnEnable()
	{
		systems = GetComponentsInChildren<ParticleSystem> ();
		foreach (ParticleSystem ps in systems)
			ps.enableEmission = false;
		StartCoroutine ("WaitFrame");
	}
	
	IEnumerator WaitFrame() {
		yield return null;
		foreach (ParticleSystem ps in systems)
		{
			ps.enableEmission = true;
			ps.Play(true);
		}
	}
}
