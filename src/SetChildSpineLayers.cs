/*
 * After a one-frame wait, gives every active SpriteRenderer and every SkeletonAnimation's Renderer
 * on this object or its children the configured sorting layer and order.
 */
using System.Collections;
using UnityEngine;

public class SetChildSpineLayers: MonoBehaviour
{
    public int _sortingOrder = 0;
    public string _sortingLayerName = "FSW";
    
    private void Start()
    {
        StartCoroutine(UpdateSortingOrder());
    }

    private IEnumerator UpdateSortingOrder()
    {
        // Any non-null yield waits one frame, so renderers added or activated before then are also
        // found.
        yield return 1;
        var sprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (var spr in sprites)
        {
            spr.sortingLayerName = _sortingLayerName;
            spr.sortingOrder = _sortingOrder;
        }
        var anims = GetComponentsInChildren<SkeletonAnimation>();
        foreach (var anim in anims)
        {
            anim.GetComponent<Renderer>().sortingLayerName = _sortingLayerName;
            anim.GetComponent<Renderer>().sortingOrder = _sortingOrder;
        }
    }
}
