/*
 * Shows a prize-pool bar only while a tournament runs. It starts hidden, appears when the
 * tournament-started callback fires, refreshes its text on each update and hides again when the
 * tournament ends. The update and end handlers are attached only on start and removed on end and
 * on destroy.
 */
using UnityEngine;

public class TournamentBar : MonoBehaviour
{
    public TextBoxProxy _prizePool;

    private TournamentDataManager _tdm;

    void Awake()
    {
        _tdm = TournamentDataManager.instance;
        gameObject.SetActive(false);
        _tdm.AddTournamentStartedCallback(OnTournamentStarted);
    }

    void OnDestroy()
    {
        var tdm = TournamentDataManager.instance;
        tdm.TournamentStarted -= OnTournamentStarted;
        tdm.TournamentUpdated -= OnTournamentUpdated;
        tdm.TournamentEnded -= OnTournamentEnded;
    }

    void OnTournamentStarted(Tournament tournament)
    {
        OnTournamentUpdated(tournament);
        gameObject.SetActive(true);
        _tdm.TournamentUpdated += OnTournamentUpdated;
        _tdm.TournamentEnded += OnTournamentEnded;
    }

    void OnTournamentUpdated(Tournament tournament)
    {
        if (tournament != null)
        {
            // In widescreen the formatted pool follows on the same line after a space; otherwise
            // it goes on a new line.
            _prizePool.text = "Prize Pool!" + string.Format(Brain._widescreen ? " {0:N0}" : "\n{0:N0}", tournament.prizePool);
        }
    }

    void OnTournamentEnded()
    {
        gameObject.SetActive(false);
        _tdm.TournamentUpdated -= OnTournamentUpdated;
        _tdm.TournamentEnded -= OnTournamentEnded;
    }

    public void BarClicked()
    {
        TournamentGameUiFCE.instance.InfoButtonPressed();
    }
}
