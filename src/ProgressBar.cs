/*
 * Sizes a bar linearly between _minSize and _maxSize for a value from 0 to 1. It changes either a
 * sliced sprite's width or, for the 3D version, a transform's X scale.
 */
using UnityEngine;

public class ProgressBar : ProgressBarControlBase 
{
	public Transform			_barT;
	public tk2dSlicedSprite		_bar;

	public float				_minSize;
	public float				_maxSize;

	private float				_barSize;
	
	public void Init()
	{
		if( _bar != null )
		{
			_barSize = _bar.dimensions.x;	
		}

		// 3d version uses different static object scale technique 
		if( _barT != null )
		{
			// When both are set, the transform's scale wins because it is read last.
			_barSize = _barT.localScale.x;
		}
		
		// The serialized _maxSize is always replaced by the measured full size.
		_maxSize = _barSize;
	}

    public override void SetValueRange(float minVal, float maxVal)
    {
    }

	public override void SetValue(float percent, bool immediate = false, float overrideDelay = 0f)
	{
		// A zero _maxSize triggers Init, so the first call measures the bar's current size as
		// full.
		if ( _maxSize == 0 ) Init();
		
		// Mathf.Lerp clamps percent to the 0 to 1 range; with min 10, max 200 and 0.5 the size is
		// 105.
		float newBarSize = Mathf.Lerp(_minSize, _maxSize, percent);
		
		if( _bar != null )
		{
			_bar.dimensions = new Vector2( newBarSize, _bar.dimensions.y );
			_bar.transform.localScale = new Vector3( 1, 1, 1 );
		}

		if( _barT != null )
		{
			Vector3 barScale = new Vector3( newBarSize, _barT.localScale.y, _barT.localScale.z );
			_barT.localScale = barScale;
		}
	}
}
