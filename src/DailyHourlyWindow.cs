/*
 * Shows the daily or hourly bonus breakdown of base, returning-player and VIP amounts plus their
 * total, and collects it. SetValues fills the texts and indicators from the amounts. It then
 * either starts slide-in tweens, whose completions each start a counter on their row, or counts
 * all rows at once. Taps go through Advance, which first speeds up any pending tweens and asks for
 * the bonus, then hands later taps to the base window once closing has begun. The collect call
 * receives CloseDHWindow as its callback, which restores the music and the credit balance before
 * hiding the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using TMPro;

public class DailyHourlyWindow : FullScreenWindow
{
	[SerializeField] private TextMeshProUGUI _dailyHourlyHeadingText;
	[SerializeField] private TextMeshProUGUI _returnHeadingText;
    [SerializeField] private TextMeshProUGUI _returnDetails;
	[SerializeField] private TextMeshProUGUI _vipDetails;
	[SerializeField] private TextMeshProUGUI _baseAmtText;
	[SerializeField] private TextMeshProUGUI _returnAmtText;
	[SerializeField] private TextMeshProUGUI _bonusAmtText;
	[SerializeField] private TextMeshProUGUI _totalText;
	[SerializeField] private TextMeshProUGUI _bonusTypeText;
	[SerializeField] private TextMeshProUGUI _vipText;
	[SerializeField] private Image _vipCrownImage;
	[SerializeField] private GameObject _returnCheckMark;
	[SerializeField] private GameObject _returnXMark;
	[SerializeField] private GameObject _hiddenReturn;
	[SerializeField] private GameObject _returnVFX;
	[SerializeField] private GameObject _hiddenBonus;
	[SerializeField] private GameObject _vipVFX;
	[SerializeField] private GameObject _collectButton;
	[SerializeField] private GameObject _dailyBonusBar;
	[SerializeField] private GameObject _playedYesterdayBar;
	[SerializeField] private GameObject _vipLevelBar;
	[SerializeField] private GameObject _totalBar;
	[SerializeField] private Transform _coinSpew;
	[SerializeField] private Transform _rightContainer;
	[SerializeField] private Transform _leftContainter;
	[SerializeField] private FCSoundClip _showSound;
	/// <summary>
	/// Amounts stored by SetValues and read later by the tween completion callbacks; the total is
	/// their plain sum.
	/// </summary>
	private float _baseAmt = 0.0f;
	private float _bonusAmt = 0.0f;
	private float _returnAmt = 0.0f;
	private float _totalAmt = 0.0f;
	public string _returnText = "Play tomorrow to %MULTIPLIER% your Bonus!";
	public string _vipBonusText = "Level up VIP to MULTIPLY your Bonus!";
	[SerializeField] private GameObject _tinkerBellContainer;
	[SerializeField] private bool _repositionTinkerbell = true;
	private bool _isHourly = false;
	/// <summary>
	/// Set once a collect request succeeds; it blocks a second request and switches Advance to the
	/// base behaviour.
	/// </summary>
	private bool _isClosing = false;
	/// <summary>
	/// Set by CompleteAnimations so that OnStart callbacks firing afterwards skip their woosh
	/// sounds.
	/// </summary>
	private bool _isFastComplete = false;
	private AudioPlayerGlobalAudio _globalAudio;
	public static DailyHourlyWindow instance = null;
	private List<Tweener> _tweens;
	[SerializeField] private Button _clickListener;
	public Material _highlightMaterial;

	private static System.Action<Tweener> btw;

	/// <summary>
	/// Sets the static instance before the base Awake runs, then plays the trigger sound and swaps
	/// the lobby ambience for the bonus music as soon as the window is created.
	/// </summary>
	public override void Awake()
	{
		instance = this;
		base.Awake();
		_globalAudio = AudioPlayer.instance._globalAudio;
		AudioPlayer.instance.PlaySoundEffect(_globalAudio._dailyBonusTrigger);
		UiManager.instance.StopLobbyAmbience();
		MusicController.instance.Play(_globalAudio._dailyBonusMusic);
	}
	
	public override void Start()
	{
		base.Start();
		DoneLoading();
	}
	
	/// <summary>
	/// Must run after creation to fill the window; without it every amount stays zero. Base 1000,
	/// bonus 500 and return 1000 show a total of 2500. _isHourly is only ever set to true here, so
	/// a daily window keeps its default heading texts.
	/// </summary>
	public void SetValues(float baseAmt, float bonusAmt, float returnAmt, bool isHourly)
	{
		_baseAmt = baseAmt;
		_bonusAmt = bonusAmt;
		_returnAmt = returnAmt;
		_totalAmt = baseAmt + bonusAmt + returnAmt;
		
		//reset position on screen
		this.transform.localPosition = new Vector3(512.8f, 267.0f, 0);
		this.transform.localScale = Vector3.one;

		if (isHourly)
		{
			_isHourly = true;
			_dailyHourlyHeadingText.text = "HOURLY BONUS!";
			_bonusTypeText.text = "Hourly Bonus";
		}

		// A VIP level above zero shows the level name and crown, tinting the name only in lights
		// mode. Level zero instead reveals the hidden-bonus cover with the level-up prompt and
		// turns off the VIP effect.
		if (Brain.instance._vipManagerModel.GetCurrentLevel() > 0)
		{
			_vipText.text = "VIP " + Brain.instance._vipManagerModel.GetCurrentVipLevelName();
			_vipCrownImage.sprite = VipManagerView.instance.GetBigSpriteForVipLevel(Brain.instance._vipManagerModel.GetCurrentLevel());
			if (GameSettings.instance._isLights)
			{
				Color color = VipManagerView.instance.GetTextColorForLevel(Brain.instance._vipManagerModel.GetCurrentLevel());
				_vipText.color = color;
			}
		}
		else
		{
			if (_vipDetails != null)
			{
				_vipDetails.text = SetHighlightColors(_vipBonusText);
			}
			_hiddenBonus.SetActive(true);
			
			if (_vipVFX != null)
			{
				_vipVFX.SetActive(false);
			}
		}
		
		// A zero return amount means no return bonus: the row gets the multiplier prompt, the
		// hidden cover, an X mark and no effect. Any other amount only shows the check mark.
		if (Mathf.Approximately(returnAmt, 0.0f))
		{
			if (_returnDetails != null && TuningDataManager._data != null)
			{
				CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat multiplier = TuningDataManager._data.dailyReturningMultiplier;
				string retText = string.Empty;
				
				// A {0} placeholder gets the multiplier with an x suffix, so 3 becomes 3x; a
				// %MULTIPLIER% token gets the same text, except that 2 becomes DOUBLE. If neither
				// token is found, retText stays empty.
				if (_returnText.Contains("{0}"))
				{
					retText = string.Format (_returnText, (multiplier.ToString("N0") + "x"));
				}
				else if (_returnText.Contains("%MULTIPLIER"))
				{
					//do not show 2x, use DOUBLE instead
					if (Mathf.Approximately( (float)multiplier, 2.0f) )
					{
						retText = _returnText.Replace ("%MULTIPLIER%", "DOUBLE");
					}
					else
					{
						retText = _returnText.Replace ("%MULTIPLIER%", multiplier.ToString("N0") + "x");
					}
				}
				
				_returnDetails.text = SetHighlightColors(retText);
			}
			
			_hiddenReturn.SetActive(true);
			
			if (_returnHeadingText != null)
			{
				_returnHeadingText.text = string.Empty;
			}

			if (_returnXMark != null)
			{
				_returnXMark.SetActive(true);
			}

			if (_returnVFX != null)
			{
				_returnVFX.SetActive(false);
			}
		}
		else if (_returnCheckMark != null)
		{
			_returnCheckMark.SetActive(true);
		}
		
		if (_repositionTinkerbell)
		{
			RectTransform tb = _tinkerBellContainer.GetComponent<RectTransform>();
			// Places the container 140 units to the right of the left screen edge, measured from
			// the centre. A screen width of 1024 gives x = -512 + 140 = -372, and y is kept.
			tb.anchoredPosition = new Vector2(-(Brain._screenWidth
			                                    * .5f)
			                                  + 140.0f, tb.anchoredPosition.y);
		}
		
		// Without animation every row counts at once, both containers shift down 117 units, and
		// the tap catcher is hidden because there are no tweens to skip.
		if (GameSettings.instance._dailyBonusAnimate)
		{
			StartAnimations();
		}
		else
		{
			StartCountingCoins(_baseAmtText, _baseAmt);
			StartCountingCoins(_bonusAmtText, bonusAmt);
			StartCountingCoins(_returnAmtText, returnAmt);
			StartCountingCoins(_totalText, _totalAmt);
			
			if( _rightContainer != null )
			{
				_rightContainer.position = new Vector3(_rightContainer.position.x, _rightContainer.position.y - 117.0f, _rightContainer.position.z);
			}
			
			if( _leftContainter != null )
			{
				_leftContainter.position = new Vector3(_leftContainter.position.x, _leftContainter.position.y - 117.0f, _leftContainter.position.z);
			}
			
			_clickListener.gameObject.SetActive(false);
		}
		
		if (FCSoundClip.IsValid(_showSound))
		{
			AudioPlayer.instance.PlaySoundEffect(_showSound);
		}
	}
	
	/// <summary>
	/// Turns &lt;highlight&gt; tags into TextMeshPro colour tags using the highlight material's
	/// face colour, so a face colour of (1, 0.2, 0) gives &lt;#FF3300&gt;. With no material the
	/// text is returned unchanged, tags included.
	/// </summary>
	private string SetHighlightColors(string rawText)
	{
		if (_highlightMaterial != null)
		{
			Color color = _highlightMaterial.GetColor(ShaderUtilities.ID_FaceColor);
			
			string hex = Mathf.RoundToInt(255f * color.r).ToString("X2") + 
				         Mathf.RoundToInt(255f * color.g).ToString("X2") +
					 	 Mathf.RoundToInt(255f * color.b).ToString("X2");
			
			return rawText.Replace ("<highlight>", ("<#" + hex + ">")).Replace ("</highlight>", "</color>");
		}
		return rawText;
	}
	
	/// <summary>
	/// Each tween is a From tween, so objects start offset and move back to where the layout put
	/// them. Bars are hidden first and made active in OnStart, so they do not show during their
	/// delay. Delays stagger the rows at 0.5, 0.75, 1.0 and 1.25 seconds, and each row's OnComplete
	/// starts its own counter.
	/// </summary>
	private void StartAnimations()
	{
		_clickListener.gameObject.SetActive(true);
		_collectButton.SetActive(false);
		_tweens = new List<Tweener>();
		
		// The collect button rises from 300 units below, starting last, and when it lands the tap
		// catcher is switched off.
		_tweens.Add(HOTween.From(_collectButton.transform, 1.0f, new TweenParms()
		         					  .Prop("position", 
								  			new Vector3(_collectButton.transform.position.x,
								  						_collectButton.transform.position.y - 300,
								  						_collectButton.transform.position.z))
		         					  .Delay(1.25f)
		         					  .OnComplete(() => { _clickListener.gameObject.SetActive(false); } )
		         					  .OnStart(() => { if (this == null || _collectButton == null) { return; } _collectButton.SetActive(true); } )));
		
		_tweens.Add(HOTween.From(_dailyHourlyHeadingText.transform, 1.0f, new TweenParms()
		         					  .Prop("position", 
								  			new Vector3(_dailyHourlyHeadingText.transform.position.x,
								  						_dailyHourlyHeadingText.transform.position.y + 450,
								  						_dailyHourlyHeadingText.transform.position.z))
		         					  .Ease(EaseType.EaseOutBack, 0.8f)));
		
		_tinkerBellContainer.SetActive(false);
		// The this == null checks rely on Unity's destroyed-object comparison, so a callback
		// firing after the window is destroyed does nothing.
		_tweens.Add(HOTween.From(_tinkerBellContainer.transform, 1.0f, new TweenParms()
		         					  .Prop("position", 
								  			new Vector3(_tinkerBellContainer.transform.position.x
								  						- 500.0f,
								  						_tinkerBellContainer.transform.position.y,
								  						_tinkerBellContainer.transform.position.z))
		          					  .Delay(0.5f)
		          					  .Ease(EaseType.EaseOutQuad)
		          					  .OnStart(() => { if (this == null || _tinkerBellContainer == null) { return; } _tinkerBellContainer.SetActive(true); } )));
		
		_dailyBonusBar.SetActive(false);
		_tweens.Add(HOTween.From(_dailyBonusBar.transform, 1.0f, new TweenParms()
									  .Prop("position",
											new Vector3(Screen.width
					 													+ 800.0f,
					 											_dailyBonusBar.transform.position.y,
					 											_dailyBonusBar.transform.position.z))
		          					  .Delay(0.5f)
		          					  .Ease(EaseType.EaseOutBack, 1)
									  .OnStart(() => { if (this == null || _dailyBonusBar == null) { return; } _dailyBonusBar.SetActive(true);
							  		// The woosh sounds use _dailyBonusWooshWins entries 0, 1 and 2
							  		// for the bonus, return and VIP rows. The return and VIP rows
							  		// play the fail woosh instead when their value is zero.
							  		if (!_isFastComplete )
							  		{AudioPlayer.instance.PlaySoundEffect(_globalAudio._dailyBonusWooshWins[0]);}} )
		          					.OnComplete(() => { StartCountingCoins(_baseAmtText, _baseAmt); } )));
		
		
		_playedYesterdayBar.SetActive(false);
		_tweens.Add(HOTween.From(_playedYesterdayBar.transform, 1.0f, new TweenParms()
					 			  .Prop("position",
										new Vector3(Screen.width
					 												+ 800.0f,
					 											_playedYesterdayBar.transform.position.y,
					 											_playedYesterdayBar.transform.position.z))
		         					  .Delay(0.75f)
		         					  .Ease(EaseType.EaseOutBack, 1)
							  		  .OnStart(() => { if (this == null || _playedYesterdayBar == null) { return; } _playedYesterdayBar.SetActive(true); 
							  		if (!_isFastComplete)
							  		{if (_returnAmt == 0.0f)
							  		{ AudioPlayer.instance.PlaySoundEffect(_globalAudio._dailyBonusWooshFail); } 
							  		else 
							  		{ AudioPlayer.instance.PlaySoundEffect(_globalAudio._dailyBonusWooshWins[1]); }}} )
		         					  .OnComplete(() => { StartCountingCoins(_returnAmtText, _returnAmt); } )));
		
		_vipLevelBar.SetActive(false);
		_tweens.Add(HOTween.From(_vipLevelBar.transform, 1.0f, new TweenParms()
		         					  .Prop("position", 
										new Vector3(Screen.width
					 					+ 800.0f,
					 					_vipLevelBar.transform.position.y,
					 					_vipLevelBar.transform.position.z))
		          					  .Delay(1.0f)
		          					  .Ease(EaseType.EaseOutBack, 1)
									  .OnStart(() => { if (this == null || _vipLevelBar == null) { return; } _vipLevelBar.SetActive(true); 
							  		if (!_isFastComplete)
							  		{if (Brain.instance._vipManagerModel.GetCurrentLevel() == 0)
							  		{ AudioPlayer.instance.PlaySoundEffect(_globalAudio._dailyBonusWooshFail); } 
							  		else 
							  		{ AudioPlayer.instance.PlaySoundEffect(_globalAudio._dailyBonusWooshWins[2]); }}} )
		         					  .OnComplete(() => { StartCountingCoins(_bonusAmtText, _bonusAmt); } )));
		
		_totalBar.SetActive(false);
		_tweens.Add(HOTween.From(_totalBar.transform, 1.0f, new TweenParms()
		         					  .Prop("position", 
										new Vector3(Screen.width
					 					+ 800.0f,
					 					_totalBar.transform.position.y,
					 					_totalBar.transform.position.z))
		          					  .Delay(1.25f)
		          					  .Ease(EaseType.EaseOutBack, 1)
									  .OnStart(() => { if (this == null || _totalBar == null) { return; } _totalBar.SetActive(true); 
							  		if (!_isFastComplete)
							  		{AudioPlayer.instance.PlaySoundEffect(_globalAudio._dailyBonusWooshTotal);}} )
		          					  .OnComplete(() => { StartCountingCoins(_totalText, _totalAmt); } )));
	}
	
	/// <summary>
	/// Runs every stored tween at 1.5 times speed and then clears the list, so a second call does
	/// nothing. Rows still waiting to start then skip their sounds through _isFastComplete.
	/// </summary>
	public void CompleteAnimations()
	{
		if (_tweens != null)
		{
			_tweens.ForEach(tween => { 
				tween.timeScale = 1.5f;
				tween.Play(true);
			});
			_tweens.Clear();
			_isFastComplete = true;
		}
	}
	
	/// <summary>
	/// Requests the hourly bonus or daily gift with the coin spew origin and CloseDHWindow as the
	/// callback. Only a true result moves the credit balance, plays the collect sound and marks the
	/// window as closing. A false result leaves the window open, so a later tap can try again.
	/// </summary>
	public void CloseDailyHourlyWindow()
	{
		if (_isClosing == false)
		{
			bool a = false;
			if (_isHourly)
			{
				a |= Bonus.instance.GetBonus(_coinSpew, CoinSpewType.Normal, CloseDHWindow);
			}
			else
			{
				a |= DailyGiftController.instance.GetGift(_coinSpew, CoinSpewType.Normal, CloseDHWindow);
			}
			if (a)
			{
				if (!GameSettings.instance._isClassic || GameSettings.instance._isLights )
				{
					//return credit container to origin
					LobbyTopBar.instance.MoveCreditBalanceToTop();
				}
				_isClosing = true;
				AudioPlayer.instance.PlaySoundEffect(_globalAudio._dailyBonusCollect);
			}
		}
		else
		{
			FC.Debug.Log("DailyHourlyWindow: Already closing!");
		}
	}
	
	/// <summary>
	/// Callback given to the collect request; it restores the credit balance under the same mode
	/// check that moved it, so each move is undone in the same modes.
	/// </summary>
	private void CloseDHWindow()
	{
		AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._menuSlideClosedOut);
		UiManager.instance.PlayFirstMusic();
		if (!GameSettings.instance._isClassic || GameSettings.instance._isLights )
		{
			//return credit container to origin
			LobbyTopBar.instance.RestoreCreditBalance();
		}
		Hide();
	}
	
	/// <summary>
	/// Adds a new BonusAmountCounter to the text's object on every call, with final characters on
	/// in classic mode; the delay defaults to zero and no caller here sets it.
	/// </summary>
	private void StartCountingCoins(TextMeshProUGUI text, float maxAmt, float delay = 0f)
	{
		bool useFinalChars = false;
		if (GameSettings.instance._isClassic)
		{
			useFinalChars = true;
		}
		text.gameObject.AddComponent<BonusAmountCounter>().StartCounting(maxAmt, delay, useFinalChars);
	}

	/// <summary>
	/// The first advance completes the tweens, requests the bonus and reports the tap as handled;
	/// once closing has begun, advances fall through to the base window.
	/// </summary>
	protected override bool Advance()
	{
		if (!_isClosing)
		{
			CompleteAnimations();
			CloseDailyHourlyWindow();
			return true;
		}
		else
		{
			return base.Advance();
		}
	}
}
