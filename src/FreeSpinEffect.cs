/*
 * Darkens the background and plays border particles for free spins, then fades out and destroys
 * itself. Start fades the sprite in, StopFreeSpinEffect fades it out, stops every particle system
 * and sets a flag, and Update destroys the object once the fade has finished.
 */
using UnityEngine;
using Holoville.HOTween;

public class FreeSpinEffect : MonoBehaviour
{
	public ParticleSystem _ovalParticles;
	public ParticleSystem _leftBorderParticles;
	public ParticleSystem _rightBorderParticles;
	public ParticleSystem _topBorderParticles;
	public ParticleSystem _bottomBorderParticles;
	public tk2dSprite _darkenBackgroundSprite;

	bool _effectOver = false;
	[HideInInspector]
	public Transform _t = null;

	void Awake()
	{
		_t=transform;
	}
	void Start()
	{
		HOTween.To(_darkenBackgroundSprite, 1, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 0.6f)).Ease(EaseType.EaseInQuad));
	}
	void Update()
	{
		if(_effectOver)
		{
			// Alpha reaches this threshold only once the 1.5 second fade-out tween has run its
			// course.
			if(_darkenBackgroundSprite.color.a <= 0.001)
			{
				Destroy(gameObject);
			}
		}
	}

	public void StopFreeSpinEffect()
	{
		HOTween.To(_darkenBackgroundSprite, 1.5f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 0f)).Ease(EaseType.EaseInQuad));

		_ovalParticles.Stop();
		_leftBorderParticles.Stop();
		_rightBorderParticles.Stop();
		_topBorderParticles.Stop();
		_bottomBorderParticles.Stop();

		_effectOver = true;
	}
}
