/*
 * Shows the objects that belong to one target state and hides the rest. Each instance adds itself
 * to CustomUILayout's shared list on Awake, starts in Lobby, and removes itself when destroyed.
 */
using System;
using UnityEngine;

public class CustomGameStateObjects : MonoBehaviour
{
	public enum TargetState
	{
		Lobby,
		SlotMachine
	}

	[Serializable]
	public class ObjectEntry
	{
		public TargetState _state;
		public GameObject _gameObject;
	}

	public ObjectEntry[] _objects;

	private void Awake()
	{
		CustomUILayout._customGameStateObjects.Add(this);
		SetState(TargetState.Lobby);
	}

	private void OnDestroy()
	{
		CustomUILayout._customGameStateObjects.Remove(this);
	}

	public void SetState(TargetState state)
	{
		for (int i = 0, amount = _objects.Length; i < amount; i++)
		{
			ObjectEntry entry = _objects[i];
			// Entries without an assigned object are skipped, not treated as errors.
			if (entry._gameObject != null)
			{
				if (entry._state == state)
				{
					entry._gameObject.SetActive(true);
				}
				else
				{
					entry._gameObject.SetActive(false);
				}
			}
		}
	}
}
