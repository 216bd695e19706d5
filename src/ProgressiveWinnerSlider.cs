/*
 * Slides a winner banner down into view and then plays the jackpot announcement; calling it again
 * while shown slides it back up and deactivates it. Start builds two rows of lights for the light
 * controller, then raises the banner by SLIDE_OFFSET and hides it, so SlideIn must not run before
 * Start.
 */
using UnityEngine;
using Holoville.HOTween;

public class ProgressiveWinnerSlider : MonoBehaviour
{
	private const float SLIDE_OFFSET = 250;

	public CasinoLight  _lightPrefab;

	public Transform _topLightLocation;
	public Transform _bottomLightLocation;
	public float _lightSpacing;
	public int _numLightsPerRow;

	public LightController _lightController;
	public JackpotEffect 	_jackpotEffect;

	/// <summary>
	/// _animating blocks overlapping tweens; _shown records which end of the slide the banner is
	/// at.
	/// </summary>
	private bool _shown;
	private bool _animating;

	private CasinoLight[] _lights;

	private void Start()
	{
		_animating = false;
		_shown = false;

		CreateLights();

		transform.Translate(0f, SLIDE_OFFSET, 0f, Space.Self);
		gameObject.SetActive(false);
	}

	private void CreateLights()
	{
		_lights = new CasinoLight[_numLightsPerRow * 2];

		float width = _lightPrefab._off.GetBounds().size.x;

		for (int i = 0; i < _numLightsPerRow; i++)
		{
			_lights[i] = Instantiate(_lightPrefab);
			_lights[i].gameObject.SetActive(true);
			_lights[i].transform.position = _topLightLocation.transform.position;
			_lights[i].transform.parent = _topLightLocation.transform;
			// Each light sits (width + spacing) times its index right of the row anchor, e.g.
			// width 20, spacing 5, third light at 50.
			_lights[i].transform.Translate((width + _lightSpacing) * i, 0, 0);
		}

		for (int i = _numLightsPerRow; i < _numLightsPerRow * 2; i++)
		{
			_lights[i] = Instantiate(_lightPrefab);
			_lights[i].gameObject.SetActive(true);
			_lights[i].transform.position = _bottomLightLocation.transform.position;
			_lights[i].transform.parent = _bottomLightLocation.transform;
			int index = i - _numLightsPerRow;
			_lights[i].transform.Translate((width + _lightSpacing) * index, 0, 0);
		}

		//have to do the following after you instantiate the lights
		_lightController.Reset();
		_lightController.AddLights(_lights);
		_lightController.InitializeLightEffectsTournamentSlot(false);
		_lightController.StartEffects();
	}

	public void SlideIn(string winnerName, string winnerAmount, System.Action doneCb)
	{
		if ( _animating )
			return;

		// When already shown, this call toggles the banner out instead, and the winner data and
		// doneCb are dropped.
		if ( _shown == true )
		{
			SlideOut();
			return;
		}

		_animating = true;
		gameObject.SetActive(true);

		Vector3 pos = transform.localPosition;
		pos.y -= SLIDE_OFFSET;

		HOTween.To( transform, 0.4f, new TweenParms()
			.Prop("localPosition", pos)
			.Ease(EaseType.EaseOutQuad)
			.OnComplete(() => 
			{
				_animating = false;
				_shown = true;

				//winner is announced now
				_jackpotEffect.Play(0.7f, "New Winner!", winnerName, winnerAmount, doneCb);
			}));
	}

	public void SlideOut()
	{
		if ( _animating || _shown == false )
			return;

		_animating = true;

		Vector3 pos = transform.localPosition;
		pos.y += SLIDE_OFFSET;

		HOTween.To( transform, 0.4f, new TweenParms()
			.Prop("localPosition", pos)
			.Ease(EaseType.EaseOutQuad)
			.OnComplete(() => 
			{
				_animating = false;
				_shown = false;

				//hide it again!
				gameObject.SetActive(false);
			}));
	}
}
