using UnityEngine;

/// <summary>
/// Full-screen window that sets the static instance on Awake, finishes loading on Start and hides
/// on Play.
/// </summary>
public class TournamentUnlockScreen : FullScreenWindow
{
	public static TournamentUnlockScreen instance;

	public override void Awake()
	{
		base.Awake();
		instance = this;
	}

	public override void Start ()
	{
		base.Start();

		DoneLoading();
	}

	public void PlayOnButtonPressed ()
	{
		Hide();
	}
}
