/*
 * Sets one tier item's look: SetSelected toggles the selected marker, while SetComplete swaps the
 * active and complete objects, dims the item to half alpha and disables its button.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestStarSelectItem : MonoBehaviour
{
    public GameObject _active;
    public GameObject _complete;
    public GameObject _selected;
    public CanvasGroup _cg;
    public Button _selectButton;
    public TextBoxProxy _betText;

    public void SetSelected(bool selected)
    {
        _selected.SetActive(selected);
    }

    public void SetComplete(bool complete)
    {
        _active.SetActive(!complete);
        _complete.SetActive(complete);
        _cg.alpha = complete ? .5f : 1;
        _selectButton.interactable = !complete;
    }

}
