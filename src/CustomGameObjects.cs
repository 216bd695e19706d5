/*
 * At Awake, shows each listed object when its slotVacation or bbc flag matches the active game
 * setting, and hides it when neither matches.
 */
using System;
using UnityEngine;

public class CustomGameObjects : MonoBehaviour
{
	public ObjectEntry[] _objects;

	[Serializable]
	public class ObjectEntry
	{
		public Transform t;
		public bool slotVacation = true;
		public bool bbc = true;
	}

	private void Awake()
	{
		foreach (var entry in _objects)
		{
			bool show = false;
			if (entry.slotVacation && GameSettings.instance._isSlotsVacation)
			{
				show = true;
				entry.t.gameObject.SetActive(true);
			}

			if (entry.bbc && GameSettings.instance._isBbc)
			{
				show = true;
				entry.t.gameObject.SetActive(true);
			}

			if (!show)
			{
				entry.t.gameObject.SetActive(false);
			}
		}
	}
}
