/*
 * Debug button labelled "1" that spawns reelEffect at position.
 */
using UnityEngine;
using FC;

public class EffectManager : MonoBehaviour
{
	public GameObject reelEffect;
	public Vector3 position = Vector3.zero;

	void OnGUI() 
	{
		if (GUI.Button(new Rect(100, 100, 100, 50), "1"))
		{
			Instantiate(reelEffect, position, Quaternion.identity);
		}
	}
}
