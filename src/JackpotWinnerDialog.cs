using UnityEngine;
using System.Collections;
using DG.Tweening;
using TMPro;

/// <summary>
/// Full-screen jackpot win dialog: plays the win sounds, optional coin rain and, for the daily
/// wheel, a count-up of the prize. It cannot be closed until _forceOpenSeconds have passed after
/// showing.
/// </summary>
public class JackpotWinnerDialog : FullScreenWindow
{
	/// <summary>  This coin rain effect will be used only if this reference is not null, otherwise no coin rain effect will play. </summary>
	public GameObject _coinRainPrefab;
	public GameObject _closeButton;
	public float _forceOpenSeconds;
	public bool _isDailyWheel;
	/// <summary>  The amount of coins awared to the player. </summary>
	public long _coinAmount;
	private bool _forceOpen;
	private GameObject _coinRain;
	/// <summary>  This UI text will display the jackpot amount. </summary>
	public TextMeshProUGUI _coinAmountText;
	private AudioSource _winTune;
	/// <summary>  This variable is used by the Daily Wheel Jackpot and it's a reference to the audio clip length (seconds) played when the player wins a jackpot.   </summary>
	private float _tuneLength;
	private long _currentTextAmount;
	/// <summary>  Text to update when the player wins the regular progressive jackpot. </summary>
	public GameObject _progJackpotText;
	/// <summary>  Text to update when the player wins the daily wheel jackpot. </summary>
	public GameObject _wheelJackpoText;
	/// <summary>  This background image will be repositioned if we are showing a daily wheel jackpot win. </summary>
	public RectTransform _backgroundImage;
	/// <summary>  Tournament key that awarded this jackpot. </summary>
	[HideInInspector]
	public string _tournamentKey;
	public static bool _blockReels = false;

	#region Unity methods
	public override void Start()
	{
		base.Start();
		_closeButton.SetActive(false);
		// Set here, not in AfterShow, so Advance refuses to close from the very start; ForceShow
		// clears it.
		_forceOpen = true;

		// Replaces any inspector-assigned coin rain prefab, so for non-classic or lights builds
		// the footprint's fountain wins. If the load fails the prefab becomes null and no rain
		// plays.
		if (!GameSettings.instance._isClassic || GameSettings.instance._isLights)
		{
			_coinRainPrefab = Resources.Load(GameSettings.instance._footprint.coinFountain) as GameObject;
		}

		DoneLoading();
	}
	#endregion

	#region FullScreenWindow methods
	protected override void BeforeShow()
	{
		base.BeforeShow();

		if (AudioPlayer.instance._globalAudio._jackpotWinner != null)
		{
			// Play jackpot winner sound first
			AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._jackpotWinner);

			//Play big win tune
			GenericBigWinSounds.RangedSound[] rangedBigWinSounds = AudioPlayer.instance._globalAudio._rangedBigWinSounds;
			// The last ranged sound is used as the big win tune. Without ranged sounds the generic
			// big win sound plays instead.
			if (rangedBigWinSounds != null && rangedBigWinSounds.Length > 0)
			{
				GenericBigWinSounds.RangedSound rangedWinSound = rangedBigWinSounds[rangedBigWinSounds.Length-1];
				if (rangedWinSound != null && rangedWinSound._clip != null)
				{
					// _tuneLength sets how long the daily wheel count-up lasts, so the count ends
					// with the tune. If no tune was found it stays 0 and the count jumps straight
					// to the full amount.
					_tuneLength = rangedWinSound._clip._audioClip.length;
					AudioPlayer.instance.PlaySoundEffect(rangedWinSound._clip, 2.0f, 1f, delegate (AudioSource source) { _winTune = source; });
				}
			}
			else 
			{
				if (GameSettings.instance._isLights)
				{
					AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalVo._lights_VO_congratulations);
				}

				if (AudioPlayer.instance._globalAudio._bigWinSound != null)
				{
					_tuneLength = AudioPlayer.instance._globalAudio._bigWinSound._audioClip.length;
					AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._bigWinSound, 0f, 1f, delegate (AudioSource aSrc)
					{
						_winTune = aSrc;
					}
					, null, 0f, 1f, 0f, delegate(AudioSource a)
					{
						if (_winTune != null)
						{
							AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinAccentEnd);
						}
					});
				}
			}
		}

		if (_coinRainPrefab != null)
		{
			_coinRain = Instantiate(_coinRainPrefab);
			// Only x follows the dialog; y and z are pinned to 0.
			_coinRain.transform.position = new Vector3(this.transform.position.x, 0f, 0f);
		}

		if (_isDailyWheel)
		{
			_progJackpotText.gameObject.SetActive(false);
			_wheelJackpoText.gameObject.SetActive(true);
			_coinAmountText.gameObject.SetActive(true);
			_currentTextAmount = 0;

			if (_backgroundImage != null) { 	
				_backgroundImage.localPosition = new Vector3 (this.transform.position.x, _backgroundImage.localPosition.y, _backgroundImage.localPosition.z);
			}

			// Counts the shown amount from 0 up to _coinAmount over the tune length. OnTextUpdate
			// redraws each step with group separators, e.g. 1234567 shows as "1,234,567" in an
			// English culture.
			DOTween.To(() => _currentTextAmount, x => _currentTextAmount = x, _coinAmount, _tuneLength).OnUpdate(OnTextUpdate);
		}
	}

	protected override void AfterShow()
	{
		base.AfterShow();
		StartCoroutine(ForceShow());
	}

	private void OnTextUpdate()
	{
		_coinAmountText.text = _currentTextAmount.ToString("N0");
	}

	protected override void BeforeClose()
	{
		base.BeforeClose();
		// Resets the tournament's jackpot win counter to 0 so the same win is not shown again.
		if (_tournamentKey.IsNotEmpty())
		{
			JackpotCounterManager.instance.SetWin(_tournamentKey, 0);
		}

		CreditBalance.instanceTotalCredits.StopCreditsAnimation();
		if (_winTune != null)
		{
			_winTune.Stop();
		}

		if (_coinRain != null)
		{
			Destroy(_coinRain);
		}

		// Lets the reels spin again once the dialog closes.
		_blockReels = false;
	}
	#endregion
	
	protected override bool Advance()
	{
		// While _forceOpen is true the window refuses to advance, whatever the base class says.
		return _forceOpen || base.Advance();
	}
	
	private IEnumerator ForceShow()
	{
		yield return new WaitForSeconds(_forceOpenSeconds);
		_forceOpen = false;
    	_closeButton.SetActive(true);
	}
}
