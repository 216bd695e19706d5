/**
 * add this component to the same gameObject as the
 * Renderer and specify the sorting layer and order value 
 */

using UnityEngine;

/// <summary>
/// Applies the sorting layer and order once in Start, in edit mode too. Later changes to the fields
/// need Start to run again.
/// </summary>
[ExecuteInEditMode]
public class SortingLayerModif : MonoBehaviour
{
    public int sortingOrder = 0;
    public string sortingLayerName = "Default";

    void Start()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sortingLayerName = sortingLayerName;
            renderer.sortingOrder = sortingOrder;
        }
    }
}
