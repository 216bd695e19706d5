/*
 * Holds layout settings for a grid of peg prefabs: rows, columns, padding, row staggering, colour
 * gradient and sprite replacement. It runs in edit mode, and in play mode Start switches the
 * component off.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PachinkoPegGroup : MonoBehaviour
{
    public PachinkoPegGroupObject _pegPrefab;
    public Transform _t;

    public int _rows = 1;
    public int _cols = 1;
    public float _xPadding = 20f;
    public float _yPadding = 20f;
    public float _scaleModifier = 1f;
    public bool _runPegCreation = false;

    public bool _staggerRows;
    public float _customXOffsetPerRow;
    public int _addPegsPerRow;
    public bool _runColorGradient = false;
    public Color _color1;
    public Color _color2;
    public Transform _lerpColorByDistanceFromObject;
    public bool _replaceSpriteFromPrefab = false;

    private void Start()
    {
        if (Application.isPlaying)
        {
            enabled = false;
        }
    }
}
