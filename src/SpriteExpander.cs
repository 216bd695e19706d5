/*
 * Stretches background sprites to the tk2d camera's screen width once, on Start. Sliced and tiled
 * sprites get a width of the rounded screen width plus 40; unless _centered, a width of 1024 or
 * more also moves the sprite left by half the excess over 1024, e.g. a 1200 screen gives width
 * 1240 and x = round((1024 − 1240) / 2) = −108. A regular sprite goes to
 * ThemeBackgroundExpander.Expand, which scales it instead.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteExpander : MonoBehaviour
{
    public tk2dSlicedSprite _slicedSprite;
    public tk2dTiledSprite _tiledSprite;
    public tk2dSprite _regularSprite;
    
    public bool _centered;
    /// <summary>
    /// Only used for _regularSprite; decides whether the vertical scale follows the horizontal one.
    /// </summary>
    public bool _preserveAspectRatio = true;
    
    private void Start()
    {
        if (_slicedSprite != null)
        {
            var dimensions = _slicedSprite.dimensions;
            dimensions.x = Mathf.Round(tk2dCamera.Instance.ScreenExtents.width) + 40;
            _slicedSprite.dimensions = dimensions;
            
            if (!_centered)
            {
                if (dimensions.x >= 1024)
                {
                    var localPosition = _slicedSprite.transform.localPosition;
                    localPosition.x = Mathf.Round( (1024 - dimensions.x )/ 2 );
                    _slicedSprite.transform.localPosition = localPosition;
                }
            }
        }
        
        if (_tiledSprite != null)
        {
            var dimensions = _tiledSprite.dimensions;
            dimensions.x = Mathf.Round(tk2dCamera.Instance.ScreenExtents.width) + 40;
            _tiledSprite.dimensions = dimensions;
            
            if (!_centered)
            {
                if (dimensions.x >= 1024)
                {
                    var localPosition = _tiledSprite.transform.localPosition;
                    localPosition.x = Mathf.Round( (1024 - dimensions.x )/ 2 );
                    _tiledSprite.transform.localPosition = localPosition;
                }
            }
        }
        
        if (_regularSprite != null)
        {
            ThemeBackgroundExpander.Expand(_regularSprite, _preserveAspectRatio);
        }
    }
}
