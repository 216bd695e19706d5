/*
 * Holds the game-wide catalogue of sound and music clips, set in the inspector and grouped by
 * headers, plus the voice-over packs keyed by VoPack. Other components read the fields directly.
 * For example, GenericBigWinSounds takes the three ranged win tables here whenever its own machine
 * tables are empty. Two lookups sit on top of the data: GetSoundForPrize maps a prize type to a
 * reward clip, and GetVoPack scans _voPacks for a pack of a given type.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioPlayerGlobalAudio : MonoBehaviour {

	/// <summary>
	/// None is 0 and means no pack; GetVoPack logs nothing when a None pack is missing.
	/// </summary>
	public enum VoPack
	{
		None = 0,
		Male = 1,
		Female = 2,
	};

	[System.Serializable]
	public class VoPackContainer
	{
		public VoPack type = VoPack.None;
		public AudioVoPack vo;
	};

	public VoPack _defaultVoPack;
	public VoPackContainer[] _voPacks;


	[Header("Lobby and UI")]
	public FCSoundClip _lobbyAmbience;
	
	public FCMusicClip _inGameAmbience;
	
	public FCSoundClip _menuSlideOpenIn;
	public FCSoundClip _menuSlideClosedOut;
	
	public FCSoundClip _uiButtonClick;
	
	public FCSoundClip _themeLockedSound;
	public FCSoundClip _themeEnterSound;
	
	public FCSoundClip _unlockKeyHit;
	public FCSoundClip _unlockPopUp;
	
	public FCSoundClip _unlockMusic;
	public FCSoundClip _unlockLockSpin;
	public FCSoundClip _unlockUnlock;
	
	public FCSoundClip[] _starAccent;
	
	public FCSoundClip _windowOpen;
	public FCSoundClip _windowClose;

	[Header("Coin Sounds")]
	public FCSoundClip[] _coinHit;
	
	public FCSoundClip _coinAccentStart;
	public FCSoundClip _coinAccentEnd;
	public FCSoundClip _coinAccentLoop;
	
	public FCSoundClip _coinRainSound;
	public FCSoundClip _coinBurstSound;
	
	public FCSoundClip _coinRainSound2;
	public FCSoundClip _coinBurstSound2;
	
	public FCSoundClip _diamondAccent;
	
	public FCSoundClip _lobbyCoinLoop;
	public FCSoundClip _lobbyCoinLoopEnd;
	
	[Header("Level Up Sounds")]
	public FCMusicClip _levelUpMainMusic;
	public FCSoundClip _levelUpSecondaryMusic;
	
	public FCSoundClip _levelUpTrigger;
	public FCSoundClip _levelUpReward;
	
	[Header("Daily Bonus Sounds")]
	public FCMusicClip _dailyBonusMusic;
	
	public FCSoundClip _dailyBonusTrigger;
	public FCSoundClip _dailyBonusWooshFail;
	public FCSoundClip[] _dailyBonusWooshWins;
	public FCSoundClip _dailyBonusWooshTotal;
	public FCSoundClip _dailyBonusCounter;
	public FCSoundClip _dailyBonusCollect;
	
	[Header("Prize Sounds")]
	public FCSoundClip _rewardCoins;
	public FCSoundClip _rewardXp;
	public FCSoundClip _rewardVip;
	public FCSoundClip _rewardMaxBet;
	public FCSoundClip _rewardKey;
	
	[Header("Default Slot Machine Sounds")]
	public FCSoundClip[] _defaultReelSpinLoops;
	public FCSoundClip _defaultReelStart;
	public FCSoundClip _defaultExpandingWildSound;
	public FCSoundClip[] _defaultBonusSymbolHits;
	public FCSoundClip[] _defaultScatterSymbolHits;
	public FCSoundClip _defaultWildSymbolHit;
	public FCSoundClip _defaultToScatterSound;
	public FCSoundClip _defaultToBonusSound;
	
	public FCSoundClip _bigWinSound;
	public FCSoundClip _bigWinShowSound;
	public FCSoundClip[] _winLineWoosh;
	public FCSoundClip _jackpotWinner;
	
	[Header("Default Bonus Game Sounds")]
	public FCSoundClip[] _goodPickSounds;
	public FCSoundClip[] _badPickSounds;
	public FCSoundClip[] _pachinkoPegHit;
	public FCSoundClip[] _pachinkoBasketHit;

	[Header("Generic Big Win Sounds")]
	public GenericBigWinSounds.RangedSound[] _rangedWinSounds;
	public GenericBigWinSounds.RangedSound[] _rangedBigWinSounds;
	public GenericBigWinSounds.RangedSound[] _ranged5OAKSounds;

   	[Header("Reel Spin Sounds")]
	public FCSoundClip _lights_SFX_Riser_1;
	public FCSoundClip _lights_SFX_Riser_2;
	public FCSoundClip _lights_SFX_Riser_3;
	public FCSoundClip _lights_SFX_Riser_4;
	public FCSoundClip _lights_normal_stop;
	public FCSoundClip _lights_shing;
	public FCSoundClip _lights_bonus_trigger;
	public FCSoundClip _lights_scatter_trigger;
	public FCSoundClip _lights_nudge_1;
	public FCSoundClip _lights_nudge_2;
	public FCSoundClip _lights_nudge_3;
	public FCSoundClip _lights_nudge_4;
	public FCSoundClip _lights_nudge_5;
	public FCSoundClip _lights_rumble;
	public FCSoundClip _lights_cascade;
	public FCSoundClip _lights_rumble_v2;
	public FCSoundClip _lights_riser_end;
	public FCSoundClip _lights_rumble_v3;
	public FCSoundClip _lights_wild_chance;

	[Header("Lights Bonus Game Sounds")]
	public FCSoundClip _bonusEntranceBgm;
	public FCMusicClip _bonusMusicClip;
	
	public FCSoundClip _textWooshIn;	
	public FCSoundClip _textWooshOut;	
	public FCSoundClip _twinkle;

	public FCSoundClip[] _prizeSpinnerTones;
	
	public FCSoundClip _prizeSelectSound;
	
	public FCSoundClip _prizeWinSound;
	
	public FCSoundClip[] _selectionsRemainingVO;
	
	public FCSoundClip _prizeSpinWhoosh;
	
	
	public FCSoundClip _startBurst;

	[Header("Misc")]
	public FCSoundClip _winnerBonusOnFireSound;

	/// <summary>
	/// Unlisted prize types fall back to the coin clip, the same clip CoinVariableAmount returns.
	/// </summary>
	public FCSoundClip GetSoundForPrize(TreasurePrizeType type)
	{
		switch (type) 
		{
		case TreasurePrizeType.CoinVariableAmount:		return _rewardCoins;
		case TreasurePrizeType.ExperienceVariableAmount:return _rewardXp;
		case TreasurePrizeType.VIPPoints:				return _rewardVip;
		case TreasurePrizeType.MaxBet:					return _rewardMaxBet;
		case TreasurePrizeType.Key:						return _rewardKey;
		}
		return _rewardCoins;
	}
	
	/// <summary>
	/// Linear search. A null array returns null without logging, and a miss logs an error only for
	/// types other than None. With a pack for Male only, asking for Female logs and returns null,
	/// while asking for None returns null quietly.
	/// </summary>
	public AudioVoPack GetVoPack(VoPack type)
	{
		if (_voPacks == null)
		{
			return null;
		}
		
		for (int i = 0; i < _voPacks.Length; i++)
		{
		if (_voPacks[i].type == type)
			{
				return _voPacks[i].vo;
			}
		}
		
		if (type != VoPack.None)
		{
			ZENLANIX.Debug.LogError("AudioPlayerGlobalAudio: No Vo Pack found for type: "+type);
		}
		
		return null;
	}

}
