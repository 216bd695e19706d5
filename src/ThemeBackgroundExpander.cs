/*
 * Scales a tk2dSprite so its sprite bounds span the tk2d camera's screen width, and its height too
 * when preserving aspect. It only enlarges: bounds 800 wide on a 1200-wide screen give a scale of
 * 1.5. Each sprite is handled once, because the static set keeps remembering it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ThemeBackgroundExpander
{
    private static HashSet<tk2dSprite> _processedSprites = new HashSet<tk2dSprite>();
    
    public static void Expand(tk2dSprite sprite, bool preserveAspectRatio = true)
    {
        if (_processedSprites.Contains(sprite))
        {
            return;
        }
        
        _processedSprites.Add(sprite);
        
        var bounds = sprite.GetCurrentSpriteDef().GetBounds();
        var width = tk2dCamera.Instance.ScreenExtents.width;
        
        if (width > bounds.size.x)
        {
            var xScale = width / bounds.size.x;
            var yScale = 1f;
            
            if (preserveAspectRatio)
            {
                yScale = xScale;
            }
        
            sprite.scale = new Vector3(xScale, yScale, 1);
        }
    }
}
