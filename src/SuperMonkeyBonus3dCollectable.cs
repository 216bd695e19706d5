/*
 * When a ball touches the pickup, it gives points to that ball or marks them as team points. It
 * then plays a collect sound that is throttled across all pickups, spawns an effect and speeds up
 * its spin. It then either hands itself to the `OnCollect` handler or shrinks and destroys itself.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class SuperMonkeyBonus3dCollectable : MonoBehaviour
{
	public double _points;
	public bool _giveToAll;
	public float _scaleDownAnimTime;
	public FCSoundClip _onCollect;
	public GameObject _onCollectFx;
	public GameObject _flyFx;

	public Action<SuperMonkeyBonus3dCollectable> OnCollect;

	/// <summary>
	/// Shared by all pickups, so the sound plays at most once every 7 frames when several are
	/// collected together.
	/// </summary>
	private static float _lastSfxFrame = 0;

	private void OnTriggerEnter(Collider other)
	{
		SuperMonkeyBonus3dBall ball = other.gameObject.GetComponent<SuperMonkeyBonus3dBall>();
		if (ball != null)
		{
			ball.AddPoints(_points, _giveToAll);

			if (AudioPlayer.CanPlay(_onCollect) && _lastSfxFrame + 6 < Time.frameCount)
			{
				_lastSfxFrame = Time.frameCount;
				AudioPlayer.instance.PlaySoundEffect(_onCollect);
			}

			var go = Instantiate(_onCollectFx, transform.position, _onCollectFx.transform.rotation);

			var ar = GetComponent<AutoRotate>();
			// Triples the spin rate over 0.5 seconds; the object needs an `AutoRotate` component.
			DOTween.To(() => ar._rotation, r => ar._rotation = r, ar._rotation * 3, 0.5f);

			// When a handler is set, it takes over the object's lifetime and no shrink or destroy
			// is run here.
			if (OnCollect != null) OnCollect(this);
			else
			{
				transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), _scaleDownAnimTime).OnComplete(() =>
				{
					Destroy(gameObject);
				});
			}
		}
	}

	public void StartFly()
	{
		if (_flyFx != null)
		{
			_flyFx.SetActive(true);
		}
	}
}
