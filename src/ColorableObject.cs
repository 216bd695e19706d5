using UnityEngine;

/// <summary>
/// Tints an effect (a symbol frame, a scatter highlight) with _color, which its spawner sets after
/// instantiating it: the sprites under this object take the colour, other renderers their material's.
/// </summary>
public class ColorableObject : MonoBehaviour
{
    public Color _color = Color.white;

    private Color _appliedColor;
    private bool _applied;

    void LateUpdate()
    {
        if (_applied && _appliedColor == _color)
        {
            return;
        }
        _applied = true;
        _appliedColor = _color;
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            SpriteRenderer sprite = r as SpriteRenderer;
            if (sprite != null)
            {
                sprite.color = _color;
            }
            else if (r.material != null)
            {
                r.material.color = _color;
            }
        }
    }
}
