/*
 * Prepares and animates a set of jackpot symbol sprites. Awake stores each symbol's local
 * position, hides it at zero scale and gives it its own copy of its material with the highlight
 * shader and mask; OnDestroy later destroys these copies. The parameter builders return HOTween
 * settings for scaling, spinning, pulling into the center and flying out. PlayFireworks alternates
 * left and right particle systems for a set time, and AnimateSymbolHighlight scrolls the shader's
 * offsets frame by frame. Play stores the done callback and starts PlayCor.
 */
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using System;
using System.Collections;
using UnityEngine;

public class JackpotEffect : MonoBehaviour
{
	public tk2dSprite[] _jackpotSymbols;

	public float _startTweenDelay;

	public float _rotationAngles;

	public float _startScaleTime;

	public float _startRotationTime;

	public float _jackpotSymbolHighlightTime;

	public float _pullIntoCenterTime;

	public bool _displayJackpotSymbolsAtEnd;

	public float _explosionTime;

	public ParticleSystem[] _leftFireworks;

	public ParticleSystem[] _rightFireworks;

	public ParticleSystem _explosionEffect;

	public bool _playOnStart;

	public Shader _shader;

	public Texture _mask;

	public AnimationCurve _tripleTextFlyInCurve;

	public float _tripleTextFlyInTime;

	public float _tripleTextFlyOutTime;

	public float _tripleTextShowTime;

	public float _sinWaveAnimateDistance;

	public ParticleSystem[] _jackpotStarburstParticles;

	protected Vector3[] _originalPositions;

	protected Vector3 _originalTripleTextPosition;

	protected Action _doneCb;

	public bool _animateSymbolHighlights = true;

	protected Material[] _symbolHighlightsMats;

	private void Awake()
	{
		this._originalPositions = new Vector3[this._jackpotSymbols.Length];
		for (int i = 0; i < this._originalPositions.Length; i++)
		{
			this._originalPositions[i] = this._jackpotSymbols[i].transform.localPosition;
		}
		for (int j = 0; j < this._jackpotSymbols.Length; j++)
		{
			this._jackpotSymbols[j].transform.localScale = Vector3.zero;
		}
		int symbolCount = this._jackpotSymbols.Length;
		this._symbolHighlightsMats = new Material[symbolCount];
		for (int k = 0; k < symbolCount; k++)
		{
			Renderer symbolRenderer = this._jackpotSymbols[k].GetComponent<Renderer>();
			// Each symbol gets a new material built from its shared one, so shader and mask
			// changes affect only that symbol. Runtime materials are not freed with the renderer,
			// hence the cleanup in OnDestroy.
			Material material = new Material(symbolRenderer.sharedMaterial);
			material.hideFlags = HideFlags.DontSave;
			material.shader = this._shader;
			material.SetTexture("_MaskTex", this._mask);
			this._symbolHighlightsMats[k] = material;
			symbolRenderer.sharedMaterial = this._symbolHighlightsMats[k];
			this._jackpotSymbols[k].SetUv2 = true;
		}
	}

	private void Start()
	{
		if (this._playOnStart)
		{
			base.StartCoroutine(this.PlayCor(1f, "Blah blah", "Test", "123,456,789"));
		}
	}

	private TweenParms GetExplosionMovementParams(Vector3 endPos)
	{
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("localPosition", endPos);
		tweenParms.Prop("localScale", new Vector3(1f, 1f, 1f));
		// Random spin of 360 to 1000 degrees; Beyond360 keeps the tween from wrapping it to a
		// shorter angle, so each symbol makes at least one full turn.
		PlugQuaternion plugQuaternion = new PlugQuaternion(new Vector3(0f, 0f, UnityEngine.Random.Range(360f, 1000f)));
		plugQuaternion.Beyond360(true);
		tweenParms.Prop("rotation", plugQuaternion);
		tweenParms.Ease(EaseType.Linear);
		return tweenParms;
	}

	private TweenParms GetMoveToCenterParams(float rotationAngle)
	{
		TweenParms tweenParms = new TweenParms();
		// The center target is the current position of symbol index 1, so at least two symbols are
		// needed.
		Vector3 localPosition = this._jackpotSymbols[1].transform.localPosition;
		tweenParms.Prop("localPosition", localPosition);
		tweenParms.Prop("localScale", new Vector3(0.5f, 0.5f, 1f));
		PlugQuaternion plugQuaternion = new PlugQuaternion(new Vector3(0f, 0f, rotationAngle));
		tweenParms.Prop("rotation", plugQuaternion);
		tweenParms.Ease(EaseType.EaseOutQuart);
		return tweenParms;
	}

	private TweenParms GetScaleParams(float delay = 0f)
	{
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("localScale", new Vector3(1f, 1f, 1f));
		tweenParms.Ease(EaseType.EaseOutQuad);
		if (delay > 0f)
		{
			tweenParms.Delay(delay);
		}
		return tweenParms;
	}

	private TweenParms GetRotationParams(float delay = 0f)
	{
		TweenParms tweenParms = new TweenParms();
		PlugQuaternion plugQuaternion = new PlugQuaternion(new Vector3(0f, 0f, this._rotationAngles));
		plugQuaternion.Beyond360(true);
		tweenParms.Prop("rotation", plugQuaternion);
		tweenParms.Ease(EaseType.EaseOutCubic);
		if (delay > 0f)
		{
			tweenParms.Delay(delay);
		}
		return tweenParms;
	}

	public void Play(float delay, string firstText, string winnerName, string winningsAmount, Action doneCb)
	{
		this._doneCb = doneCb;
		base.StartCoroutine(this.PlayCor(delay, firstText, winnerName, winningsAmount));
	}

	private IEnumerator PlayFireworks(float time, float timeBetweenFireworks = 0.25f)
	{
		float endTime = Time.time + time;
		// Plays the left and right systems with the same index in turn, waiting
		// timeBetweenFireworks after each and stopping as soon as the time is up; 2 s at 0.25 s
		// gives about eight plays. _rightFireworks must be at least as long as _leftFireworks.
		while (Time.time < endTime)
		{
			for (int j = 0; j < this._leftFireworks.Length; j++)
			{
				this._leftFireworks[j].Play();
				yield return new WaitForSeconds(timeBetweenFireworks);
				if (Time.time >= endTime)
				{
					yield break;
				}
				this._rightFireworks[j].Play();
				yield return new WaitForSeconds(timeBetweenFireworks);
				if (Time.time >= endTime)
				{
					yield break;
				}
			}
		}
		yield break;
	}

	private IEnumerator PlayCor(float delay, string firstText, string winnerName, string winningsAmount)
	{
		yield return new WaitForSeconds(delay - 0.2f);
		yield break;
	}

	protected IEnumerator AnimateSymbolHighlight(Material mat, float offset, bool animateColorScroll = true, float scrollModifier = -0.6f)
	{
		// Setting the flag here means a single assignment of false stops every running highlight
		// loop, and starting a new one re-enables it.
		this._animateSymbolHighlights = true;
		float x = 0.6f + offset;
		float colorScrollT = 0f;
		mat.SetFloat("_ColorScroll", colorScrollT);
		while (this._animateSymbolHighlights)
		{
			colorScrollT += Time.deltaTime;
			mat.SetFloat("_ScrollU", x);
			if (animateColorScroll)
			{
				mat.SetFloat("_ColorScroll", colorScrollT);
			}
			// The U offset starts at 0.6 plus offset and moves by scrollModifier per second: with
			// the default -0.6 and offset 0 it reaches 0 after one second.
			x += Time.deltaTime * scrollModifier;
			yield return 0;
		}
		yield break;
	}

	private void OnDestroy()
	{
		// Destroys the material copies made in Awake and nulls their slots, so a second pass skips
		// them.
		if (this._symbolHighlightsMats != null)
		{
			int i = 0;
			int matCount = this._symbolHighlightsMats.Length;
			while (i < matCount)
			{
				if (this._symbolHighlightsMats[i] != null)
				{
					UnityEngine.Object.Destroy(this._symbolHighlightsMats[i]);
					this._symbolHighlightsMats[i] = null;
				}
				i++;
			}
		}
	}
}
