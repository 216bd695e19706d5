/*
 * Logs the object's full hierarchy path whenever a pointer goes down on it. The path is built
 * once, in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FCButtonDebugTap : MonoBehaviour, IPointerDownHandler
{
  public Button _button;

  private string _name;
  private void Awake()
  {
    _name = TransformExtensions.GetFullHierarchyPath(transform);
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    ZENLANIX.Debug.Log("OnPointerDown: " + _name);
  }
}
