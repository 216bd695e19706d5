/*
 * Scales _root to one of four sizes based on widescreen layout and on whether a tournament or
 * timed-event quest is active, rechecking on enable and whenever a tournament starts.
 */
using UnityEngine;

public class TournamentScale : MonoBehaviour
{
	public Transform _root;
	public Vector3 _noTourney = Vector3.one;
	public Vector3 _noTourneyTablet = Vector3.one;
	public Vector3 _tourney = Vector3.one;
	public Vector3 _tourneyTablet = Vector3.one;

	// Use this for initialization
	void Awake()
	{
		// Removed again in OnDestroy, so the manager keeps no handler for a destroyed object.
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
		// Active timed-event quests count as having a tournament, so both get the tournament
		// scale.
		bool hasTourney = TournamentDataManager.instance.TournamentActive(true) || (TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests());
		_root.localScale = Brain._widescreen ? (hasTourney ? _tourney : _noTourney) : (hasTourney ? _tourneyTablet : _noTourneyTablet);
	}
}
