/*
 * Shows progress as a count of active objects from an array: the first N are on and the rest are
 * off. Counts are added either at once or one by one in a coroutine after a delay, with a tick
 * sound at each step.
 */
using System.Collections;
using UnityEngine;

public sealed class ProgressBarWithGameObjects : MonoBehaviour
{
	public float _delay;

	public float _easeTime = 0.5f;

	public GameObject[] _parts;

	public FCSoundClip[] _tickSounds;

	private int _partsCnt;

	public int _activatedObjects { get; private set; }

	private void Awake()
	{
		_partsCnt = _parts.Length;
		for (int i = 0; i < _partsCnt; i++)
		{
			_parts[i].SetActive(false);
		}
	}

	public bool IsFull()
	{
		return _activatedObjects >= _partsCnt;
	}

	public GameObject GetNextObjectToFill(int mod)
	{
		// The index is clamped to the last part: with 5 parts, 3 active and mod 4, min(4, 7) gives
		// index 4.
		int partIndex = Mathf.Min(_partsCnt - 1, _activatedObjects + mod);
		return _parts[partIndex];
	}

	public void UpdateViewInstant(int cnt, bool playSounds, bool reset)
	{
		if (reset)
		{
			_activatedObjects = 0;
		}
		// The count isn't capped at the part count; SyncView simply shows every part once the
		// count exceeds them.
		_activatedObjects += cnt;
		SyncView();
		FC.Debug.Log("ProgressBarWithGOs.UpdateViewInstant: new objects=" + cnt + ", _activatedObjects=" + _activatedObjects);
		if (playSounds)
		{
			AudioPlayer.instance.PlaySoundEffect(_tickSounds[_activatedObjects % _tickSounds.Length]);
		}
	}

	public void UpdateViewAnimated(int cnt, float overrideDelay)
	{
		int count = cnt;
		if (count > 0)
		{
			float timePerObject = _easeTime;
			// A zero or negative override falls back to the inspector delay.
			StartCoroutine(AnimateViewCor(count, timePerObject, (overrideDelay <= 0f) ? _delay : overrideDelay));
		}
	}

	private IEnumerator AnimateViewCor(int totalObjects, float timePerObject, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		for (int i = 0; i < totalObjects; i++)
		{
			_activatedObjects++;
			SyncView();
			AudioPlayer.instance.PlaySoundEffect(_tickSounds[i % _tickSounds.Length]);
			// No wait follows the last object, so the coroutine ends right after the final tick.
			if (i + 1 < totalObjects)
			{
				yield return new WaitForSeconds(timePerObject);
			}
		}
	}

	private void SyncView()
	{
		for (int i = 0; i < _parts.Length; i++)
		{
			_parts[i].SetActive(i < _activatedObjects);
		}
	}

	public override string ToString()
	{
		return _activatedObjects.ToString("N0") + "/" + _partsCnt.ToString("N0");
	}
}
