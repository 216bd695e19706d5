using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

//base class for all user data changes we will try to upload.  the data that makes up this object
//will be stored in an upload log on device so that we can upload it later if we cant upload now
public class PersistedDataChangeInfoBase
{
    /// <summary>
    /// Negative codes are client or server outcomes other than success; UNSET never comes from the
    /// server.
    /// </summary>
    public const int RESULT_UNSET = -5;			// Not set... only on client.
    public const int RESULT_OOS = -4;			// uploading this change would screw us up, so just revert to server values
    public const int RESULT_RETRY = -3;		// server wasn't happy, try again later
    public const int RESULT_SUCCESS = 0;		// success
    
    /// <summary>
    /// Async changes are committed as soon as possible. Each subclass sets this in its constructor,
    /// and the mini-game subclasses inherit true from their base.
    /// </summary>
    public 		bool 	_isAsync;		//is this used to process asyncronously? Commit as soon as possible
    /// <summary>
    /// Built from uid and time in seconds, so two changes by one user in the same second can share
    /// an id.
    /// </summary>
    public		ulong	_cid;	//uid + date in seconds; used as our unique identifier
    public 		string 	_userData;

    public virtual void PrepareChange()
    {
        //does nothing, but potentially can do work such as generating random numbers on the device
    }
}

public class PersistedDataChangeInfoChecksum : PersistedDataChangeInfoBase
{
    public string _checksum;
    
    public PersistedDataChangeInfoChecksum()
    {
        _isAsync = false;
    }
}

#region event changes
public class PersistedDataChangeResult
{
    public 	bool	_success 			= false;
    public	string	_clientError		= null;
    public	string	_internalError		= null;
    public 	ulong	_changeId 			= 0;
    public	int		_numChanges			= 0;
}

//Admin tool
public class PersistedDataChangeInfoAdminTool : PersistedDataChangeInfoBase
{
    public enum Action
    {
        NextTheme = 0,
        IncreaseVipLevel,
        AddKeys,
        ResetKeys
    }

    public Action _action;
    public DateTime _actionTime;

    public int _keysAmount;
    public int _maxCollectionWindowId;

    public PersistedDataChangeInfoAdminTool()
    {
        _isAsync = false;
    }
}

//bonus wheel
public class PersistedDataChangeInfoBonusWheel : PersistedDataChangeInfoBase
{
/// <summary>
/// Presence of this key in the generic store marks a day-advance request; removing it undoes the
/// request.
/// </summary>
const string ADVANCE_ONE_DAY_KEY = "bonus_wheel_advanced_day";

    public TreasurePrizeType _boostType;
    public int				_numSlices	= 0;
    public DateTime 		_spinningTime;
    public TimeSpan			_timeOffset;
    public bool				_fbLoggedIn;
    public int				_numFriends;
    
    public PersistedDataChangeInfoBonusWheel()
    {
        _isAsync = false;
    }

    // Lets devs advance the bonus wheel by one day.
    public static void AdvanceOneDay (Brain brain)
    {
        brain.GetGenericKeyValueCollection().Set(ADVANCE_ONE_DAY_KEY, true);
    }
    
    public static void RecetAdvance(Brain brain)
    {
        brain.GetGenericKeyValueCollection().Remove(ADVANCE_ONE_DAY_KEY);
    }
}

//clawbacks
public class PersistedDataChangeInfoClawback : PersistedDataChangeInfoBase
{
    public FreeGifts	_gift;
    public bool			_isTournament;
    public float		_usdPrice ;
    
    public PersistedDataChangeInfoClawback()
    {
        _isAsync = false;
    }
}

//custom free spin multipliers by developer
public class PersistedDataChangeInfoCustomFreeSpinsMultiplier : PersistedDataChangeInfoBase
{
    /// <summary>
    /// SetMultipliers writes both keys, but ResetMultipliers removes only the starting key, so the
    /// between-spins value stays stored.
    /// </summary>
    public static string STARTING_OPTION_KEY = "free_spins_with_multiplier_starting_option";
    public static string BETWEEN_SPINS_OPTION_KEY = "free_spins_multiplier_between_spins_option";

    public FreeSpinsWithMultipliers.Multipliers _multipliers;

    public static void SetMultipliers(Brain brain, FreeSpinsWithMultipliers.Multipliers multipliers)
    {
        GenericKeyValueCollection genericKeyValueCollection = brain.GetGenericKeyValueCollection();

        genericKeyValueCollection.Set(STARTING_OPTION_KEY, multipliers);
        genericKeyValueCollection.Set(BETWEEN_SPINS_OPTION_KEY, multipliers);
    }

    public static void ResetMultipliers(Brain brain)
    {
        GenericKeyValueCollection genericKeyValueCollection = brain.GetGenericKeyValueCollection();

        genericKeyValueCollection.Remove(STARTING_OPTION_KEY);
    }
}

//daily gifts
public class PersistedDataChangeInfoDailyGift : PersistedDataChangeInfoBase
{
    public DateTime _collectionTime;
    public TimeSpan _timeOffset;
    
    public PersistedDataChangeInfoDailyGift()
    {
        _isAsync = false;
    }
}

//facebook connect or update friend count
public class PersistedDataChangeInfoFacebook : PersistedDataChangeInfoBase
{
    public enum Action
    {
        ConnectToFacebook = 0,
        InfoUpdate
    }

    public Action _action;
    public DateTime _actionTime;
    public string _fbId;
    public int _numFriends;

    public PersistedDataChangeInfoFacebook()
    {
        _isAsync = false;
    }

    /// <summary>
    /// The gift is marked client-only so it is not granted again on a server sync; bypassGiftLimits
    /// lets it through daily gift caps.
    /// </summary>
    public static FreeGifts GiftForConnection(Brain brain, DateTime creationTime)
    {
        return new FreeGifts()
        {
            giftDescription      = "Thanks for connecting to Facebook!",
            giftGuid             = brain._gameConsts.ON_CONNECTED_GIFT_GUID,
            giftSource           = TrackingEventSub1.fb_connect.ToString(),
            isClientOnly	     = true, 		// client only ON_CONNECTED gift - don't give it again!
            bypassGiftLimits     = true,
            prizeId				 = 1001,
            quantity 			 = brain._gameConsts.ON_CONNECTED_COIN_BONUS,
            createdDate 		 = creationTime,
        };
    }
}

//facebook invite gift
public class PersistedDataChangeInfoFacebookInvite : PersistedDataChangeInfoBase
{
    public int friendsInvited;

    public PersistedDataChangeInfoFacebookInvite() //constructor
    {
        _isAsync = false;
    }
}

public class PersistedDataChangeInfoFixUser : PersistedDataChangeInfoBase
{
    public enum Action
    {
        RemovePurchasedSkuPrefixes = 0,
        FixUserCollections,
        ResetFreeSpins
    }
    public Action _action;

    public string _sku_prefix;
    
    public PersistedDataChangeInfoFixUser()
    {
        _isAsync = false;
    }
}

//gifts and tournament gifts
public class PersistedDataChangeInfoGift : PersistedDataChangeInfoBase
{
        public enum Action
        {
            ClaimGiftBoxGift = 0,
            ClaimTournamentGift,
            SendFacebookGift
        }

    public Action		_action;
    public DateTime 	_actionTime;
				
    //gift data
    public FreeGifts	_gift;
    public bool			_fbLoggedIn;
    public int			_numFriends;
    
    public FreeGifts	_tournamentGift1;
    public FreeGifts	_tournamentGift2;
    public TreasurePrizeType _prizeType;
    public string		_senderFbId;
    
    /// <summary>
    /// Gift claims are asynchronous, unlike most other changes here, which commit in order.
    /// </summary>
    public PersistedDataChangeInfoGift()
    {
        _isAsync = true;
    }
}

//level up
public class PersistedDataChangeInfoLevelUp : PersistedDataChangeInfoBase
{
    public const string KEY_PENDING_COLLECTION_ITEM = "pdcv_levelup_pending_collection_item";

    public Tournament   _tournamentData;

    public PersistedDataChangeInfoLevelUp()
    {
        _isAsync = false;
    }
}

//mini game base class
public class PersistedDataChangeInfoMiniGameBase : PersistedDataChangeInfoBase
{
    public double _lastBetAmount;
    public bool _inTournament;
    public Tournament _tournamentData;
    public string _theme;

    public PersistedDataChangeInfoMiniGameBase()
    {
        _isAsync = true;
    }
}

//pachinko
public class PersistedDataChangeInfoMiniGamePachinko : PersistedDataChangeInfoMiniGameBase
{
    private const int countOfBalls = 10;
    
    public double _totalWin;

    public PersistedDataChangeInfoMiniGamePachinko()
    {
    }
}

//progressive pick game
public class PersistedDataChangeInfoMiniGameProgressivePick : PersistedDataChangeInfoMiniGameBase
{
    public int _chestsNumber;
    public int _lives;

    public PersistedDataChangeInfoMiniGameProgressivePick()
    {
    }
}

//options
public class PersistedDataChangeInfoModifyOptions : PersistedDataChangeInfoBase
{
    public bool _music;
    public bool _sounds;
    
    public PersistedDataChangeInfoModifyOptions()
    {
        _isAsync = false;
    }
}

//owed user skus
public class PersistedDataChangeInfoOwedSkus : PersistedDataChangeInfoBase
{
    public enum Action
    {
        Add = 0,
        Remove
    }

    public string _sku;
    public Action _action;
    
    public PersistedDataChangeInfoOwedSkus()
    {
        _isAsync = false;
    }
}
#endregion event changes
