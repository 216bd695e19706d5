/*
 * Scrolls sprites as an endless row, in edit mode too. Awake measures widths and places sprites
 * from _startX toward lower x with random padding, heights and speeds. Update moves each sprite by
 * its speed, then moves the lowest-x sprite (_farSprite) past the highest-x one (_nearSprite) once
 * it reaches _endX.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SmbScrollingClouds : MonoBehaviour 
{
	public	Transform[]		_scrollingSprites;
	public	float			_startX;
	public	float			_endX;

	public	FloatRange		_padding;
	public	FloatRange		_posY;
	public	FloatRange		_speed;

	public	int				_n;				// Number of sprites to work with.
	public	float[]			_scrollingSpriteWidths;
	public	float[]			_speeds;
	public	int				_nearSprite;
	public	int				_farSprite;

	//=====================================================================//
	
	void Awake () 
	{
		// Each entry of _scrollingSprites needs a SpriteRenderer, whose bounds width sets spacing;
		// Update needs at least one sprite.
		_n = _scrollingSprites.Length;
		_scrollingSpriteWidths = new float[_n];
		_speeds = new float[_n];
		for (int i = 0; i < _n; i++)
		{
			Transform t = _scrollingSprites[i];
			SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
			_scrollingSpriteWidths[i] = sr.bounds.size.x;
			_speeds[i] = _speed.GetRandomValue();
		}

		float x = _startX;
		for (int i = 0; i < _n; i++)
		{
			x += _padding.GetRandomValue() * -1.0f;
			_scrollingSprites[i].localPosition = new Vector3(x, _posY.GetRandomValue(), 0.0f);
			_speeds[i] = _speed.GetRandomValue();

			x += _scrollingSpriteWidths[i] * -1.0f;
		}

		_nearSprite = 0;
		_farSprite = _n - 1;
	}
	
	//=====================================================================//
	
	void Update () 
	{
		for (int i = 0; i < _n; i++)
		{
			_scrollingSprites[i].Translate(Time.deltaTime * _speeds[i], 0, 0 );
		}

		if (_scrollingSprites[_farSprite].localPosition.x <= _endX)
		{
			// Example: near sprite at x 4, padding 1, far width 3 gives 8; with _startX 6 the
			// floor 6 + 3 raises it to 9.
			float x = _scrollingSprites[_nearSprite].localPosition.x + _padding.GetRandomValue() + _scrollingSpriteWidths[_farSprite];
			
			// For case when the widths are hugely varying across the sprite set.
			if(x < _startX + _scrollingSpriteWidths[_farSprite])
				x = _startX + _scrollingSpriteWidths[_farSprite];
			
			_scrollingSprites[_farSprite].localPosition = new Vector3(x, _posY.GetRandomValue(), 0.0f);
			_speeds[_farSprite] = _speed.GetRandomValue();

			_nearSprite = _farSprite;
			
			// The index walks down and wraps: with three sprites _farSprite goes 2, 1, 0, 2.
			_farSprite--;
			if (_farSprite < 0)
				_farSprite = _n - 1;
		}
	}	
}
