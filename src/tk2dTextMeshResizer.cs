/*
 * Shrinks a tk2dTextMesh so its measured width fits within _fitWidth, never exceeding _maxSize.
 * Start registers itself on the text mesh and resizes once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dTextMeshResizer : MonoBehaviour
{
  public tk2dTextMesh _text;
  public float _fitWidth;
  public Vector3 _maxSize = Vector3.zero;
  #region Public Methods
  // Use this for initialization
  void Start() 
  {
    _text._resizer = this;
    Resize();
  }

  public void Resize()
  {
    if (_text.text.Length == 0)
      return;

    // Resets to _maxSize first so the width is measured at full size. A width of 300 against
    // _fitWidth 200 then gives a scale of 2/3 of _maxSize.
    if (_text.scale != _maxSize)
    {
      _text.scale = _maxSize;
      _text.updateFlags |= tk2dTextMesh.UpdateFlags.UpdateText;
      _text.Commit();
    }

    float w = (GetTextWidth());
    if (w > _fitWidth)
    {
      float scale = _fitWidth / w;
      _text.scale = scale * _maxSize;
      _text.updateFlags |= tk2dTextMesh.UpdateFlags.UpdateText;
      _text.Commit();
    }
  }

  #endregion

  float GetTextWidth()
  {
    return (_text._currentTextWidth);
  }
}
