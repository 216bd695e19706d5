/*
 * Shows one tournament in a lobby list. Init links the slot to its window and shows a spinner.
 * Fill pushes the prize pool, player count and countdown from a Tournament, and starts the theme
 * thumbnail download. Each timer tick can lock entry, and a click hands the theme to the window
 * before asking it to hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentLobbyWindowSlot : MonoBehaviour
{
	public Tournament _tournament { get; private set; }

	public CreditBalance _prizePool;
	public TextBoxProxy _players;
	public CountdownTimer _timer;

	public Button _enterButton;
	public RawImage _themeImage;

	public GameObject _spinnerRoot;
	public GameObject _startingSoon;

	private TournamentLobbyWindow _window;

	public void Init(TournamentLobbyWindow window)
	{
		_window = window;

		_themeImage.gameObject.SetActive(false);
		_spinnerRoot.SetActive(true);
	}
	
	public void Fill(Tournament t)
	{
		FCQuadSpriteDownload thumbImage = GetComponent<FCQuadSpriteDownload>();
		
		// The downloader is added only on the first Fill, so later refills keep the first theme
		// image and start no new download.
		if (thumbImage == null)
		{
			thumbImage = gameObject.AddComponent<FCQuadSpriteDownload>();
			thumbImage._image = _themeImage;
			thumbImage.OnLoad += () => 
			{
				_spinnerRoot.SetActive(false);
				_themeImage.gameObject.SetActive(true);
			};
			
			thumbImage.DownloadAndReplaceInternalTextureCacheToDisk(TournamentDataManagerModel.IconFilenameForTheme(t.theme), DownloadRequestSource.TournamentsLobby);
		}

		var cur = _prizePool._actualCredits;

		// first time setting credits, no lerp
		if (cur == 0)
		{
			_prizePool.AddStartCredits(t.prizePool);
		}
		else
		{
			// Passes the difference: going from 500 to 450 passes -50, with the flag true for a
			// decrease.
			_prizePool.AddCredits(t.prizePool - cur, t.prizePool < cur);
		}

		_players.text = HelperMethods.ConvertToShortNumberNotation3(t.numPlayers);

		// Removing before adding keeps a single subscription when Fill runs repeatedly.
		_timer._onTimerTick -= TimerTick;
		_timer._onTimerTick += TimerTick;
		_timer.StartTimer(t.startTime, t.endTime, null);

		_tournament = t;
	}

	public void TimerTick(System.TimeSpan secondsLeft)
	{
		//grey out the join button when tournament or leaderboards is starting
		bool enableEnterButton = secondsLeft.TotalSeconds > 10.0;

		// With more than 10 seconds left the button is enabled; at 10 or fewer, such as 9.5, it is
		// disabled and the starting-soon marker is shown.
		_enterButton.interactable = enableEnterButton;
		_startingSoon.SetActive(!enableEnterButton);
	}

	public void TournamentClicked()
	{
		// _tournament stays null until Fill has run, and _window until Init has run.
		_window._enterTheme = _tournament.theme;
		_window.TryHide();
	}
	
}
