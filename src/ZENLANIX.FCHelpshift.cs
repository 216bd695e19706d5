/*
 * Destroys its own GameObject as soon as the component awakes.
 */
using System;
using JsonFx.Json;
using UnityEngine;
using String = System.String;

public class FCHelpshift : MonoBehaviour
{
	void Awake()
	{
		Destroy(gameObject);
	}
}
