/*
 * On Awake and on every OnGUI call, writes the sprite's area within its texture as normalised
 * coordinates into the material's _Rect vector.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteOutliner : MonoBehaviour
{   
    void Awake()
    {
        updateTextureRect();
    }
    
    void OnGUI()
    {
        updateTextureRect();
    }
    
    private void updateTextureRect()
    {
        Image image = this.GetComponent<Image>();
        Sprite sprite = image.sprite;
        // Stored as min x, min y, max x, max y in 0–1. A 256–512 by 0–128 sprite in a 1024x512
        // texture gives (0.25, 0, 0.5, 0.25).
        Vector4 textureRect = new Vector4(
            sprite.textureRect.min.x / sprite.texture.width,
            sprite.textureRect.min.y / sprite.texture.height,
            sprite.textureRect.max.x / sprite.texture.width,
            sprite.textureRect.max.y / sprite.texture.height
        );
        image.material.SetVector("_Rect", textureRect);
    }
}
