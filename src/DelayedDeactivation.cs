using UnityEngine;

public class DelayedDeactivation : MonoBehaviour
{
	public float _delay = 2f;
	private float _time = 0;

	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update()
	{
		_time += Time.deltaTime;
		if (_time >= _delay)
		{
			gameObject.SetActive(false);
		}
	}

	public void Trigger()
	{
		// Forces deactivation on the next Update instead of waiting out the delay.
		_time = _delay;
	}

	void OnEnable()
	{
		// Restarting the timer on enable gives every activation the full delay again.
		_time = 0;
	}
}
