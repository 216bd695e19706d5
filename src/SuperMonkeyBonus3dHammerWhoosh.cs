/*
 * Plays one random whoosh the first time a ball enters the trigger. `Disable` marks it as already
 * triggered, which keeps hammers marked to kill silent.
 */
using UnityEngine;

public class SuperMonkeyBonus3dHammerWhoosh : MonoBehaviour
{
	public FCSoundClip[] _sfx;

	private bool _triggered;

	public void Disable()
	{
		_triggered = true;
	}

	void OnTriggerEnter(Collider col)
	{
		if (_triggered) return;

		SuperMonkeyBonus3dBall ball = col.GetComponent<SuperMonkeyBonus3dBall>();
		if (ball != null)
		{
			_triggered = true;
			AudioPlayer.instance.PlaySoundEffect(_sfx[UnityEngine.Random.Range(0, _sfx.Length)]);
		}
	}
}
