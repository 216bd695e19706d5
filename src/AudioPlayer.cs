/*
 * Plays sound effects and music through a singleton that survives scene loads. It owns a pool of
 * AudioSources for each sound group and the exposed mixer parameters for the music and effects
 * volume. Each public play call builds a PlayParams and starts the PlaySoundClip coroutine. That
 * coroutine drops repeat starts of the same clip name within one frame, waits out any delay and
 * checks that the group is enabled. It then takes a pooled source, routes it to one of this
 * player's mixer groups and watches it until it stops before queueing it again. Fades, stops and
 * pitch glides run as separate coroutines, and a per-source fade controller decides which fade may
 * stop a source. SetGroupEnabled must have been called for a group before anything in it can play,
 * because Awake leaves the enabled table empty.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The last AudioPlayer to run Awake becomes instance. Its pools, fade controllers and lookup
/// tables all live on that object and its child GameObjects.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Fallback length in seconds for the coin accent loop. It is copied into _coinAccentLoopTime
    /// until SetGlobalAudio finds a valid loop clip.
    /// </summary>
    public static readonly float CLASSIC_COIN_SOUND_LENGTH = 0.17f;

    /// <summary>
    /// Picks the source pool, and its integer value becomes the AudioSource priority: Music 0,
    /// Important 1, EverythingElse 2, where Unity treats 0 as the highest. EverythingElse has a
    /// pool size of zero and Awake builds no queue for it, so PlaySoundClip drops sounds sent to
    /// that group.
    /// </summary>
    public enum SoundGroup
    {
        Music,
        Important,
        EverythingElse
    }

    /// <summary>
    /// Sounds are named by fixed integers in blocks. Shared UI, menu and feature sounds sit below
    /// 1000, then each block of a hundred keeps the same offsets for its common entries. Offset 2
    /// is the win accents and offset 4 the reel stop in every block from 1000 to 4000. Unity stores
    /// enum fields by their integer, so renumbering an entry remaps every saved reference to it.
    /// </summary>
    public enum SoundType
    {
        /// <summary>
        /// Zero, so a default-initialised field means no sound.
        /// </summary>
        None = 0,

        // UI
        UI_ButtonClick = 1,
        UI_SpinButtonClick = 2,

        UI_Unlock_Music = 3,
        UI_Unlock_KeyHit = 4,
        UI_Unlock_LockSpin = 5,
        UI_Unlock_Popup = 6,
        UI_Unlock_Unlock = 7,

        // Menu
        Menu_BounceClosed = 100,
        Menu_SlideClosedOut = 101,
        Menu_SlideOpenIn = 102,
        Menu_ThemeSelectorClick = 103,
        Menu_Music = 104,
        Menu_Music_2 = 105,
        Menu_Gift = 106,
        Menu_Coins = 107,
        Menu_PageSlideLeft = 108,
        Menu_PageSlideRight = 109,

        // Buy screen
        BuyScreen_PinDrop = 200,
        BuyScreen_Shuffle = 201,

        //Collection
        Collection_PickedPiece = 600,

        // Bonus game
        Bonus_SymbolHit = 700,
        Bonus_SuspenseSequence = 701,
        Bonus_SuspenseEndBust = 702,
        Bonus_SuspenseEndWin = 703,
        Expanding_Symbol = 704,
        Bonus_SymbolHit1 = 705,
        Bonus_SymbolHit2 = 706,
        Bonus_SymbolHit3 = 707,
        FrenzyMode_Music = 708,

        // base game
        ReelSpinLoop = 709,
        ReelStop = 710,


        //pachinko
        Pachinko_Basket_Low = 750,
        Pachinko_Basket_Medium = 751,
        Pachinko_Basket_High = 752,
        Pachinko_Ball_Recharge = 753,

        // jackpot
        Jackpot_Start = 800,
        Jackpot_ChestOpen = 801,
        Jackpot_ChestClose = 802,
        Jackpot_ShimmerLoop = 803,
        Jackpot_DiceRollStart = 804,
        Jackpot_DiceRollEnd = 805,
        Jackpot_StarExplode = 806,

        // Odyssey
        Reward_Coins = 807,
        Reward_Stars = 808,
        Reward_VIP = 809,
        Reward_MaxBet = 810,
        Reward_Key = 811,

        // Big win
        BigWin = 875,
        WinAccent1 = 900,
        WinAccent2 = 901,
        WinAccent3 = 902,
        WinAccents = 903,
		WinAccentBig = 904,
		CoinAccent = 905,
		CoinAccentEnd = 906,
        StarAccent = 907,
        WinLineWhoosh = 908,
        StarAccentEnd = 909,
        CoinHit = 910,
        BonusFlyBy = 911,
        GenericBigWin1 = 912,
        GenericBigWin2 = 913,
        GenericBigWin3 = 914,
        GenericBigWin4 = 915,
        GenericBigWin5 = 916,
        GenericBigWin6 = 917,
        Bonus_PickGood_1 = 918,
        Bonus_PickGood_2 = 919,
        Bonus_PickGood_3 = 920,
        Bonus_PickGood_4 = 921,
        Bonus_PickGood_5 = 922,
        Bonus_PickBad_1 = 923,
        Bonus_PickBad_2 = 924,
        Bonus_PickBad_3 = 925,
        GenericBigWin0 = 926,
        GenericBigWinStart = 927,
        GenericBigWin7 = 928,
        GenericBigWin8 = 929,
        GenericBigWin9 = 930,
		CoinAccentStart = 931,
		CoinAccentLoop = 932,

		// Boost
		BoostAccent = 950,

        // CoinScrape
        BonusWheel_BgMusic = 970,
        BonusWheel_ButtonClickChime = 971,
        BonusWheel_DailyUpgradeAppearLand = 972,
        BonusWheel_PaddleClickSingle = 973,
        BonusWheel_PrizeSelectEnding = 974,
        BonusWheel_SpinButtonTextAppear = 975,
        BonusWheel_WheelSpinSequence = 976,
        BonusWheel_WheelTiltWhoosh = 977,

        // 1000 Griffin
        MusicLoop_1000 = 1000,
        BonusGame_MusicLoop_1000 = 1001,
        WinAccents_1000 = 1002,
        Reel_Start_1000 = 1003,
        Reel_Stop_1000 = 1004,
        Reel_FinalStop_1000 = 1005,
        Pachinko_Peg_Bounce_1000 = 1006,
        Expanding_Symbol_1000 = 1007,

        // 1100 Transylvanion
        MusicLoop_1100 = 1100,
        BonusGame_MusicLoop_1100 = 1101,
        WinAccents_1100 = 1102,
        Reel_Start_1100 = 1103,
        Reel_Stop_1100 = 1104,
        Reel_FinalStop_1100 = 1105,
        Pachinko_Peg_Bounce_1100 = 1106,
        Special_ToFreeSpins_1100 = 1107,		//to free spin foreshadowing
        Special_FromFreeSpins_1100 = 1108,		//from free spins foreshadowing
        Special_WildHit_1100 = 1109,
        Special_SpinLoop_1100 = 1110,			//bar pull spin
        Special_ReelSpinLoop_1100 = 1111,		//springing spin loop vs basic spin loop
        Special_SuspenseSequence_1100 = 1112,	//free spins intro
        Special_BigWin_1100 = 1113,				//Big win hit +show
        Special_BigWinMusic_Medium_1100 = 1114,	//Music for Big win medium
        Special_BigWinMusic_Big_1100 = 1115,	//Music for Big win big
        Special_BigWinMusic_Huge_1100 = 1116,	//music for big win huge
        Special_ScatterHit_1_1100 = 1117,		//Similer show but bigger chime pitches
        Special_ScatterHit_2_1100 = 1118,
        Special_ScatterHit_3_1100 = 1119,
        Special_ToBonusGame_1100 = 1120,
        Special_BonusHit_1_1100 = 1121,			//bonus game foreshadowing hit	
        Special_BonusHit_2_1100 = 1122,
        Special_BonusHit_3_1100 = 1123,
        Special_Bg_Long_1100 = 1124,			//beginning of Free spins music
        Special_Bg_Short_1100 = 1125,			//Main PAytable music during freespins
        Special_Mid7Hit_1100 = 1126,			//Mid seven hit only in free spins
        Special_WildFull_1100 = 1127,			//when reels have all wilds (nudged)


        // 1200 Ninja Fox
        MusicLoop_1200 = 1200,
        BonusGame_MusicLoop_1200 = 1201,
        WinAccents_1200 = 1202,
        Reel_Start_1200 = 1203,
        Reel_Stop_1200 = 1204,
        Reel_FinalStop_1200 = 1205,
        Pachinko_Peg_Bounce_1200 = 1206,

        // 1300 Firefly Friends
        MusicLoop_1300 = 1300,
        BonusGame_MusicLoop_1300 = 1301,
        WinAccents_1300 = 1302,
        Reel_Start_1300 = 1303,
        Reel_Stop_1300 = 1304,
        Reel_FinalStop_1300 = 1305,
        Pachinko_Peg_Bounce_1300 = 1306,
        Special_ToFreeSpins_1300 = 1307,
        Special_FromFreeSpins_1300 = 1308,
        Special_WildHit_1300 = 1309,
        Special_SpinLoop_1300 = 1310,
        Special_ReelSpinLoop_1300 = 1311,
        Special_SuspenseSequence_1300 = 1312,
        Special_BigWin_1300 = 1313,
        Special_BigWinMusic_Medium_1300 = 1314,
        Special_BigWinMusic_Big_1300 = 1315,
        Special_BigWinMusic_Huge_1300 = 1316,
        Special_ScatterHit_1_1300 = 1317,
        Special_ScatterHit_2_1300 = 1318,
        Special_ScatterHit_3_1300 = 1319,
        Special_ToBonusGame_1300 = 1320,
        Special_BonusHit_1_1300 = 1321,
        Special_BonusHit_2_1300 = 1322,
        Special_BonusHit_3_1300 = 1323,
        Special_FreeSpinsMusicLoop_1300 = 1324,
        Special_ExpandingWild_1300 = 1325,

        // 1400 Slippery Pete
        MusicLoop_1400 = 1400,
        BonusGame_MusicLoop_1400 = 1401,
        WinAccents_1400 = 1402,
        Reel_Start_1400 = 1403,
        Reel_Stop_1400 = 1404,
        Reel_FinalStop_1400 = 1405,
        Pachinko_Peg_Bounce_1400 = 1406,

        // 1500 EmmaPotion
        MusicLoop_1500 = 1500,
        BonusGame_MusicLoop_1500 = 1501,
        WinAccents_1500 = 1502,
        Reel_Start_1500 = 1503,
        Reel_Stop_1500 = 1504,
        Reel_FinalStop_1500 = 1505,
        Pachinko_Peg_Bounce_1500 = 1506,
        Special_ToFreeSpins_1500 = 1507,
        Special_FromFreeSpins_1500 = 1508,
        Special_WildHit_1500 = 1509,
        Special_SpinLoop_1500 = 1510,
        Special_ReelSpinLoop_1500 = 1511,
        Special_SuspenseSequence_1500 = 1512,
        Special_BigWin_1500 = 1513,
        Special_BigWinMusic_Medium_1500 = 1514,
        Special_BigWinMusic_Big_1500 = 1515,
        Special_BigWinMusic_Huge_1500 = 1516,
        Special_ScatterHit_1_1500 = 1517,
        Special_ScatterHit_2_1500 = 1518,
        Special_ScatterHit_3_1500 = 1519,
        Special_ToBonusGame_1500 = 1520,
        Special_BonusHit_1_1500 = 1521,
        Special_BonusHit_2_1500 = 1522,
        Special_BonusHit_3_1500 = 1523,
        Special_FreeSpinsMusicLoop_1500 = 1524,

        // 1600 Wild Cap'n Blackjack
        MusicLoop_1600 = 1600,
        BonusGame_MusicLoop_1600 = 1601,
        WinAccents_1600 = 1602,
        Reel_Start_1600 = 1603,
        Reel_Stop_1600 = 1604,
        Reel_FinalStop_1600 = 1605,
        Pachinko_Peg_Bounce_1600 = 1606,

        // 1700 Bubble Mania
        MusicLoop_1700 = 1700,
        BonusGame_MusicLoop_1700 = 1701,
        WinAccents_1700 = 1702,
        Reel_Start_1700 = 1703,
        Reel_Stop_1700 = 1704,
        Reel_FinalStop_1700 = 1705,
        Pachinko_Peg_Bounce_1700 = 1706,
        Special_ToFreeSpins_1700 = 1707,
        Special_FromFreeSpins_1700 = 1708,
        Special_WildHit_1700 = 1709,
        Special_SpinLoop_1700 = 1710,
        Special_ReelSpinLoop_1700 = 1711,
        Special_SuspenseSequence_1700 = 1712,
        Special_BigWin_1700 = 1713,
        Special_BigWinMusic_Medium_1700 = 1714,
        Special_BigWinMusic_Big_1700 = 1715,
        Special_BigWinMusic_Huge_1700 = 1716,
        Special_ScatterHit_1_1700 = 1717,
        Special_ScatterHit_2_1700 = 1718,
        Special_ScatterHit_3_1700 = 1719,
        Special_ToBonusGame_1700 = 1720,
        Special_BonusHit_1_1700 = 1721,
        Special_BonusHit_2_1700 = 1722,
        Special_BonusHit_3_1700 = 1723,
        Special_Bg_Long_1700 = 1724,		//beginning of Free spins music
        Special_Bg_Short_1700 = 1725,		//Main PAytable music during freespins
        Special_Mid7Hit_1700 = 1726,		//Mid seven hit only in free spins
        Special_FreeSpinsMusicLoop_1700 = 1727,

        // 1800 Taisho
        MusicLoop_1800 = 1800,
        BonusGame_MusicLoop_1800 = 1801,
        WinAccents_1800 = 1802,
        Reel_Start_1800 = 1803,
        Reel_Stop_1800 = 1804,
        Reel_FinalStop_1800 = 1805,
        Pachinko_Peg_Bounce_1800 = 1806,
        Special_ToFreeSpins_1800 = 1807, //to free spin foreshadowing	
        Special_FromFreeSpins_1800 = 1808, //from free spins foreshadowing		
        Special_ScatterHit_1_1800 = 1809,
        Special_WildHit_1800 = 1810,
        Special_SpinLoop_1800 = 1811, //bar pull spin
        Special_ReelSpinLoop_1800 = 1812, //springing spin loop vs basic spin loop
        Special_BigWin_1800 = 1813, //Big win hit +show
        Special_BigWinMusic_Medium_1800 = 1814, //Music for Big win medium
        Special_BigWinMusic_Big_1800 = 1815, //Music for Big win big
        Special_BigWinMusic_Huge_1800 = 1816, //music for big win huge
        Special_SuspenseSequence_1800 = 1817, //free spins intro
        Special_ScatterHit_2_1800 = 1818,
        Special_ScatterHit_3_1800 = 1819,
        Special_FreeSpinsMusicLoop_1800 = 1820,

        // 1900 Genie Jackpots Wishmaker
        MusicLoop_1900 = 1900,
        BonusGame_MusicLoop_1900 = 1901,
        WinAccents_1900 = 1902,
        Reel_Start_1900 = 1903,
        Reel_Stop_1900 = 1904,
        Reel_FinalStop_1900 = 1905,
        Pachinko_Peg_Bounce_1900 = 1906,
        Special_ToFreeSpins_1900 = 1907,
        Special_FromFreeSpins_1900 = 1908,
        Special_WildHit_1900 = 1909,
        Special_SpinLoop_1900 = 1910,
        Special_ReelSpinLoop_1900 = 1911,
        Special_SuspenseSequence_1900 = 1912,
        Special_BigWin_1900 = 1913,
        Special_BigWinMusic_Medium_1900 = 1914,
        Special_BigWinMusic_Big_1900 = 1915,
        Special_BigWinMusic_Huge_1900 = 1916,
        Special_ScatterHit_1_1900 = 1917,
        Special_ScatterHit_2_1900 = 1918,
        Special_ScatterHit_3_1900 = 1919,
        Special_ToBonusGame_1900 = 1920,
        Special_BonusHit_1_1900 = 1921,
        Special_BonusHit_2_1900 = 1922,
        Special_BonusHit_3_1900 = 1923,
        Special_FreeSpins_1900 = 1924,

        // 2000 Genie Jackpots
        MusicLoop_2000 = 2000,
        BonusGame_MusicLoop_2000 = 2001,
        WinAccents_2000 = 2002,
        Reel_Start_2000 = 2003,
        Reel_Stop_2000 = 2004,
        Reel_FinalStop_2000 = 2005,
        Pachinko_Peg_Bounce_2000 = 2006,
        Special_ToFreeSpins_2000 = 2007,
        Special_FromFreeSpins_2000 = 2008,
        Special_WildHit_2000 = 2009,
        Special_SpinLoop_2000 = 2010,
        Special_ReelSpinLoop_2000 = 2011,
        Special_SuspenseSequence_2000 = 2012,
        Special_BigWin_2000 = 2013,
        Special_BigWinMusic_Medium_2000 = 2014,
        Special_BigWinMusic_Big_2000 = 2015,
        Special_BigWinMusic_Huge_2000 = 2016,
        Special_ScatterHit_1_2000 = 2017,
        Special_ScatterHit_2_2000 = 2018,
        Special_ScatterHit_3_2000 = 2019,
        Special_ToBonusGame_2000 = 2020,
        Special_BonusHit_1_2000 = 2021,
        Special_BonusHit_2_2000 = 2022,
        Special_BonusHit_3_2000 = 2023,
        Special_FreeSpins_2000 = 2024,

        // 2100 Aztec Fire
        MusicLoop_2100 = 2100,
        BonusGame_MusicLoop_2100 = 2101,
        WinAccents_2100 = 2102,
        Reel_Start_2100 = 2103,
        Reel_Stop_2100 = 2104,
        Reel_FinalStop_2100 = 2105,
        Pachinko_Peg_Bounce_2100 = 2106,
        Special_ToFreeSpins_2100 = 2107,
        Special_FromFreeSpins_2100 = 2108,
        Special_WildHit_2100 = 2109,
        Special_SpinLoop_2100 = 2110,
        Special_ReelSpinLoop_2100 = 2111,
        Special_SuspenseSequence_2100 = 2112,
        Special_BigWin_2100 = 2113,
        Special_BigWinMusic_Medium_2100 = 2114,
        Special_BigWinMusic_Big_2100 = 2115,
        Special_BigWinMusic_Huge_2100 = 2116,
        Special_ScatterHit_1_2100 = 2117,
        Special_ScatterHit_2_2100 = 2118,
        Special_ScatterHit_3_2100 = 2119,
        Special_ToBonusGame_2100 = 2120,
        Special_BonusHit_1_2100 = 2121,
        Special_BonusHit_2_2100 = 2122,
        Special_BonusHit_3_2100 = 2123,
        Special_FreeSpins_2100 = 2124,
        Special_Animation_Full_Land_2100 = 2125,
        Special_Animation_Splash_Off_2100 = 2126,
        Special_Animation_Splash_On_2100 = 2127,
        Special_TigerHit_1_2100 = 2128,
        Special_TigerHit_2_2100 = 2129,
        Special_TigerHit_3_2100 = 2130,
        Special_TigerWin_2100 = 2131,

        // 2200 Easter
        MusicLoop_2200 = 2200,
        BonusGame_MusicLoop_2200 = 2201,
        WinAccents_2200 = 2202,
        Reel_Start_2200 = 2203,
        Reel_Stop_2200 = 2204,
        Reel_FinalStop_2200 = 2205,
        Pachinko_Peg_Bounce_2200 = 2206,
        Special_ToFreeSpins_2200 = 2207,
        Special_FromFreeSpins_2200 = 2208,
        Special_WildHit_2200 = 2209,
        Special_SpinLoop_2200 = 2210,
        Special_ReelSpinLoop_2200 = 2211,
        Special_SuspenseSequence_2200 = 2212,
        Special_BigWin_2200 = 2213,
        Special_BigWinMusic_Medium_2200 = 2214,
        Special_BigWinMusic_Big_2200 = 2215,
        Special_BigWinMusic_Huge_2200 = 2216,
        Special_ScatterHit_1_2200 = 2217,
        Special_ScatterHit_2_2200 = 2218,
        Special_ScatterHit_3_2200 = 2219,
        Special_ToBonusGame_2200 = 2220,
        Special_FreeSpins_2200 = 2221,
        Special_MultiplierReveal_01_2200 = 2222,
        Special_MultiplierReveal_02_2200 = 2223,
        Special_MultiplierReveal_03_2200 = 2224,
        Special_RedPacked_01_2200 = 2225,
        Special_RedPacked_02_2200 = 2226,

        // 2300 Gatsby
        MusicLoop_2300 = 2300,
        BonusGame_MusicLoop_2300 = 2301,
        WinAccents_2300 = 2302,
        Reel_Start_2300 = 2303,
        Reel_Stop_2300 = 2304,
        Reel_FinalStop_2300 = 2305,
        Pachinko_Peg_Bounce_2300 = 2306,

        // 2400 Zherotown
        MusicLoop_2400 = 2400,
        BonusGame_MusicLoop_2400 = 2401,
        WinAccents_2400 = 2402,
        Reel_Start_2400 = 2403,
        Reel_Stop_2400 = 2404,
        Reel_FinalStop_2400 = 2405,
        Pachinko_Peg_Bounce_2400 = 2406,

        // 2500 Tiger Tiger
        MusicLoop_2500 = 2500,
        BonusGame_MusicLoop_2500 = 2501,
        WinAccents_2500 = 2502,
        Reel_Start_2500 = 2503,
        Reel_Stop_2500 = 2504,
        Reel_FinalStop_2500 = 2505,
        Pachinko_Peg_Bounce_2500 = 2506,

        // 2600 Catch a Thief
        MusicLoop_2600 = 2600,
        BonusGame_MusicLoop_2600 = 2601,
        WinAccents_2600 = 2602,
        Reel_Start_2600 = 2603,
        Reel_Stop_2600 = 2604,
        Reel_FinalStop_2600 = 2605,
        Pachinko_Peg_Bounce_2600 = 2606,

        // 2700 Stone N Bones
        MusicLoop_2700 = 2700,
        BonusGame_MusicLoop_2700 = 2701,
        WinAccents_2700 = 2702,
        Reel_Start_2700 = 2703,
        Reel_Stop_2700 = 2704,
        Reel_FinalStop_2700 = 2705,
        Pachinko_Peg_Bounce_2700 = 2706,

        // 2800 March Madness
        MusicLoop_2800 = 2800,
        BonusGame_MusicLoop_2800 = 2801,
        WinAccents_2800 = 2802,
        Reel_Start_2800 = 2803,
        Reel_Stop_2800 = 2804,
        Reel_FinalStop_2800 = 2805,
        Pachinko_Peg_Bounce_2800 = 2806,

        // 2900 Chilli Gong
        MusicLoop_2900 = 2900,
        BonusGame_MusicLoop_2900 = 2901,
        WinAccents_2900 = 2902,
        Reel_Start_2900 = 2903,
        Reel_Stop_2900 = 2904,
        Reel_FinalStop_2900 = 2905,
        Pachinko_Peg_Bounce_2900 = 2906,

        // 3000 Wishmaker
        MusicLoop_3000 = 3000,
        BonusGame_MusicLoop_3000 = 3001,
        WinAccents_3000 = 3002,
        Reel_Start_3000 = 3003,
        Reel_Stop_3000 = 3004,
        Reel_FinalStop_3000 = 3005,
        Pachinko_Peg_Bounce_3000 = 3006,

        // 3100 Hot Chilli Gong
        MusicLoop_3100 = 3100,
        BonusGame_MusicLoop_3100 = 3101,
        WinAccents_3100 = 3102,
        Reel_Start_3100 = 3103,
        Reel_Stop_3100 = 3104,
        Reel_FinalStop_3100 = 3105,
        Pachinko_Peg_Bounce_3100 = 3106,

        // 3200 Hawaii
        MusicLoop_3200 = 3200,
        BonusGame_MusicLoop_3200 = 3201,
        WinAccents_3200 = 3202,
        Reel_Start_3200 = 3203,
        Reel_Stop_3200 = 3204,
        Reel_FinalStop_3200 = 3205,
        Pachinko_Peg_Bounce_3200 = 3206,

        // 3300 Cluck 'N' Roll
        MusicLoop_3300 = 3300,
        BonusGame_MusicLoop_3300 = 3301,
        WinAccents_3300 = 3302,
        Reel_Start_3300 = 3303,
        Reel_Stop_3300 = 3304,
        Reel_FinalStop_3300 = 3305,
        Pachinko_Peg_Bounce_3300 = 3306,

        // 3400 Arabian
        MusicLoop_3400 = 3400,
        BonusGame_MusicLoop_3400 = 3401,
        WinAccents_3400 = 3402,
        Reel_Start_3400 = 3403,
        Reel_Stop_3400 = 3404,
        Reel_FinalStop_3400 = 3405,
        Pachinko_Peg_Bounce_3400 = 3406,

        // 3500 Jungle Queen
        MusicLoop_3500 = 3500,
        BonusGame_MusicLoop_3500 = 3501,
        WinAccents_3500 = 3502,
        Reel_Start_3500 = 3503,
        Reel_Stop_3500 = 3504,
        Reel_FinalStop_3500 = 3505,
        Pachinko_Peg_Bounce_3500 = 3506,

        // 3600 Catch a Thief
        MusicLoop_3600 = 3600,
        BonusGame_MusicLoop_3600 = 3601,
        WinAccents_3600 = 3602,
        Reel_Start_3600 = 3603,
        Reel_Stop_3600 = 3604,
        Reel_FinalStop_3600 = 3605,
        Pachinko_Peg_Bounce_3600 = 3606,

        // 3700 Cluck
        MusicLoop_3700 = 3700,
        BonusGame_MusicLoop_3700 = 3701,
        WinAccents_3700 = 3702,
        Reel_Start_3700 = 3703,
        Reel_Stop_3700 = 3704,
        Reel_FinalStop_3700 = 3705,
        Pachinko_Peg_Bounce_3700 = 3706,

        // 3800 Genie Potions
        MusicLoop_3800 = 3800,
        BonusGame_MusicLoop_3800 = 3801,
        WinAccents_3800 = 3802,
        Reel_Start_3800 = 3803,
        Reel_Stop_3800 = 3804,
        Reel_FinalStop_3800 = 3805,
        Pachinko_Peg_Bounce_3800 = 3806,

        // 3900 Thor's Fury
        MusicLoop_3900 = 3900,
        BonusGame_MusicLoop_3900 = 3901,
        WinAccents_3900 = 3902,
        Reel_Start_3900 = 3903,
        Reel_Stop_3900 = 3904,
        Reel_FinalStop_3900 = 3905,
        Pachinko_Peg_Bounce_3900 = 3906,

        // 4000 Willy's Farm
        MusicLoop_4000 = 4000,
        BonusGame_MusicLoop_4000 = 4001,
        WinAccents_4000 = 4002,
        Reel_Start_4000 = 4003,
        Reel_Stop_4000 = 4004,
        Reel_FinalStop_4000 = 4005,
        Pachinko_Peg_Bounce_4000 = 4006,
    }

    /// <summary>
    /// Holds everything PlaySoundClip needs for one play request. Being a struct, it is copied into
    /// the coroutine, so the mixer remapping done there never reaches the caller's value.
    /// </summary>
    public struct PlayParams
    {
        public AudioClip clip;
        public SoundGroup group;
        public bool looping;
        public AudioMixerGroup mixer;
        public float delay;
        public System.Action<AudioSource> sourceCb;
        /// <summary>
        /// Start offset in seconds, converted to samples when the clip starts; only values above
        /// zero are applied.
        /// </summary>
        public float jumpToTimeInClip;
        public float pan;
        public float pitch;
        public float volume;
        public System.Action<AudioSource> finishCb;
        public System.Action<AudioSource> almostFinishCb;
        /// <summary>
        /// Seconds after playback starts at which the source is dropped to silence in one frame and
        /// stopped. Zero lets a one-shot run out and keeps a loop playing until something else
        /// stops it.
        /// </summary>
        public float stopAfterTime;
        /// <summary>
        /// Music only: skips the one-second fade in from silence.
        /// </summary>
        public bool noFadeUp;
        /// <summary>
        /// Seconds before the clip's end at which almostFinishCb fires. With the 1.5 default, an
        /// early callback is only scheduled for clips longer than 2 seconds.
        /// </summary>
        public float almostFinishCbDelta;
        /// <summary>
        /// Passed to the stopAfterTime fade so that it also waits for the clip name's recorded end
        /// time, which a later same-frame loop request may have pushed back.
        /// </summary>
        public bool checkSoundDict;

        /// <summary>
        /// Effect defaults: Important group, looping and mixer taken from the clip, unit pitch and
        /// volume. The clip's own _volume is not applied here; PlaySoundEffect multiplies it in.
        /// </summary>
        public PlayParams(FCSoundClip clip)
        {
            this.clip = clip._audioClip;
            group = SoundGroup.Important;
            looping = clip._looping;
            mixer = clip._mixer;
            delay = 0f;
            sourceCb = null;
            jumpToTimeInClip = 0f;
            pan = 0f;
            pitch = 1f;
            volume = 1f;
            finishCb = null;
            almostFinishCb = null;
            stopAfterTime = 0f;
            noFadeUp = false;
            almostFinishCbDelta = 1.5f;
            checkSoundDict = false;
        }

        /// <summary>
        /// Music defaults: Music group, and looping is set true regardless of the clip.
        /// </summary>
        public PlayParams(FCMusicClip clip)
        {
            this.clip = clip._audioClip;
            group = SoundGroup.Music;
            looping = true;
            mixer = clip._mixer;
            delay = 0f;
            sourceCb = null;
            jumpToTimeInClip = 0f;
            pan = 0f;
            pitch = 1f;
            volume = 1f;
            finishCb = null;
            almostFinishCb = null;
            stopAfterTime = 0f;
            noFadeUp = false;
            almostFinishCbDelta = 1.5f;
            checkSoundDict = false;
        }
    }

    public System.Action<PlayParams> OnSoundPlay;
    public System.Action<PlayParams> OnSoundStop;

    /// <summary>
    /// Multiplied into a source's volume once, when its clip starts, so changing it later does not
    /// touch sources already playing.
    /// </summary>
    [Range(0f, 1f)]
    public float _masterVolumeSound = 1f;
    /// <summary>
    /// Decibel levels read from musicVolume and sfxVolume in Awake; FadeMixerCor fades up to them.
    /// </summary>
    public float _maxMusicVolume = 0f;
    public float _maxSFXVolume = 0f;

    // Audio sources grouped by sound group
    Dictionary<SoundGroup, Queue<AudioSource>> _sources = new Dictionary<SoundGroup, Queue<AudioSource>>();
    /// <summary>
    /// Only SetGroupEnabled fills this. PlaySoundClip drops any sound whose group has no entry
    /// here.
    /// </summary>
    Dictionary<SoundGroup, bool> _groupEnabled = new Dictionary<SoundGroup, bool>();

    // Define the number of sound that can be played from each pool
    Dictionary<SoundGroup, int> _poolSizes = new Dictionary<SoundGroup, int>()
    {
        {SoundGroup.EverythingElse, 0},
        {SoundGroup.Important, 20},
        {SoundGroup.Music, 1}
    };

    /// <summary>
    /// Latest pooled source playing each looping clip, keyed by clip name; a second loop of the
    /// same name replaces the first entry. ChangePitchOfLoopingClipCor only acts on names still
    /// listed here. StopSoundClipCor removes the name when it fades a looping source.
    /// </summary>
    Dictionary<string, AudioSource> _loopingSounds = new Dictionary<string, AudioSource>();
    /// <summary>
    /// One fade controller per pooled source, created along with the pool. Its fading flag marks
    /// which fade coroutine currently owns that source's volume.
    /// </summary>
    Dictionary<AudioSource, AudioFadeController> _fadeControllers = new Dictionary<AudioSource, AudioFadeController>();

    /// <summary>
    /// Pooled Music source used by the latest music request. FadeAudioSource will not fade it while
    /// the saved sounds setting is off, and the low-pass filter is attached to its GameObject.
    /// </summary>
    public AudioSource _musicAudioSource;
    public bool _musicFaded = false;

    public AudioMixer _masterMixer;
    public AudioMixerGroup _sfxDefaultMixerGroup;
    public AudioMixerGroup _musicDefaultMixerGroup;
    public AudioMixerGroup _importantDefaultMixerGroup;
    public AudioMixerGroup _coinSoundsMixerGroup;
    public AudioMixerGroup _secondaryMusicMixerGroup;
    public AudioMixerGroup _duckableSfxMixerGroup;

    // Global audio members
    [HideInInspector]
    public AudioPlayerGlobalAudio _globalAudio;
    /// <summary>
    /// VO pack chosen in SetGlobalAudio; hasVO checks it for null.
    /// </summary>
    public AudioVoPack _globalVo;

    /// <summary>
    /// Filled by LoadLobbyMusic on the first PlayLobbyMusic call and reused by later calls.
    /// </summary>
    AudioClip _lobbyMusic;

    /// <summary>
    /// Maps a clip name to the frame time it was last started and how long it was asked to play. It
    /// is used to drop same-frame duplicates and as the end time a checked fade waits for. Entries
    /// are overwritten but only removed by ClearSoundsPlayingDictionary.
    /// </summary>
    Dictionary<string, PlayingSfx> _soundsPlayingDictionary = new Dictionary<string, PlayingSfx>();

    /// <summary>
    /// Shared low-pass filter on the music source, and the number of callers that currently want
    /// it.
    /// </summary>
    AudioLowPassFilter _lowPass;
    int _lowPassCount = 0;

    /// <summary>
    /// Static, so it is shared by every instance; it starts at CLASSIC_COIN_SOUND_LENGTH.
    /// </summary>
    public static float _coinAccentLoopTime = CLASSIC_COIN_SOUND_LENGTH;

    /// <summary>
    /// Stores the global audio set and selects its default VO pack. When the coin accent loop clip
    /// is valid, it replaces _coinAccentLoopTime with that clip's length; otherwise the previous
    /// value stays.
    /// </summary>
    internal void SetGlobalAudio(AudioPlayerGlobalAudio globalAudio)
    {
        _globalAudio = globalAudio;
        _globalVo = _globalAudio.GetVoPack(_globalAudio._defaultVoPack);
        if (FCSoundClip.IsValid(_globalAudio._coinAccentLoop))
            _coinAccentLoopTime = _globalAudio._coinAccentLoop._audioClip.length;
    }

    /// <summary>
    /// True only when the VO pack picked in SetGlobalAudio is not null.
    /// </summary>
    public bool hasVO
    {
        get { return _globalVo != null; }
    }

    public static AudioPlayer instance;

    /// <summary>
    /// Lets callers check before a play call that a player exists and the clip passes
    /// FCSoundClip.IsValid.
    /// </summary>
    public static bool CanPlay(FCSoundClip fcClip)
    {
        return instance != null && FCSoundClip.IsValid(fcClip);
    }

    /// <summary>
    /// Makes this object persistent and the singleton, then rebuilds the pools: one Music source
    /// and twenty Important sources as children. The mixer levels are read here, before any
    /// FadeMixer call can change them, so they hold the levels the mixer had at startup.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        instance = this;

        _groupEnabled.Clear();
        _sources.Clear();

        _fadeControllers.Clear();

        // create groups
        CreateAudioSources(SoundGroup.Music);
        CreateAudioSources(SoundGroup.Important);

        // Set default Mixer Volumes
        _masterMixer.GetFloat("musicVolume", out _maxMusicVolume);
        _masterMixer.GetFloat("sfxVolume", out _maxSFXVolume);

        if (!Application.isPlaying)
            return;
    }

    void Start()
    {
    }

    #region fields and methods

    /// <summary>
    /// Builds the queue for one group with _poolSizes[group] new child AudioSources, each
    /// registered with its own fade controller. Calling it twice for the same group throws, because
    /// Dictionary.Add rejects a duplicate key; Awake clears the tables first.
    /// </summary>
    void CreateAudioSources(SoundGroup group)
    {
        Queue<AudioSource> audioSources = new Queue<AudioSource>();
        _sources.Add(group, audioSources);
        for (int i = 0; i < _poolSizes[group]; i++)
        {
            // The queue's current count numbers the objects, for example "audio source: Important
            // 0" up to "audio source: Important 19".
            var go = new GameObject("audio source: " + group.ToString() + " " + audioSources.Count);
            go.transform.parent = transform;

            var audioSource = go.AddComponent<AudioSource>();
            audioSources.Enqueue(audioSource);
            _fadeControllers.Add(audioSource, new AudioFadeController());
        }
    }

    /// <summary>
    /// Forgets every recorded start. A clip started this frame can then be started again, and
    /// checked fades stop waiting because their clip name is no longer found.
    /// </summary>
    public void ClearSoundsPlayingDictionary()
    {
        _soundsPlayingDictionary.Clear();
    }

    /// <summary>
    /// With nothing loaded and no load running, this starts the async load and returns.
    /// LoadLobbyMusic calls back in once the clip and MusicController are ready. That second pass
    /// wraps the clip in a new FCMusicClip and hands it to MusicController rather than to
    /// PlayMusic.
    /// </summary>
    public void PlayLobbyMusic()
    {
        if (_lobbyMusic == null && _loadLobbyMusicCor == null)
        {
            _loadLobbyMusicCor = LoadLobbyMusic();
            StartCoroutine(_loadLobbyMusicCor);
            return;
        }
        var musicClip = new FCMusicClip();
        musicClip._audioClip = _lobbyMusic;
        MusicController.instance.Play(musicClip, false);
    }

    /// <summary>
    /// Non-null while a lobby music load is running, which keeps PlayLobbyMusic from starting a
    /// second load.
    /// </summary>
    IEnumerator _loadLobbyMusicCor;

    /// <summary>
    /// Polls the Resources request once a frame, then waits for MusicController to exist. The
    /// reference is cleared only after the inner PlayLobbyMusic call, so that call takes the play
    /// branch instead of starting another load, even if the asset did not come back as an
    /// AudioClip.
    /// </summary>
    IEnumerator LoadLobbyMusic()
    {
        var goRequest = Resources.LoadAsync("LobbyTrack_Music");
        while (goRequest.isDone == false)
        {
            yield return 1;
        }

        _lobbyMusic = goRequest.asset as AudioClip;

        while (MusicController.instance == null)
        {
            yield return 1;
        }
        PlayLobbyMusic();
        _loadLobbyMusicCor = null;
    }

    /// <summary>
    /// Runs one play request from start to end and keeps the pooled source until it stops, so a
    /// looping sound holds its source until a fade or Stop ends it. Exits before the dequeue leave
    /// the pool untouched. Once dequeued, a source goes back only after isPlaying turns false and
    /// the callbacks have run.
    /// </summary>
    IEnumerator PlaySoundClip(PlayParams p)
    {
        if (p.clip == null)
            yield break;

        // Nothing plays while the slot machine runs its gameplay simulator.
        if (SlotMachine.instance != null && SlotMachine.instance._gameplaySimulator)
        {
            yield break;
        }

        // Same-frame guard. Time.time is fixed within a frame, so a second request for a clip name
        // in the same frame is dropped. If that duplicate is a loop asking for a longer
        // stopAfterTime, the recorded play time grows, so a checked fade waits for the longer run.
        // For example, requests of 2 and then 5 seconds leave an end time of start plus 5.
        if (_soundsPlayingDictionary.ContainsKey(p.clip.name))
        {
            if (_soundsPlayingDictionary[p.clip.name].HasStartTime(Time.time))
            {
                if (p.looping && p.stopAfterTime > _soundsPlayingDictionary[p.clip.name]._playTime)
                {
                    var pSfx = _soundsPlayingDictionary[p.clip.name];
                    pSfx._playTime = p.stopAfterTime;
                }
                yield break;
            }
            // A start recorded in an earlier frame is overwritten with this frame's time and
            // requested length.
            _soundsPlayingDictionary[p.clip.name] = new PlayingSfx(Time.time, p.stopAfterTime);
        }
        else
        {
            // The entry is written before the delay and the enabled checks. A request that then
            // waits, or is dropped, still counts as this frame's start for its clip name.
            _soundsPlayingDictionary[p.clip.name] = new PlayingSfx(Time.time, p.stopAfterTime);
        }

        // delay sound
        if (p.delay > 0f)
            yield return new WaitForSeconds(p.delay);

        // first check if group is present
        // Return if sound source is not enabled!
        if (!_groupEnabled.ContainsKey(p.group) || !_sources.ContainsKey(p.group))
            yield break;

        // Sounds routed to the secondary music mixer follow the Music group's enabled state even
        // when their own group is Important. The presence checks above still use the request's own
        // group.
        SoundGroup checkGroup = p.group;
        if (p.mixer == _secondaryMusicMixerGroup)
        {
            checkGroup = SoundGroup.Music;
        }

        if (!_groupEnabled[checkGroup])
            yield break;

        // first pool first
        if (_sources[p.group].Count > 0)
        {
            var audioSource = _sources[p.group].Dequeue();

            bool playClip = true;
            // The Music pool has one source, which goes straight back into the queue so that later
            // music requests can reach it while this coroutine still runs. If the same clip is
            // already playing, it is left alone. A different clip is faded out before the new one
            // starts.
            if (p.group == SoundGroup.Music)
            {
                _sources[p.group].Enqueue(audioSource);

                if (audioSource.isPlaying && audioSource.clip == p.clip)
                {
                    playClip = false;
                }

                if (audioSource.isPlaying && audioSource.clip != p.clip)
                {
                    float time = 0f;
                    float totalTime = 0.5f;
                    float t = 0f;
                    float startVolume = audioSource.volume;
                    float endVolume = 0f;

                    // Linear fade-out over 0.5 seconds of frame time, about 30 frames at 60 fps.
                    // Lerp clamps t, so the last step lands exactly on zero before Stop.
                    while (t < 1f)
                    {
                        time += Time.deltaTime;
                        t = time / totalTime;
                        audioSource.volume = Mathf.Lerp(startVolume, endVolume, t);
                        yield return 1;
                    }
                    audioSource.Stop();
                }

                // Recorded even when the clip was already playing, so later music fades and the
                // low-pass filter target this source.
                _musicAudioSource = audioSource;
            }

            if (playClip == true)
            {
                audioSource.clip = p.clip;
                audioSource.priority = (int)p.group;

                var defaultMixer = _sfxDefaultMixerGroup;

                // Without a mixer, music goes to the music group and everything else to the SFX
                // group.
                if (p.mixer == null)
                {
                    if (p.group == SoundGroup.Music)
                    {
                        defaultMixer = _musicDefaultMixerGroup;
                    }
                    audioSource.outputAudioMixerGroup = defaultMixer;
                }
                else
                {
                    // The request's mixer is matched by name and swapped for the group of that
                    // name assigned on this player. Output therefore always goes to one of those
                    // groups, whichever mixer asset the clip referenced. Unknown names fall back
                    // to SFX.
                    switch (p.mixer.name)
                    {
                        case "Important SFX":
                            p.mixer = _importantDefaultMixerGroup;
                            break;

                        case "Music":
                            p.mixer = _musicDefaultMixerGroup;
                            break;

                        case "SFX":
                            p.mixer = _sfxDefaultMixerGroup;
                            break;

                        case "Coin Sounds":
                            p.mixer = _coinSoundsMixerGroup;
                            break;

                        case "Secondary Music":
                            p.mixer = _secondaryMusicMixerGroup;
                            break;

                        case "Duckable SFX":
                            p.mixer = _duckableSfxMixerGroup;
                            break;

                        default:
                            p.mixer = _sfxDefaultMixerGroup;
                            break;
                    }

                    audioSource.outputAudioMixerGroup = p.mixer;
                }
                // The master volume is applied on top: a request volume of 0.4 with
                // _masterVolumeSound at 0.5 starts at 0.2.
                audioSource.volume = p.volume * _masterVolumeSound;
                audioSource.loop = p.looping;
                audioSource.panStereo = p.pan;
                audioSource.pitch = p.pitch;

                if (p.jumpToTimeInClip > 0f)
                {
                    // Seconds are converted to samples at the clip's rate; 1.5 s into a 44100 Hz
                    // clip starts at sample 66150.
                    audioSource.timeSamples = Mathf.RoundToInt(p.clip.frequency * p.jumpToTimeInClip);
                }

                audioSource.Play();
            }

            // Called even when the music clip was already playing, giving the caller the live
            // source.
            if (p.sourceCb != null)
            {
                p.sourceCb(audioSource);
            }

            // Schedules the stop. After stopAfterTime seconds, a zero-length fade drops the volume
            // to zero in one frame and stops the source. The looping flag lets that fade remove
            // the clip name from _loopingSounds.
            if (p.stopAfterTime > 0f)
            {
                FadeAudioSource(audioSource, 0f, 0f, p.stopAfterTime, p.looping, true, p.checkSoundDict);
            }

            // Registered after the source starts, so ChangePitchOfLoopingClip can find the loop by
            // clip name.
            if (p.looping == true)
            {
                if (_loopingSounds.ContainsKey(p.clip.name))
                {
                    _loopingSounds[p.clip.name] = audioSource;
                }
                else
                {
                    _loopingSounds.Add(p.clip.name, audioSource);
                }
            }

            // New music rises from silence to the volume set above over one second; noFadeUp skips
            // this. The almost-finish timer below does not start counting until the fade ends.
            if (playClip && p.group == SoundGroup.Music && p.noFadeUp == false)
            {
                float time = 0f;
                float totalTime = 1f;
                float t = 0f;
                float startVolume = 0f;
                float endVolume = audioSource.volume;

                while (t < 1f)
                {
                    time += Time.deltaTime;
                    t = time / totalTime;
                    audioSource.volume = Mathf.Lerp(startVolume, endVolume, t);
                    yield return 1;
                }
            }

            // dl is the poll time in seconds at which almostFinishCb fires. For a 10 s clip with
            // the 1.5 s delta, 10 > 2, so dl = 0.1 + 10 - 1.5 = 8.6. A 1.8 s clip fails the test
            // and gets no early callback. The value set in the else branch is never read, because
            // the flag stays false.
            float dl = 0.1f;
            bool waitForAlmostFinishedCb = false;

            if (p.clip != null)
            {
                if (p.clip.length > p.almostFinishCbDelta + 0.5f && p.almostFinishCb != null)
                {
                    waitForAlmostFinishedCb = true;
                    dl += p.clip.length - p.almostFinishCbDelta;
                }
                else
                {
                    dl = p.clip.length;
                }
            }

            // currentTime counts 0.1 s polls, not the clip position, so pitch changes and start
            // offsets are not reflected in it. A looping source stays in this loop until something
            // stops it.
            float currentTime = 0f;
            var almostFinishCbCalled = false;
            while (audioSource.isPlaying)
            {
                // NOTE: adding a few 'wait for seconds' keep the 
                //  coroutine scheduler from scheduling this count that is is executed every frame.
                yield return new WaitForSeconds(0.1f);
                currentTime += 0.1f;
                if (waitForAlmostFinishedCb && !almostFinishCbCalled && currentTime >= dl)
                {
                    if (p.almostFinishCb != null)
                    {
                        p.almostFinishCb(audioSource);
                    }
                    almostFinishCbCalled = true;
                }
            }

            // If the source stopped before dl was reached, the almost-finish callback still runs
            // once, just before finishCb.
            if (waitForAlmostFinishedCb && !almostFinishCbCalled)
            {
                if (p.almostFinishCb != null)
                {
                    p.almostFinishCb(audioSource);
                }
            }

            if (p.finishCb != null)
            {
                p.finishCb(audioSource);
            }

            // Clip and mixer are cleared and the source is queued for reuse. Pitch, pan, loop and
            // volume stay as they were until the next request sets them.
            audioSource.clip = null;
            audioSource.outputAudioMixerGroup = null;
            _sources[p.group].Enqueue(audioSource);
        }
        else
        {
            // NOTE: this is a performance trade-off to avoid internal audio clipping.
            //                can be removed but introduce an unwanted change to gameplay.
            //                also potential broken gameplay in certain scenarios.
            yield break;
        }
    }

    /// <summary>
    /// Fades one source to finalVolume over fadeTime after delay and, by default, stops it at zero.
    /// With checkSoundsPlayingDict it first waits frame by frame until Time.time passes the end
    /// time recorded for the clip name. For a start at time 10 with a 2 s stop, it waits on until
    /// 15 if a same-frame request raised the play time to 5.
    /// </summary>
    IEnumerator StopSoundClipCor(AudioSource source, float fadeTime, float finalVolume, float delay, bool looping, bool stopAfterFade = true, bool checkSoundsPlayingDict = true)
    {
        // delay fade
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        // The clip name keys both lookup tables, so a source already returned to its pool, whose
        // clip is null, is left alone.
        if (source == null || source.clip == null)
            yield break;

        while (checkSoundsPlayingDict)
        {
            if (source == null || source.clip == null)
                yield break;
            if (_soundsPlayingDictionary.ContainsKey(source.clip.name))
            {
                if (Time.time < _soundsPlayingDictionary[source.clip.name].GetEndTime())
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }

        // Removed before the fade starts, so a pitch glide that wakes up later no longer finds the
        // loop.
        if (looping && _loopingSounds.ContainsKey(source.clip.name))
        {
            _loopingSounds.Remove(source.clip.name);
        }

        // Sources outside the pools have no controller, so the coroutine ends here; the
        // _loopingSounds removal above has already happened.
        if (!_fadeControllers.ContainsKey(source)) yield break;

        var controller = _fadeControllers[source];
        // Hand-over between fades. Clearing a running fade's flag ends its loop and keeps it from
        // stopping the source. The one-frame yield gives that fade a chance to see the cleared
        // flag before this one claims it.
        if (controller.fading)
        {
            controller.fading = false;
            yield return 1;
        }

        controller.fading = true;

        float time = 0f;
        float t = 0f;
        float startVolume = source.volume;
        // With fadeTime 0, t becomes infinite on the first frame; Lerp clamps it, so the volume
        // jumps straight to finalVolume. The loop also ends early if the source stops or another
        // fade takes the controller.
        while (t < 1f && source.isPlaying && controller.fading)
        {
            time += Time.deltaTime;
            t = time / fadeTime;
            source.volume = Mathf.Lerp(startVolume, finalVolume, t);
            yield return 1;
        }

        // Stops only when the target was silence, this fade still owns the controller, stopping
        // was requested and the source is still playing. The source is then rewound to the start.
        if (finalVolume == 0f && controller.fading && stopAfterFade && source.isPlaying)
        {
            source.Stop();
            source.time = 0f;
        }

        controller.fading = false;
    }

    /// <summary>
    /// Glides the pitch linearly to newPitch over fadeTime once startDelay has passed. It does so
    /// only if the clip name is still in _loopingSounds, so a loop already stopped through a
    /// looping fade is skipped.
    /// </summary>
    IEnumerator ChangePitchOfLoopingClipCor(AudioSource source, float fadeTime, float newPitch, float startDelay)
    {
        // start delay fade
        if (startDelay > 0f)
            yield return new WaitForSeconds(startDelay);

        if (!_loopingSounds.ContainsKey(source.clip.name))
            yield break;

        float time = 0f;
        float t = 0f;
        float startPitch = source.pitch;
        // The pitch stays where the glide ends; the next PlaySoundClip on this pooled source sets
        // it again.
        while (t < 1f && source.isPlaying)
        {
            time += Time.deltaTime;
            t = time / fadeTime;
            source.pitch = Mathf.Lerp(startPitch, newPitch, t);
            yield return 1;
        }
    }

    /// <summary>
    /// Public entry for fades and stops, run as a coroutine on this object; with default arguments
    /// it fades to zero and stops. A null source or clip returns at once. The current music source
    /// is not faded while the saved sounds setting is off.
    /// </summary>
    public void FadeAudioSource(AudioSource source, float fadeTime, float finalVolume = 0f, float delay = 0f, bool looping = false, bool stopAfterFade = true, bool checkSoundsPlayingDict = false)
    {
        if (source == null || source.clip == null)
        {
            FC.Debug.LogError("AudioPlayer.FadeAudioSource: AudioSource or clip is null!");
            return;
        }

        if (source == _musicAudioSource && DataPersister.instance._data.sounds == false)
        {
            return;
        }

        StartCoroutine(StopSoundClipCor(source, fadeTime, finalVolume, delay, looping, stopAfterFade, checkSoundsPlayingDict));
    }

    /// <summary>
    /// Public entry for pitch glides; a null source or clip returns without starting one.
    /// </summary>
    public void ChangePitchOfLoopingClip(AudioSource source, float fadeTime, float newPitch, float startDelay)
    {
        if (source == null || source.clip == null)
        {
            FC.Debug.LogError("AudioPlayer.ChangePitchOfLooopingCLip: AudioSource or clip is null!");
            return;
        }

        StartCoroutine(ChangePitchOfLoopingClipCor(source, fadeTime, newPitch, startDelay));
    }

    /// <summary>
    /// Reference-counted muffle for the music. The first call adds a low-pass filter with a 600 Hz
    /// cutoff to the music source's GameObject, and every call adds one to the count. Each call
    /// must be paired with RemoveMusicLowPassFilter. Nothing is counted while no music source has
    /// played yet.
    /// </summary>
    public void FadeMusicWithLowPassFiler()
    {
        if (_musicAudioSource != null)
        {
            if (_lowPassCount == 0 && _lowPass == null)
            {
                GameObject go = _musicAudioSource.gameObject;
                _lowPass = go.AddComponent<AudioLowPassFilter>();
                _lowPass.cutoffFrequency = 600f;
            }
            _lowPassCount += 1;
            FC.Debug.Log("AudioPlayer.FadeMusicWithLowPassFiler: Low pass count is " + _lowPassCount);
        }
    }

    /// <summary>
    /// Lowers the count and destroys the filter when it reaches zero. With two outstanding calls,
    /// the first remove keeps the filter and the second destroys it.
    /// </summary>
    public void RemoveMusicLowPassFilter()
    {
        if (_lowPass != null)
        {
            _lowPassCount -= 1;
            FC.Debug.Log("AudioPlayer.RemoveMusicLowPassFilter: Low pass count is " + _lowPassCount);
            if (_lowPassCount == 0)
            {
                Destroy(_lowPass);
            }
        }
    }

    /// <summary>
    /// Plays an effect in the Important group. Only a looping clip is stopped after time seconds; a
    /// one-shot clip ignores time and plays to its end.
    /// </summary>
    public void PlaySoundEffectForTime(FCSoundClip fcClip, float time, System.Action<AudioSource> sourceCb = null,
                                                        System.Action<AudioSource> finishCb = null, float volume = 1, bool checkSoudnDict = false)
    {
        PlaySoundEffect(fcClip, 0f, volume, sourceCb, finishCb, 0f, 1f, 0f, null, SoundGroup.Important,
                        fcClip._looping ? time : 0f, checkSoudnDict);
    }

    /// <summary>
    /// Runs a caller-built request unchanged, so any clip volume must already be in p.volume.
    /// </summary>
    public void PlaySoundEffect(PlayParams p)
    {
        if (p.clip != null)
        {
            StartCoroutine(PlaySoundClip(p));
        }
    }

    /// <summary>
    /// Main effect entry: checks the clip, then multiplies its authored volume by the caller's. A
    /// clip volume of 0.8 with a caller volume of 0.5 gives 0.4 before the master multiplier.
    /// </summary>
    public void PlaySoundEffect(FCSoundClip fcClip, float delay = 0f, float volume = 1, System.Action<AudioSource> sourceCb = null,
                                                                                        System.Action<AudioSource> finishCb = null,
                                                                                        float jumpToTimeInClip = 0f, float pitch = 1f,
                                                                                        float pan = 0f, System.Action<AudioSource> almostFinishCb = null,
                                                                                        SoundGroup soundGroup = SoundGroup.Important, float stopAfterTime = 0f, bool checkSoundDict = false)
    {
        if (!FCSoundClip.IsValid(fcClip))
        {
            FC.Debug.LogError(string.Format("AudioPlayer.PlaySoundEffect: No AudioClip attached to FCSoundClip"));
            return;
        }
        var pp = new PlayParams(fcClip)
        {
            group = soundGroup,
            delay = delay,
            sourceCb = sourceCb,
            jumpToTimeInClip = jumpToTimeInClip,
            pan = pan,
            pitch = pitch,
            volume = fcClip._volume * volume,
            finishCb = finishCb,
            almostFinishCb = almostFinishCb,
            stopAfterTime = stopAfterTime,
            noFadeUp = false,
            checkSoundDict = checkSoundDict
        };
        StartCoroutine(PlaySoundClip(pp));
    }

    /// <summary>
    /// A volume of exactly 1 means use the music volume from GameSettings. Passing 1 with a setting
    /// of 0.6 plays at 0.6, while passing 0.8 plays at 0.8. Music always uses the Music group and
    /// loops.
    /// </summary>
    public void PlayMusic(FCMusicClip fcClip, float delay = 0f, float volume = 1, float jumpToTimeInClip = 0f,
                                                    System.Action<AudioSource> sourceCb = null, float pitch = 1f, float pan = 0f,
                                                        bool noFadeUp = false)
    {
        if (!FCMusicClip.IsValid(fcClip))
        {
            FC.Debug.LogError(string.Format("AudioPlayer.PlayMusic: No AudioClip attached to FCMusicClip"));
            return;
        }
        var pp = new PlayParams(fcClip)
        {
            delay = delay,
            sourceCb = sourceCb,
            jumpToTimeInClip = jumpToTimeInClip,
            pan = pan,
            pitch = pitch,
            volume = volume == 1f ? GameSettings.instance._soundSettings._musicVolume : volume,
            noFadeUp = noFadeUp
        };
        StartCoroutine(PlaySoundClip(pp));
    }

    /// <summary>
    /// Picks one clip uniformly, since Random.Range with int bounds excludes the upper bound. An
    /// invalid pick plays nothing rather than trying another clip. The caller's volume is used as
    /// given, without the clip's own _volume factor that PlaySoundEffect applies.
    /// </summary>
    public void PlayRandomSoundEffect(FCSoundClip[] fcClips, float delay = 0f, float volume = 1, System.Action<AudioSource> sourceCb = null,
                                                                                                    System.Action<AudioSource> finishCb = null,
                                                                                                    float jumpToTimeInClip = 0f, float pitch = 1f,
                                                                                                    float pan = 0f, System.Action<AudioSource> almostFinishCb = null)
    {
        if (fcClips == null || fcClips.Length == 0)
        {
            return;
        }
        var randomClip = UnityEngine.Random.Range(0, fcClips.Length);
        var fcClip = fcClips[randomClip];
        if (!FCSoundClip.IsValid(fcClip))
        {
            FC.Debug.LogError(string.Format("AudioPlayer.PlayRandomSoundEffect: No AudioClip attached to FCSoundClip"));
            return;
        }
        var pp = new PlayParams(fcClip)
        {
            group = SoundGroup.Important,
            delay = delay,
            sourceCb = sourceCb,
            jumpToTimeInClip = jumpToTimeInClip,
            pan = pan,
            pitch = pitch,
            volume = volume,
            finishCb = finishCb,
            almostFinishCb = almostFinishCb,
            noFadeUp = false
        };
        StartCoroutine(PlaySoundClip(pp));
    }

    /// <summary>
    /// The first call for a group only records the status, because the equality check then returns,
    /// so it never fades the mixer. A later change records the new value and, unless fadeMixer is
    /// false, fades that group's mixer over one second: up to the Awake level or down to -80 dB.
    /// When disabled, new sounds in the group are dropped.
    /// </summary>
    public void SetGroupEnabled(SoundGroup soundGroup, bool status, bool fadeMixer = true)
    {
        if (!_groupEnabled.ContainsKey(soundGroup))
        {
            _groupEnabled.Add(soundGroup, status);
        }

        if (_groupEnabled[soundGroup] == status)
            return;

        _groupEnabled[soundGroup] = status;

        if (fadeMixer)
        {
            FadeMixer(1f, status, soundGroup);
        }
    }

    /// <summary>
    /// Writes the exposed mixer parameter in decibels; EverythingElse has no parameter and is
    /// ignored.
    /// </summary>
    public void SetGroupVolume(SoundGroup soundGroup, float volume)
    {
        if (soundGroup == SoundGroup.Music)
        {
            _masterMixer.SetFloat("musicVolume", volume);
        }
        else if (soundGroup == SoundGroup.Important)
        {
            _masterMixer.SetFloat("sfxVolume", volume);
        }
    }

    /// <summary>
    /// Groups never passed to SetGroupEnabled report false.
    /// </summary>
    public bool GetGroupEnabled(SoundGroup soundGroup)
    {
        if (_groupEnabled.ContainsKey(soundGroup))
            return _groupEnabled[soundGroup];

        return false;
    }

    /// <summary>
    /// Reads the group's mixer parameter in decibels. For EverythingElse no lookup runs, so the
    /// error path returns 0.
    /// </summary>
    public float GetGroupVolume(SoundGroup soundGroup)
    {
        float volume = 0f;

        if (soundGroup == SoundGroup.Music)
        {
            if (_masterMixer.GetFloat("musicVolume", out volume))
            {
                return volume;
            }
        }
        else if (soundGroup == SoundGroup.Important)
        {
            if (_masterMixer.GetFloat("sfxVolume", out volume))
            {
                return volume;
            }
        }
        FC.Debug.LogError(string.Format("Could not get volume for sound group {0}", soundGroup.ToString()));
        return volume;
    }

    #endregion fields and methods

    #region Mixer FC

    /// <summary>
    /// Starts the fade on this object; nothing stops an earlier fade of the same group that is
    /// still running.
    /// </summary>
    public void FadeMixer(float time, bool fadeUp, SoundGroup group = SoundGroup.Music)
    {
        StartCoroutine(FadeMixerCor(time, fadeUp, group));
    }

    /// <summary>
    /// Linear fade in decibels. Fading up always starts from -80, the mixer floor, and ends at the
    /// Awake level; fading down starts from the current level. For Music with an Awake level of 0
    /// dB, a one-second fade up at 60 fps moves about 1.33 dB per frame.
    /// </summary>
    IEnumerator FadeMixerCor(float fadeTime, bool fadeUp, SoundGroup group)
    {
        // Every group other than Music fades towards the SFX level, though only Important has a
        // parameter to write.
        float maxVolume = group == SoundGroup.Music ? _maxMusicVolume : _maxSFXVolume;
        float finalVolume = fadeUp ? maxVolume : -80f;
        float time = 0f;
        float t = 0f;
        float startVolume = fadeUp ? -80f : GetGroupVolume(group);

        while (t < 1f)
        {
            time += Time.deltaTime;
            t = time / fadeTime;
            SetGroupVolume(group, Mathf.Lerp(startVolume, finalVolume, t));
            yield return 1;
        }
    }

    #endregion
    #region Lobby Coin FC

    /// <summary>
    /// Plays the lobby coin loop for duration seconds and starts its end clip 0.08 s before that.
    /// With duration 2 and delay 0.5, the loop starts at 0.5 s and is stopped at 2.5 s. The end
    /// clip starts at 2.42 s, overlapping the loop's last 80 ms.
    /// </summary>
    public void PlayLobbyCoinLoop(float duration, float delay = 0f)
    {
        var roundedDuration = duration;
        #region Lobby Coin sound fix
        PlaySoundEffect(_globalAudio._lobbyCoinLoop, soundGroup: SoundGroup.Important, finishCb: null, delay: delay, stopAfterTime: roundedDuration);
        PlaySoundEffect(_globalAudio._lobbyCoinLoopEnd, soundGroup: SoundGroup.Important, finishCb: null, delay: delay + (duration - 0.08f));
        #endregion
    }

    #endregion
    /// <summary>
    /// Last recorded start of one clip name: the frame time it began and how long it was asked to
    /// play.
    /// </summary>
    public class PlayingSfx
    {
        public float _startTime;
        public float _playTime;
        public PlayingSfx (float startTime, float playTime)
        {
            _startTime = startTime;
            _playTime = playTime;
        }

        /// <summary>
        /// Start plus play time; a start at 10 with 3 seconds ends at 13, and a zero play time ends
        /// at the start itself.
        /// </summary>
        public float GetEndTime()
        {
            return _startTime + _playTime;
        }

        /// <summary>
        /// Exact float comparison with Time.time, which only matches within the frame that recorded
        /// the start.
        /// </summary>
        public bool HasStartTime(float otherStartTime)
        {
            return _startTime == otherStartTime;
        }
    }
}
