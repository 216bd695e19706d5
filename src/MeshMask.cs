/*
 * Clips a RawImage to the vertical overlap of a border rect and a root rect. It resizes and moves
 * its own RectTransform to fill that band, then points the image's uvRect at the matching slice of
 * a sprite's texture. UpdateMask relies on Awake having cached the RectTransform.
 */
using UnityEngine;

public class MeshMask : MonoBehaviour {

    public RectTransform _border;
    public RectTransform _root;
    public UnityEngine.UI.RawImage _raw;
    public Sprite _sprite;

    RectTransform _rt;

    private void Awake() {
        _rt = GetComponent<RectTransform>();
    }

    public void UpdateMask() {
        // With no sprite there is nothing to show, so the image is disabled and no layout or UV
        // work happens.
        if (_sprite == null) {
            _raw.enabled = false;
            return;
        }
        _raw.enabled = true;

        Rect border = _border.rect;
        Rect parent = _root.rect;
        Rect rt = _rt.rect;
        // Each rect keeps its own width and height but takes its transform's world position, so
        // the overlap below is computed on world positions.
        border.position = _border.transform.position;
        parent.position = _root.transform.position;
        rt.position = _rt.transform.position;

        // crop & resize rendering :
        float top = Mathf.Max(parent.y, border.y);
        // Overlap band example: parent y 0 with height 100 and border y 20 with height 130 give
        // top 20, bottom 100 and height 80.
        float bottom = Mathf.Min(parent.y + parent.height, border.y + border.height);
        rt.height = bottom - top;

        _rt.sizeDelta = new Vector2(rt.width, rt.height);

        //move to top
        _rt.transform.position = new Vector3(_rt.transform.position.x, top, _rt.transform.position.z);

        // crop & resize shader :
        var uvRect2 = _sprite.rect;
        // Only a border lying above the root shifts the source rect; a negative offset is clamped
        // to 0.
        float diffY = Mathf.Max(0, (border.position.y - parent.position.y));

        uvRect2.y = uvRect2.y + diffY;

        float normalizedX = uvRect2.x / _sprite.texture.width;
        float normalizedY = uvRect2.y / _sprite.texture.height;
        float normalizedWidth = uvRect2.width / _sprite.texture.width;
        // The UV height uses the cropped band height rather than the sprite height, and every size
        // is divided by the texture's pixel size because uvRect is normalised to 0–1.
        float normalizedHeight = rt.height / _sprite.texture.height;

        _raw.texture = _sprite.texture;
        _raw.uvRect = new Rect(normalizedX, normalizedY, normalizedWidth, normalizedHeight);
    }
}
