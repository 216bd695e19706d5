/*
 * Places _root at one of four preset local positions. The choice depends on whether a tournament
 * or timed quest is active and on Brain._widescreen, and is rechecked on enable and whenever a
 * tournament starts.
 */
using UnityEngine;

public class TournamentPosition : MonoBehaviour {

	public Transform _root;
	public Vector3 _noTourney;
	public Vector3 _noTourneyTablet;
	public Vector3 _tourney;
	public Vector3 _tourneyTablet;

	/// <summary>
	/// Subscribes in Awake and unsubscribes in OnDestroy, so a tournament start repositions _root
	/// even while this component is disabled.
	/// </summary>
	void  Awake()
    {
        TournamentDataManager.instance.TournamentStarted += OnTournamentStarted;
    }

    void OnDestroy()
    {
        TournamentDataManager.instance.TournamentStarted -= OnTournamentStarted;
    }

    void OnTournamentStarted(Tournament tourney)
    {
        OnEnable();
    }

	void OnEnable()
	{

        bool hasTourney = TournamentDataManager.instance.TournamentActive(includeProgressive: true) || (TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests());

        if (Brain._widescreen)
        {
            _root.localPosition = hasTourney ? _tourney : _noTourney;
        }
        else
        {
            _root.localPosition = hasTourney ? _tourneyTablet : _noTourneyTablet;
        }

	}
}
