/*
 * Destroys its own GameObject when the start button handler runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllStarRacingCharacterSelect : MonoBehaviour
{
    public void StartButtonClicked()
    {
        Destroy(gameObject);
    }
}
