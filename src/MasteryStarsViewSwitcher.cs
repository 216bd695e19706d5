/*
 * Keeps one of two views active: the tournament view while a tournament is running and the normal
 * view otherwise.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using Sirenix.OdinInspector;

public class MasteryStarsViewSwitcher : MonoBehaviour
{
    public GameObject _normalView;
    public GameObject _tournamentView;

    private bool normalViewActive;


    private void Awake()
    {
        ActivateNormal();
        normalViewActive = true;
    }

    /// <summary>
    /// Checks the tournament state every frame, but toggles the objects only when that state
    /// differs from the view recorded in normalViewActive.
    /// </summary>
    private void Update()
    {
        bool tournamentActive = TournamentDataManager.instance.TournamentActive(true);

        if (tournamentActive && normalViewActive)
        {
            ActivateTournament();
            normalViewActive = false;
        }
        else if (!tournamentActive && !normalViewActive)
        {
            ActivateNormal();
            normalViewActive = true;
        }   
    }

    private void ActivateNormal()
    {
        _normalView.gameObject.SetActive(true);
        _tournamentView.gameObject.SetActive(false);
    }

    private void ActivateTournament()
    {
        _normalView.gameObject.SetActive(false);
        _tournamentView.gameObject.SetActive(true);
    }
}
