using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts time in Update and, once _delay is reached, calls DoDestroy and destroys every object in
/// _objects. Trigger makes this happen on the next Update. Subclasses override DoDestroy to change
/// how this object goes away.
/// </summary>
public class DelayedDestruction : MonoBehaviour
{
	public bool _destroyIfDisabled;
	public float _delay = 2f;
	private float _time = 0;
	
	public List<GameObject> _objects = new List<GameObject>();

	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update()
	{
		_time += Time.deltaTime;
		if (_time >= _delay)
		{
			DoDestroy();
			foreach (GameObject obj in _objects)
			{
				Destroy(obj);
			}
		}
	}

	public void Trigger()
	{
		// Setting the timer to _delay makes the check in the next Update succeed.
		_time = _delay;
	}
	
	void OnDisable()
	{
		// When _destroyIfDisabled is set, disabling the object destroys it and the listed objects
		// immediately, without waiting for the timer.
		if (_destroyIfDisabled)
		{
			Destroy(gameObject);
			foreach (GameObject obj in _objects)
			{
				Destroy(obj);
			}
		}
	}


	protected virtual void DoDestroy()
	{
		Destroy(gameObject);
	}
}
