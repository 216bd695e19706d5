/**
 * add this component to the same gameObject as the
 * Renderer and specify the sorting layer 
 */

using UnityEngine;

/// <summary>
/// Adds a menu entry only; sorting layer values are not set anywhere in this class.
/// </summary>
[AddComponentMenu("tgLib/Utils/Sorting Layer Exposed")]
public class SortingLayerExposed : MonoBehaviour
{
}
