/*
 * Shows a glint sprite at randomly chosen transforms in a loop. Glint picks a location and grows
 * the object from zero with a HOTween tween. Update keeps the object on that location and spins it
 * by a curve, and the object shrinks after a delay. When the shrink ends, GlintComplete picks a
 * random wait between the interval bounds, and once it has elapsed Update calls Glint again with
 * the stored locations and scale.
 */
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

public class GlintEffect : MonoBehaviour
{
	public tk2dSprite _glint;

	public AnimationCurve _rotationCurve;

	public float _rotationSpeed;

	public float _rotationTime;

	public float _growTime;

	public float _shrinkTime;

	public float _minGlintInterval;

	public float _maxGlintInterval;

	private float _scale = 1f;

	private Transform[] _locations;

	private Transform _currentLocation;

	private int _previousLocation;

	private bool _updating;

	private bool _rotating;

	private float _elapsedTime;

	private float _currentGlintInterval;

	private void Start()
	{
	}

	private void Update()
	{
		if (this._updating)
		{
			base.transform.position = this._currentLocation.position;
			if (this._rotating)
			{
				this._elapsedTime += Time.deltaTime;
				// The curve is sampled over grow plus rotation time; with 0.5 s grow and 1 s
				// rotation, t is 0.5 after 0.75 s.
				float t = this._elapsedTime / (this._rotationTime + this._growTime);
				base.transform.Rotate(0f, 0f, this._rotationSpeed * Time.deltaTime * this._rotationCurve.Evaluate(t));
			}
		}
		else
		{
			this._elapsedTime += Time.deltaTime;
			if (this._elapsedTime > this._currentGlintInterval)
			{
				this.Glint(null, 0f);
			}
		}
	}

	public void Stop()
	{
		this._elapsedTime = 0f;
		this._updating = false;
		base.gameObject.SetActive(false);
	}

	public void Glint(Transform[] locations = null, float scale = 0f)
	{
		base.gameObject.SetActive(true);
		// A scale of zero or null locations keeps the stored value, which is how the automatic
		// repeat from Update reuses them.
		if (scale > 0f)
		{
			this._scale = scale;
		}
		if (locations != null)
		{
			this._locations = locations;
		}
		if (this._locations == null)
		{
			return;
		}
		this._updating = true;
		this._rotating = true;
		this._elapsedTime = 0f;
		int j;
		// Rerolls while the pick matches the previous index and more than one location exists. As
		// _previousLocation starts at 0, the first glint never uses index 0 unless it is the only
		// one.
		for (j = UnityEngine.Random.Range(0, this._locations.Length); j == this._previousLocation && this._locations.Length > 1; j = UnityEngine.Random.Range(0, this._locations.Length))
		{
		}
		this._previousLocation = j;
		this._currentLocation = this._locations[j];
		base.gameObject.SetActive(true);
		base.transform.localScale = Vector3.zero;
		HOTween.To(base.transform, this._growTime, new TweenParms().Prop("localScale", new Vector3(this._scale, this._scale, 1f)).Ease(EaseType.Linear).OnComplete(new TweenDelegate.TweenCallbackWParms(this.GrowComplete), new object[0]));
		// The shrink is delayed by grow plus rotation time, so a whole glint lasts grow + rotation
		// + shrink seconds.
		HOTween.To(base.transform, this._shrinkTime, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.Linear).Delay(this._rotationTime + this._growTime).OnComplete(new TweenDelegate.TweenCallbackWParms(this.GlintComplete), new object[0]));
	}

	private void GrowComplete(TweenEvent p_callbackData)
	{
		this._rotating = true;
	}

	private void GlintComplete(TweenEvent p_callbackData)
	{
		this._updating = false;
		this._rotating = false;
		this._elapsedTime = 0f;
		this._currentGlintInterval = UnityEngine.Random.Range(this._minGlintInterval, this._maxGlintInterval);
	}
}
