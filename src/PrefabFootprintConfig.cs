/*
 * Defines an asset, creatable from Unity's Create menu, that collects the prefabs, sprites and
 * settings the game uses. Most entries are stored as strings and grouped under inspector headers
 * for slot machine, lobby, dialogs, tournament, VIP, pinata and trophy-card content. Nested
 * serializable classes hold per-VIP-level art, reel-configuration choices and per-game overrides.
 * Nothing here reads the values; the asset just stores what the inspector edits.
 */
using UnityEngine;

[CreateAssetMenu]
public class PrefabFootprintConfig : ScriptableObject
{
	/// <summary>
	/// Serializable so each array entry is saved in the asset and editable in the inspector. The
	/// fields under the Old header are only grouped separately, not excluded.
	/// </summary>
	[System.Serializable]
	public class VipLevelSettings
	{
		public Sprite _badge;
		public Sprite _storeBanner;
		public Sprite _bannerSmall;
		public Sprite _bannerLarge;
		public Sprite _unlockedMachineSprite;
		
		[Header("Old")]
		public Color _color;
		public Color _textColor;
		public Sprite _badgeSmall;
		public Sprite _border;
		public Sprite _borderSmall;
		public Sprite _banner;
	}

	/// <summary>
	/// Pairs a ReelsConfig.ReelsConfiguration value with a resource path string, so
	/// customReelsConfigs maps configurations to paths. Nothing here stops two entries from sharing
	/// a configuration.
	/// </summary>
	[System.Serializable]
	public class CustomReelsConfigs
	{
		public ReelsConfig.ReelsConfiguration configType;
		public string reelsConfigResourcePath;
	}

	/// <summary>
	/// A compile-time constant naming an asset folder, so it is not serialized into each asset and
	/// cannot differ per instance.
	/// </summary>
	public const string FOOTPRINT_PATH = "Assets/Engine/-prefab config/Footprints";
	
	[Header("Slot Machine")]
	public string slotMachine;
	public string defaultInformationMessages;
	public Sprite bonusGameSkipButton;
	public string reelsConfigData;
	public CustomReelsConfigs[] customReelsConfigs;
	public GameObject fxAutoSpin;
	public GameObject fxAutoSpinTablet;
	public GameObject fxAutoSpinEnabled;
	public GameObject fxAutoSpinEnabledTablet;
	public GameObject fxCoin;
	
	[Header("Lobby")]
	public string topBar;
	public string topBarTablet;
	public string bottomBar;
	public string bottomBarTablet;
	public string tiledLobby;
	public string lobbyMap;
	public string tiledLobbyGameSpecificObject;
	public string sideBar;
	public string globalSidebar;
	public string downloadingAnimation;
	public string themeLoadingAnimation;
	public string winnerBonusProgressBar;
	public string winnerBonusProgressBarInGame;
	public string winnerBonusProgressBarInGameTablet;
	public string progressLoadingBar;
	public string tooltip;
	public string locationGate;

	[Header("Dialogs")]
	public string dailyBonus;
	public string cloudSync;
	public string generic;
	public string giftBox;
	public string coinStore;
	public string coinStorePostPurchase;
	public string rewardDialog;
	public string levelUp;
	public string levelUpSlider;
	public string options;
	public string paytable;

	public string vipMain;
	public string vipPopUp;
	public string vipSubscriptionWindow;
	public string vipSubscriptionCoinReward;
	public string vipSubscriptionVipReward;
	public string vipSubscriptionPurchasePopup;

	public string winNotifications;
	public string downloadingAndError;
	public string rateUs;
	public string hourlyBonusPopup;
	public string deviceGuidConflict;
	public string bigTexts;
	/// <summary>
	/// Unlike most neighbouring fields, this is a direct BigWinTextSkin reference rather than a
	/// string.
	/// </summary>
	public BigWinTextSkin genericBigWin;
	public string coinFountain;
	public string coinFountainMega;
	public string coinFountainEpic;
	public string newGameUnlockedScreen;
	public string piggyBankWindow;
	public string mysteryGiftWindow;
	public string mysteryGiftNotif;
	public string winnerBonusWindow;
	public string dailyWheelPostWinPopup;
	public string masteryStarsWindow;
	public string tournamentIsntOverScreen;
	public string dailyStreakReward;
	public string workInProgress;
	public string faq;
	/// <summary>
	/// faqData likewise holds a FaqData object directly, beside the faq string.
	/// </summary>
	public FaqData faqData;
	public string ageGate;
	public string ageGateRanges;
	public string about;
	public string questRewardScreen;
	public string questDifficultyWindow;
	public string questOverviewScreen;
	public string timedQuestStartScreen;
	public string levelUpPopup;
	public string freeMaxBetCountUpScreen;
	public string hourlyBonusWindow;
	public string goldPass;
	public string update;
	public string dailyChallengeWindow;
	public string dailyChallengePopup;
	public string collectableCardWindow;
	public string trophyCardGrantWindow;
	public string vipPromoReward;
	public string trophyCardTutorial;
	public string trophyCardRecycleWindow;
	public string dailyCardEventBar;
	public string dailyCardEventBarHorizontal;

	[Header("Tournament Dialogs")]
	public string betInterstitial;
	public string identityScreen;
	public string rankScreen;
	public string resultsScreen;
	public string lobbyProggressiveCounter;
	public string slotsProgressiveCounter;
	public string progressiveWinDialogTablet;
	public string progressiveWinDialogPhone;
	public string tournamentIcons;
	public string tournamentLobbyBadge;
	public string tournamentLobbyWindow;

	[Header("Vip")]
	public Material _vipColorFontMaterial;
	/// <summary>
	/// Each slot carries its own badge, banner and border sprites plus colours.
	/// </summary>
	public VipLevelSettings[] _vipLevelSettings;
	public string vipLevelInfoPrefab;

	[Header("Pinata")]
	public Sprite[] _pinataSprites;
	public string[] _pinataNames;

	[Header("Trophy Cards")]
	public string trophyCardTrophyPrefab;
	public string trophyCardExtraSprites;
	public string starChestPrefab;

	[Header("Overrides")]
	public FootprintOverride[] footprintOverrides;

	[System.Serializable]
	public class FootprintOverride
	{
		public string gameId;
		public VariableValuePair[] overrides;

		/// <summary>
		/// variableName holds a field name as text, so renaming a field in this class does not
		/// update existing override entries.
		/// </summary>
		[System.Serializable]
		public class VariableValuePair
		{
			public string variableName;
			public string overrideValue;
		}
	}
}
