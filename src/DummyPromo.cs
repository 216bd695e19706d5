/*
 * Holds inspector references to a DynamicPromoText prefab and its root RectTransform.
 */
using UnityEngine;

public class DummyPromo : MonoBehaviour
{
    public DynamicPromoText _comboPrefab;
    public RectTransform _comboRoot;
}
