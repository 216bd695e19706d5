using UnityEngine;

/// <summary>
/// Dynamically adds a button to the custom bet area without breaking prefab links.
/// </summary>
public class CustomBetAreaUIWrapper : MonoBehaviour
{
    public GameObject _button;

    private GameObject _instantiatedButton;

    /// <summary>
    /// The button is parented under the slot machine's custom bet area root, so SlotMachine and its
    /// UI manager must exist in Awake.
    /// </summary>
    private void Awake()
    {
        Transform instantiatedButtonT = FCUtils.InstantiateAsChild(_button.transform, SlotMachine.instance._uiManagerSlotMachine._customBetAreaUiRoot);
        _instantiatedButton = instantiatedButtonT.gameObject;
    }

    /// <summary>
    /// The copy lives outside this object's hierarchy, so it has to be destroyed here by hand.
    /// </summary>
    private void OnDestroy()
    {
        if(_instantiatedButton != null)
            Destroy(_instantiatedButton);
    }
}
