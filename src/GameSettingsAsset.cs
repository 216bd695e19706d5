/*
 * Defines serializable settings records for per-theme tag overrides, bet-range overrides, lobby
 * card styles, win animations and sounds. It also defines a component that gathers game,
 * debug-math, theme, economy, lobby and slot-machine settings. Each setting in the component is
 * held in a wrapper object built at field initialization, usually with a default value passed to
 * its constructor. The animation and sound records are nested inside such wrappers, so their own
 * field defaults act as the component's starting values. The Header and Divider attributes only
 * group the fields for display in the inspector and change no values.
 */
using UnityEngine;
using System;

[Serializable]
public class ThemeTagOverride
{
	public string _theme;
	public ThemeSelectorTags.TagType _primaryTag;
	public ThemeSelectorTags.TagType _secondaryTag;

	/// <summary>
	/// Stores the three arguments as given, with no check that the theme exists or that the tags
	/// differ.
	/// </summary>
	public ThemeTagOverride(string theme, ThemeSelectorTags.TagType primaryTag, ThemeSelectorTags.TagType secondaryTag)
	{
		_theme = theme;
		_primaryTag = primaryTag;
		_secondaryTag = secondaryTag;
	}
}

[Serializable]
public class BetRangeOverride
{
	public string _theme;
	public string _betRange;
	/// <summary>
	/// Stored as a plain int with no range check here. It is presumably an index into the bet list
	/// named by _betRange.
	/// </summary>
	public int defaultBetIndex;
}

[Serializable]
public class LobbyCardSettings
{
	public string _themeId;
	public ThemeSelectorCardViewSwitcher.Style _style;
}

[Serializable]
public class AnimationSettings
{
	/// <summary>
	/// The feature flags all default to true, so every win animation is on unless it is turned off
	/// per asset.
	/// </summary>
	public bool _hasBigWinBanners = true;
	public bool _hasFreeSpinSummaryBanner = true;
	public bool _hasCoinAnimations = true;
	public bool _hasCreditBalanceAnimations = true;
	public bool _hasCoinsTextAnimations = true;
    /// <summary>
    /// The default durations rise with the win tier: 10 for big, 15 for mega and 30 for epic.
    /// </summary>
    public float _bigWinAnimationTime = 10.0f;
    public float _megaWinAnimationTime = 15.0f;
    public float _epicWinAnimationTime = 30.0f;
	public bool _bigWinCountUpTimeDependsOnAudioClipLength = false;
	public bool _spewCountUpTimeSyncedWithBigWin = false;
	public float _paylineAnimationTime = -1;
    /// <summary>
    /// The small-win count-up defaults to a span from 0.25 up to 1.0. Nothing here stops the
    /// minimum from being set above the maximum.
    /// </summary>
    public float _smallWinCountUpMax = 1.0f;
    public float _smallWinCountUpMin = 0.25f;
	public bool _smallWinCountUpRelativeToBigWin = false;
}

[Serializable]
public class SoundSettings
{
	public bool _smallWinTunesPlayedRandomly = false;
	public bool _noCoinExplosionSounds = false;

	public bool _pitchTransitionToSuspenseSound = true;

	/// <summary>
	/// All three volumes default to 1.0, the full value of a unit volume scale.
	/// </summary>
	public float _reelStartVolume = 1.0f;
    public float _reelStopVolume = 1.0f;
    public float _musicVolume = 1.0f;
}

[Serializable]
public class GameSettingsAsset : MonoBehaviour 
{
	/// <summary>
	/// Created with no argument, unlike most wrappers below that receive an explicit default.
	/// </summary>
	public GameGenerationOvr _generation = new GameGenerationOvr();

	[Header("Game Settings")]
    public PrefabFootprintConfigOvr _footprint = new PrefabFootprintConfigOvr();
	/// <summary>
	/// The coin count-up default bet starts at 15000.
	/// </summary>
	public DoubleOvr _defaultBetAmountForCoinCountup = new DoubleOvr(15000);
	public BoolOvr _dailyBonusAnimate = new BoolOvr(true);
	public BoolOvr _unlockThemesByLevel = new BoolOvr();
	public BoolOvr _allThemesUnlocked = new BoolOvr();
	public ThemeSpecificSettingsArrOvr _themeSpecificSettings = new ThemeSpecificSettingsArrOvr();
	public LobbyCardSettingsArrOvr _lobbyCardSettings = new LobbyCardSettingsArrOvr();
	public StringOvr _firstLoadThemeFocus = new StringOvr();
	public BoolOvr _giveDailyGiftOnFirstSession = new BoolOvr(true);
	public BetRangeOverrideArrOvr _betRangeOverrides = new BetRangeOverrideArrOvr();
	public FloatOvr _betTextFontSizeOverride = new FloatOvr();
	public BoolOvr _noPrizesOnLevelUp = new BoolOvr();
	public BoolOvr _confirmMaxBet = new BoolOvr(true);
	/// <summary>
	/// The VIP progress bar's minimum fill defaults to 0.1.
	/// </summary>
	public FloatOvr _minVipProgressBarFill = new FloatOvr(.1f);

	public BoolOvr _hasTournaments = new BoolOvr(false);
	public BoolOvr _useDailyWheel = new BoolOvr(false);
	public BoolOvr _usePiggyBank = new BoolOvr();
	public BoolOvr _useInformationMessages = new BoolOvr(true);
	public BoolOvr _useWinnerBonus = new BoolOvr(true);
	public BoolOvr _canEnterTournamentFromLobby = new BoolOvr();

	/// <summary>
	/// The spinner starts with the Dark style.
	/// </summary>
	public Spinner_StyleOvr _spinnerStyle = new Spinner_StyleOvr(Spinner.Style.Dark);
	public ReelSpinManagerModeOvr _reelSpinManagerMode = new ReelSpinManagerModeOvr();
	public ReelSpinListOvr _defaultReelSpinList = new ReelSpinListOvr();
	public MovementConfigOvr _movementConfigOverrides = new MovementConfigOvr();
	
	[Header("Debug Meta Math")]
	[Divider(1, 1, 3)]
	public BoolOvr _useDebugMath = new BoolOvr();
	public BoolOvr _useServerSpins = new BoolOvr();
	public TextAssetOvr _levelUpPrizes = new TextAssetOvr();
	public TextAssetOvr _xpLevels = new TextAssetOvr();
	public TextAssetOvr _betAmounts = new TextAssetOvr();
	public TextAssetOvr _xpPerBet = new TextAssetOvr();
	public TextAssetOvr _xpPerBetByXpReq = new TextAssetOvr();
	public IntOvr _dailyBonusAmount = new IntOvr();
	public FloatOvr _dailyReturnBonusMultiplier = new FloatOvr();
	public IntOvr _hourlyBonusAmount = new IntOvr();
	public FloatOvr _hourlyReturnBonusMultiplier = new FloatOvr();
	public TextAssetOvr _forceResults = new TextAssetOvr();
	public TextAssetOvr _dailyWheelWeights = new TextAssetOvr();
	public TextAssetOvr _piggyBankData = new TextAssetOvr();
	public TextAssetOvr _mysteryGift = new TextAssetOvr();
	public TextAssetOvr _winnerBonusData = new TextAssetOvr();
	public TextAssetOvr _masterStarsData = new TextAssetOvr();
	public TextAssetOvr _themeOrderData = new TextAssetOvr();

	[Header("Themes")]
	[Divider(1, 1, 3)]
	public SlotMachineLobbyConfigArrOvr _themes = new SlotMachineLobbyConfigArrOvr();
	public ThemeTagOverrideArrOvr _tagOverrides = new ThemeTagOverrideArrOvr();

	[Header("Economy Config")]
	[Divider(1, 1, 3)]
	public FloatOvr startCoins = new FloatOvr(100000);
	public FloatOvr startGems = new FloatOvr(100000);
	public BoolOvr _playLoadingAnimationBeforeThemeDownload = new BoolOvr();

	[Divider(1, 1, 3)]
	[Header("Lobby Config")]
	public LobbyConfigOvr _lobbyConfig = new LobbyConfigOvr();

	[Divider(1, 1, 3)]
	[Header("InfiniteLobby")]
	public BoolOvr _useInfiniteLobby = new BoolOvr();

	[Divider(1, 1, 3)]
	[Header("Slot Machine Config")]
	public FloatOvr _coinAnimationTimeMulitiplier = new FloatOvr(1f);
	public BoolOvr _useCustomOverlayExpStars = new BoolOvr(false);
	public BoolOvr _giveXpInFreeSpins = new BoolOvr(true);
	public FloatOvr _mysteryGiftSliderYPos = new FloatOvr();
	/// <summary>
	/// A fresh AnimationSettings is passed in, so the field initializers of that class supply the
	/// default animation values. The sound settings below work the same way.
	/// </summary>
	public AnimationSettingsOvr _animationSettings = new AnimationSettingsOvr(new AnimationSettings());
	public SoundSettingsOvr _soundSettings = new SoundSettingsOvr(new SoundSettings());
	public GameObjectArrOvr _customGameObjects = new GameObjectArrOvr();
	/// <summary>
	/// Unlike _customGameObjects above, this array is typed for any object rather than only
	/// GameObjects.
	/// </summary>
	public ObjectArrOvr _moveOutOfResources = new ObjectArrOvr();
	/// <summary>
	/// The free-spins start delay takes its wrapper's parameterless default.
	/// </summary>
	public FloatOvr _freeSpinsStartDelay = new FloatOvr();
}
