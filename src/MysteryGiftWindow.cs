/*
 * Full-screen mystery gift window with two states, chosen by the static _inCollectState flag,
 * which must be set before the window opens. Browsing shows the next gift's level. Collecting
 * counts coins up from 0 to the current gift's amount, with a win sound and a coin fountain. The
 * collect button or Advance then grants the coins and hides the window. TryShowForCollecting sets
 * the flags and opens the window when the player's level equals the current gift's level.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using System.Collections;

public class MysteryGiftWindow : FullScreenWindow 
{
	public TextMeshProUGUI _coinAmtTxt;
	public TextMeshProUGUI _giftLevelTxt;
	public TextMeshProUGUI _instructionsTxt;
	public GameObject[] _mysteryStateGos;
	public GameObject[] _collectStateGos;
	public TreasurePrize _coinPrize;
	public TextMeshProUGUI _titleText;
	public Transform _startCoinsTransform;

	public static bool _finished;
	public static bool _inCollectState = false;
	
	private float _currentTextAmount;
    private Tween _countUpTween;
    private AudioSource _winTune;

    private GameObject _coinRain;

	protected override void BeforeShow()
	{
		// Determine if we're entering from the regular button, or collect reward button.
		_finished = !_inCollectState;

		// Show / hide based on if we're in the collect state.
		for(int i = 0, j = _mysteryStateGos.Length; i < j; i++)
		{
			_mysteryStateGos[i].SetActive(!_inCollectState);
		}
		for(int i = 0, j = _collectStateGos.Length; i < j; i++)
		{
			_collectStateGos[i].SetActive(_inCollectState);
		}

		if(_inCollectState)
		{
			// Count up from 0 to the coin amount.
			_coinAmtTxt.text 	= "0";
			_currentTextAmount 	= 0;
			_titleText.text = "LEVEL " + MysteryGiftModel._currentGift.lvl + ". Mystery Gift Awarded!";

			// The count-up lasts 1 second with no win sound and 2 seconds when the sound has no
			// clip; otherwise it lasts the clip's length, so the count ends with the tune.
			float duration = 1f;
			var winSting = AudioPlayer.instance._globalAudio._bigWinSound;
			if(winSting != null) {
				duration = 2f; // If there's no audioclip, it's probably a tuple... give a longer duration.
				if(winSting._audioClip != null) {
					duration = winSting._audioClip.length;
					// Hold onto the audiosource so we can fade it out in the Advance() function.
					AudioPlayer.instance.PlaySoundEffect(winSting, 0.0f, 1.0f, audioSource => _winTune = audioSource,
					                                                          audioSource => _winTune = null,
					                                                          0.0f, 1.0f, 0.0f,
					                                                          audioSource => {
						if(_winTune != null && GameSettings.instance._isLights) {
							AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinAccentEnd);
						}
					});
				}
			}

			_countUpTween = DOTween.To(()=> _currentTextAmount, x=> _currentTextAmount = x, (long)MysteryGiftModel._currentGift.coins, duration)
				.OnUpdate(OnTextUpdate);

			ShowCoinFountain();
		}
		else
		{
			_giftLevelTxt.text 		= MysteryGiftModel._nextGift.lvl.ToString();
			_instructionsTxt.text 	= string.Format("Reach Player Level {0:N0}\nto open your next Mystery Gift!", _giftLevelTxt.text);
			_titleText.text			= "Mystery Gift";
		}
	}

	private void OnTextUpdate()
	{
		_coinAmtTxt.text = "<sprite=0>" + _currentTextAmount.ToString("N0");
	}

	public void CollectButtonPressed()
	{		
		// We can only work in the collect state, and the tween should not be in progress.
		if(!_inCollectState || _inStateTransition)
		{
			return;
		}

		// Determine if we're entering from the regular button, or collect reward button.
		_inCollectState = false;

		var mysteryGiftLevel = MysteryGiftModel._currentGift;
		// Kill(true) completes the tween first, so the text jumps to the full amount.
		_countUpTween.Kill(true);
        if(_winTune != null) {
            AudioPlayer.instance.FadeAudioSource(_winTune, 0.1f,0,0,false,true,false);
        }
        HideCoinFountain();

		// Grant the gift.
		if(GameSettings.instance._isClassic || GameSettings.instance._isLights)
		{
            Brain.instance._credits.AddCredits(mysteryGiftLevel.coins, true, CreditBalanceModel.Giver.Other, 0d, true);
		}
        else if(_startCoinsTransform != null)
        {
            Brain.instance._credits.AddCredits(mysteryGiftLevel.coins, false, CreditBalanceModel.Giver.SlotMachineWin, 0d, false);
            SpewManager.instance.SpewCoinsLoop(1f,_startCoinsTransform,Vector3.zero, CreditBalance.instanceTotalCredits, default(Vector3), mysteryGiftLevel.coins, false, true);
        }

		FC.Debug.LogFormat("MysteryGift: granting reward. {0}", MysteryGiftModel._nextGift);
		
        // The tracked coin amount comes from _coinPrize._quantity, not from the gift row.
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.feature, TrackingEventType.mystery_gift)
        {
           coin_source = (ulong)_coinPrize._quantity
        }, true);

        OnGivenPrize();
	}

	private IEnumerator HideAfterDelay()
	{
		yield return new WaitForSeconds(1f);
		OnGivenPrize();
	}

	private void OnGivenPrize()
	{
		_finished = true;
		Hide();
	}

	protected override bool Advance()
	{
		// While collecting, Advance grants the prize and reports true; otherwise it reports true
		// until the window has finished.
		if(_inCollectState)
		{
			CollectButtonPressed();
			return true;
		}
		return !_finished;
	}

	public static bool WillShow()
	{
		// Same test as TryShowForCollecting: a window asset is configured and the player's level
		// equals the current gift's level.
		return GameSettings.instance._footprint.mysteryGiftWindow.IsNotEmpty() && 
			   (int)DataPersister.instance._data.xpLevel == (int)MysteryGiftModel._currentGift.lvl;
	}

	internal static bool TryShowForCollecting()
	{
		if(GameSettings.instance._footprint.mysteryGiftWindow.IsNotEmpty() && 
		   (int)DataPersister.instance._data.xpLevel == (int)MysteryGiftModel._currentGift.lvl)
		{
			// Both flags are set before opening the window so that BeforeShow enters the collect
			// state.
			_inCollectState = true;
			_finished = false;
			FC.Debug.LogFormat("MysteryGift: opening window for collection. {0}", MysteryGiftModel._nextGift);
			UiManager.instance.MysteryGiftButtonPressed();
			return true;
		}
		return false;
	}

    private void ShowCoinFountain() 
    {
        // Do not spawn a coinRain prefab if it is not defined in the footprint
        var obj = Resources.Load(GameSettings.instance._footprint.coinFountain) as GameObject;
        if(obj != null) {
            _coinRain = Instantiate(obj);
            _coinRain.transform.position = new Vector3(transform.position.x, 0, 0);
        }
    }

    private void HideCoinFountain() 
    {
        if(_coinRain != null) {
            Destroy(_coinRain);
        }
    }
}
