/*
 * Holds one slot theme's inspector-set configuration: symbols, audio, paytable layout, bonus game,
 * effects and tuning values, along with a few helpers that read it. The reels configuration is
 * looked up lazily from ReelsConfigData by _reelConfigId and cached. Init must run before
 * _SymbolSize or _ReelPadding are read, since it derives them from that reels configuration or
 * from the private inspector overrides. The bonus game prefab comes either from a direct reference
 * or by name from the asset bundle or Resources. The static GetThemeNameFromId turns a theme id
 * into a display name, using a fixed exception table or by splitting camel case.
 */
using UnityEngine;
using System;
using System.Linq;

using System.Collections.Generic;

using System.Text;

/// <summary>
/// Marked Serializable so Unity stores this plain class inline as a field of the component, here
/// through _paytableInfo.
/// </summary>
[Serializable]
public class PaytableThemeSpecificInfo
{
           public List<SymbolValue> _highSymbolsOrder;

           public List<SymbolValue> _wholePageSymbolsOrder;
}

/// <summary>
/// Serializable so each entry of the _multiSymbolPages array is stored and edited inline on the
/// component.
/// </summary>
[Serializable]
public class MultiSymbolPaytablePageConfig
{
           public SymbolValue[] _symbolsForMultiSymbolPage;

           public Symbol.PaytableHints _paytableInfoForMultiSymbolPage;

           public bool _addToNormalPages;

           public float _customSymbolSpacingOnMultiSymbolPage;

           public int _customTopPaddingOnMultiSymbolPage;

           public bool _showGroupPayouts;

           public string _groupName;
}

public class SlotMachineThemeConfig : MonoBehaviour
{
           public AssetBundle _assetBundle;

           public DownloadRequest _downloadReq;

           public ServerSpinsManager.ServerSpinsType _spinsType;

           public string _name;

           public string _id;

           /// <summary>
           /// Not serialized, so it starts empty on every load and is only set at runtime; it is
           /// appended to _id to form _serverSpinId.
           /// </summary>
           [NonSerialized]
           public string _serverSpinSubId = string.Empty;

           public ReelsConfig.ReelsConfiguration _reelConfigId;

           /// <summary>
           /// Runtime cache filled on first read of _reelsConfig; it is not serialized, so every
           /// loaded instance resolves its configuration again.
           /// </summary>
           [NonSerialized]
           private ReelsConfig __reelsConfig;

           public ThemeSelectorTags.TagType _tagType;

           public GameObject _themeSpecificUIObjectPrefab;

           public GameObject _customMechanicsContainer;

           public Color _tournamentSideBarTextColor = new Color(0.6039216f, 0.3882353f, 0, 1);

           [Header("Symbols")]

           public float _3dSymbolHighlightAlpha = 0.7f;

           public Symbol[] _symbols;

           public Symbol[] _paytableOnlySymbols;

           public Sprite[] _tournamentSymbols;

           public bool _overlappingMasks;

           public SymbolAnimation.UsedCamera _forceOffscreenCamera = SymbolAnimation.UsedCamera.None;

           [Header("Audio")]

           public AudioPlayerGlobalAudio.VoPack _voPack = AudioPlayerGlobalAudio.VoPack.Male;

           public FCMusicClip _music;

           public FCSoundClip _reelStart;

           public FCSoundClip _laughingHead;

           public FCSoundClip _reelAnimation;

           public FCSoundClip _chance;

           public AudioOverride[] _sfxOverrides;

           public bool _useBigWinCountUpOverrides;

           public float[] _bigWinCountUpOverrides;

           public bool _useFreeSpinCountUpOverride;

           public float _freeSpinCountUpOverride;

           [Header("Art config")]

           public NewConfig _config;

           [Header("Min bet")]

           public bool _usePaytableBet;

           public int _paytableBet;

           [Header("Tuning")]

           public TextAsset _tuningConfig;

           public bool _allowQuickStop = true;

           public bool _use1024Paylines;

           public bool _useIslandPays;

           public bool _useTallSymbols;

           public bool _variableHeightTallSymbols;

           public int _tallSymbolHeight = 3;

           public List<SymbolValue> _ignoredTallSymbols = new List<SymbolValue>();

           public bool _usesAlternateFreeSpinSymbol;

           public int _scatterWinCount = 3;

           public int _scatterWinCountFreeSpins = 3;

           public SymbolValue _extraSuspenseSymbol = SymbolValue.None;

           public List<SymbolValue> _ignoredSubstituteSymbols = new List<SymbolValue>();

           /// <summary>
           /// Read by SpinResultSummary.GetExpectedTotalPayout as a multiple of the bet per free
           /// spin won; zero or a negative value makes that method use 1.0 instead.
           /// </summary>
           public float _expectedWinPerFreeSpin;

           /// <summary>
           /// Same use for special spins in GetExpectedTotalPayout, also falling back to 1.0 when
           /// not positive.
           /// </summary>
           public float _expectedWinPerSpecialSpin;

           /// <summary>
           /// Multiple of the bet per minigame play in GetExpectedTotalPayout; when not positive
           /// the fallback there is 10.0.
           /// </summary>
           public float _expectedWinFromBonus;

           [Header("Experience")]
           public bool _useCustomExperienceFromBet;
           public double _customExperienceFromBet = 0.8d;

           [Header("Tutorial")]

           public WindowV2 _tutorialWindow;

           public bool showTutorialOnFirstPlay = true;

           public SymbolValue[] _helpScreenSymbols;

           public int _helpScreenPositions = -1;

           public bool _showPaytableOnStart;

           [Header("Pay table")]

           public Paytable.CustomPageInfo[] _paytablePages;

           public bool _useMultiSymbolsPageWithDescLayout;

           public MultiSymbolPaytablePageConfig[] _multiSymbolPages;

           public PaytableThemeSpecificInfo _paytableInfo;

           [Header("Bonus Game")]

           public SlotMachineBonusGameType _bonusGameType;

           public GameObject _genericMiniGamePrefab;

           public bool _miniGameFromResources;

           public StaticFeatureStartScreenLights _bonusStartScreenPrefab;

           public bool _canOverrideJackpot;

           public bool _bonusAfterPayout;

           [Header("Options")]
           public bool _playCoinHitSound = true;
           public bool _playExperienceSound = true;
           public BigWinTextSkin _customBigWinSkin;
           public bool _alwaysSpewCoinsOnWin;
           public bool _disableCoinSpewOnWin;

           /// <summary>
           /// Read only by Init: when set, _customReelPadding replaces the padding from the reels
           /// configuration.
           /// </summary>
           [SerializeField]
           private bool _useCustomReelPadding;

           [SerializeField]
           private float _customReelPadding = 3;

           /// <summary>
           /// Read only by Init: when set, _customIconSize replaces the reels configuration's
           /// symbol width and height.
           /// </summary>
           [SerializeField]
           private bool _useCustomIconsSize;

           [SerializeField]
           private Vector2 _customIconSize;

           public Vector2 _extraReelMask;

           public bool _useInnerShadow;

           public bool _scaleSymbolsBasedOnDistance;

           public bool _useCustomPaylinesColor;

           public Color _customPaylinesColor = Color.white;

           public bool _useRainbowPaylinesColor;

           public int[] _firstTimePerReelStripStart;

           public bool _alwaysUseStripStart;

           public bool _reelsHolderAnimates;

           public bool _uiDuringIntroAnim = true;

           public bool _useHorizontalTrophyCardBarInTablet;

           public bool _skipBoardViewModelMismatchCheck;

           public bool _alwaysInitReelWeights;


           [Header("RSM")]

           public ReelSpinList _reelSpinList;

           public float _blurredSymbolSpeed;

           [Header("FX")]

           public GameObject _fxPaylinePrefab;

           public GameObject _fxExpandPrefab;

           public GameObject _fxBonusSymbolPrefab;

           /// <summary>
           /// IsFlyBySymbol checks this first, so the comet symbol counts as fly-by even when it is
           /// absent from _flyBySymbols.
           /// </summary>
           public SymbolValue _cometSymbol = SymbolValue.Hi_Bonus;

           /// <summary>
           /// If the inspector leaves this null, IsFlyBySymbol matches only _cometSymbol.
           /// </summary>
           public List<SymbolValue> _flyBySymbols = new List<SymbolValue>() { SymbolValue.Hi_Bonus, SymbolValue.Hi_Scatter };

           public bool _handleFrameOnSymbol;

           public bool _symbolFrameOnWinningPosOnly;

           public FrameAnimation _fxSymbolFramePrefab;

           public FrameAnimation _fxTallSymbolFramePrefab;

           public bool _highlightScatterPaylines = true;
           public bool _disablePileCoinsAnimation;
           public bool _disablePileCoinsOn5OAK;

           [Header("Lights Vfx")]

           public Color _vfxColorNormalReels;

           public Color _vfxColorNormalSymbols;

           public Color _vfxColorSecondaryReels;

           public Color _vfxColorSecondarySymbols;

           [Header("Slot Machine Parts Custom Settings")]
           public List<CustomSlotMachineParts.GroupSettings> _partsSettings = new List<CustomSlotMachineParts.GroupSettings>();

           public ForcedWinOverride[] _forcedWinOverrides;

           /// <summary>
           /// Public fields are still serialized by Unity even when hidden from the inspector.
           /// </summary>
           [HideInInspector]
           public string[] _customMechanicsSerialized;

           [HideInInspector]
           public string[] _customMechanicsTypes;

           /// <summary>
           /// The first test reads the _SpinsType property, which returns ServerFile whatever the
           /// serialized _spinsType holds, so this evaluates to true; only the LocalFile test reads
           /// the field itself.
           /// </summary>
           public bool _useServerSpins
           {
                      get
                      {
                                 return _SpinsType == ServerSpinsManager.ServerSpinsType.ServerFile || _spinsType == ServerSpinsManager.ServerSpinsType.LocalFile;
                      }
           }

           /// <summary>
           /// Returns ServerFile without consulting the inspector-set _spinsType field.
           /// </summary>
           public ServerSpinsManager.ServerSpinsType _SpinsType
           {
                      get
                      {
                                 return ServerSpinsManager.ServerSpinsType.ServerFile;
                      }
           }

           /// <summary>
           /// Concatenates with no separator: _id "zeus" with sub id "_b" gives "zeus_b"; with the
           /// default empty sub id it equals _id.
           /// </summary>
           public string _serverSpinId
           {
                      get
                      {
                                 return _id + _serverSpinSubId;
                      }
           }

           /// <summary>
           /// The first read calls ReelsConfigData.instance.GetConfig and stores the result.
           /// Because ?? re-runs the lookup while the cache is null, a null result is fetched again
           /// on every read rather than being cached.
           /// </summary>
           public ReelsConfig _reelsConfig
           {
                      get
                      {
                                 return __reelsConfig ?? (__reelsConfig = ReelsConfigData.instance.GetConfig(_reelConfigId));
                      }
           }

           public bool _useNewFlow { get; set; }

           /// <summary>
           /// Without paytable symbols this returns the _symbols array itself, so callers and
           /// SetSymbol share one array. With them, Concat builds a new array, _symbols followed by
           /// _paytableOnlySymbols, which later SetSymbol calls do not change.
           /// </summary>
           public Symbol[] GetSymbols(bool includePaytableSymbols = false)
           {
                      return (includePaytableSymbols && _paytableOnlySymbols != null && _paytableOnlySymbols.Length > 0)
                                 ? _symbols.Concat(_paytableOnlySymbols).ToArray()
                                 : _symbols;
           }

           /// <summary>
           /// Writes into _symbols in place; an index outside the array throws
           /// IndexOutOfRangeException.
           /// </summary>
           public void SetSymbol(int index, Symbol value)
           {
                      _symbols[index] = value;
           }

           /// <summary>
           /// Set only by Init; it reads 0 until Init has run.
           /// </summary>
           public float _ReelPadding { get; private set; }

           public Vector2 _SymbolSize { get; private set; }

           public SlotMachineThemeConfig _themeConfig { get { return this; } }

           public SlotMachineThemeConfig _themeConfigNew { get { return null; } }

           /// <summary>
           /// Both values are recomputed from their sources on every call, so calling Init again
           /// does not stack the tablet offset. Only the branch that is chosen is evaluated, so
           /// _reelsConfig is resolved here only when a custom value is not set.
           /// </summary>
           public void Init()
           {
                      _SymbolSize = _useCustomIconsSize
                                 ? _customIconSize
                                 : new Vector2(_reelsConfig._SymbolWidth, _reelsConfig._SymbolHeight);

                      // The offset is applied after the source is chosen, so it also shrinks a
                      // custom icon size: a custom (2, 4) becomes (1.895, 0.5).
                      if (GameLoadingManager._tabletSlotMachine && GameSettings.instance._isLights)
                      {
                                 _SymbolSize += new Vector2(-0.105f, -3.5f);
                      }

                      _ReelPadding = _useCustomReelPadding
                                 ? _customReelPadding
                                 : _reelsConfig._ReelPadding;
           }

           /// <summary>
           /// Null or empty ids give an empty string. Otherwise the exception table wins; failing
           /// that, the first letter is upper-cased and a space is inserted before capitals.
           /// </summary>
           public static string GetThemeNameFromId(string id)
           {
                      if (string.IsNullOrEmpty(id))
                      {
                                 return string.Empty;
                      }

                      string lowerId = id.ToLower();

                      // The exact id is tried first, then its lower-case form. The dictionary is
                      // case-sensitive, so the second lookup helps only lower-case keys. For
                      // example, "VegasLights" lowers to "vegaslights" and yields "Vegas Lights",
                      // while "buffalo" does not match the key "Buffalo" and falls through to
                      // become "Buffalo".
                      if (_themeIdExceptions.ContainsKey(id))
                      {
                                 return _themeIdExceptions[id];
                      }
                      else if (_themeIdExceptions.ContainsKey(lowerId))
                      {
                                 return _themeIdExceptions[lowerId];
                      }

                      // A capacity of twice the length covers the worst case, where a space goes
                      // before every character after the first.
                      StringBuilder sb = new StringBuilder(id.Length * 2);

                      // The first character is only upper-cased; it is never preceded by a space.
                      sb.Append(id[0].ToString().ToUpper());

                      for (int i = 1; i < id.Length; i++)
                      {
                                 // "luckyStars" becomes "Lucky Stars". An existing space before a
                                 // capital suppresses a second one, and consecutive capitals are
                                 // each separated, so "ABC" becomes "A B C".
                                 if (char.IsUpper(id[i]) && id[i - 1] != ' ')
                                 {
                                            sb.Append(' ');
                                 }

                                 sb.Append(id[i]);
                      }

                      return sb.ToString();
           }

           /// <summary>
           /// Returns true when sv is the comet symbol or appears in _flyBySymbols; a null list
           /// leaves only the comet check.
           /// </summary>
           public bool IsFlyBySymbol(SymbolValue sv)
           {
                      if (_cometSymbol == sv)
                      {
                                 return true;
                      }

                      if (_flyBySymbols != null)
                      {
                                 if (_flyBySymbols.Contains(sv))
                                 {
                                            return true;
                                 }

                                 return false;
                      }

                      return false;
           }

           /// <summary>
           /// Static and case-sensitive: mixed-case keys match only the exact id, while lower-case
           /// keys match any casing of the id through the lower-cased lookup.
           /// </summary>
           private static readonly Dictionary<string, string> _themeIdExceptions = new Dictionary<string, string>()
           {
                                 { "Buffalo", "Buffalo Charge" },
                                 { "Dracula", "Dracula's Bride" },
                                 { "KingArthur", "Secrets of Camelot" },
                                 { "PeterPan", "Flight to Neverland" },
                                 { "Zeus", "Mighty Zeus" },
                                 { "piratescove", "Pirate Cove" },
                                 { "vegaslights", "Vegas Lights" },
                                 { "heartoftheocean", "Heart of the Ocean" },
                                 { "BeautyBeast", "Beauty and Beast" },
                                 { "jewelofthenile", "Jewel of the Nile" },
                                 { "gorillariches", "Gorilla Riches" },
                                 { "rhinocharge", "Rhino Charge" },

                                 { "diamonddoublerev", "Diamond Double" },
                                 { "double7rev", "Double 7" },
                                 { "fivexpayrev", "5x Times Pay" },
                                 { "fivexstarsrev", "5x Stars" },
                                 { "libertybellrev", "Liberty Bell" },
                                 { "luckycloverrev", "Lucky Clover" },
                                 { "redwildsevensrev", "Red Wild Sevens" },
                                 { "wildtriplecherryrev", "Wild Triple Cherry" }
           };

           /// <summary>
           /// One serializable entry of _sfxOverrides, pairing a reel spin sound effect with a clip
           /// and a clip array.
           /// </summary>
           [Serializable]
           public class AudioOverride
           {
                      public ReelSpinSFX sfx;

                      public FCSoundClip clip;

                      public FCSoundClip[] clipArray;
           }

           /// <summary>
           /// Serializable holder for the reel background sprites assigned through _config.
           /// </summary>
           [Serializable]
           public class NewConfig
           {
                      public Sprite _reelBg;

                      public Sprite _reelBgFS;
           }

           /// <summary>
           /// Reads the SlotMachine singleton's model and spin resolver rather than this config's
           /// own _reelsConfig, so it can only be called once that singleton is set up. Ways-style
           /// pays report the reels configuration's line count; otherwise the count of the
           /// resolver's pay lines is returned.
           /// </summary>
           internal int GetNumPaylines()
           {
                      if (_use1024Paylines || _useIslandPays)
                      {
                                 return SlotMachine.instance._model._reelsConfig._WaysToPayLineCount;
                      }
                      else
                      {
                                 return SlotMachine.instance._spinResolver._payLines.Count;
                      }
           }

           /// <summary>
           /// A true result does not guarantee that GetBonusGamePrefab finds a prefab: the
           /// resources mode is only a flag, and the named load can still come back null.
           /// </summary>
           public bool HasBonusGame()
           {
                      return _genericMiniGamePrefab != null || _miniGameFromResources;
           }

           /// <summary>
           /// A directly assigned prefab takes priority; the name-based load is used only when no
           /// prefab is assigned and _miniGameFromResources is set.
           /// </summary>
           public GameObject GetBonusGamePrefab()
           {
                      if (_genericMiniGamePrefab != null)
                      {
                                 return _genericMiniGamePrefab;
                      }
                      else if (_miniGameFromResources)
                      {
                                 // With _id "zeus" the asset name is "bonus game - zeus".
                                 string path = "bonus game - " + _id;

                                 // The asset bundle, when present, is used in place of Resources.
                                 // The `as` cast yields null both when the asset is missing and
                                 // when it is not a GameObject.
                                 return (_assetBundle != null)
                                            ? _assetBundle.LoadAsset(path) as GameObject
                                            : Resources.Load(path) as GameObject;
                      }

                      return null;
           }

           /// <summary>
           /// Each call creates a new copy through Object.Instantiate, which the caller then owns;
           /// it returns null when no prefab resolves.
           /// </summary>
           public GameObject InstantiateBonusGame()
           {
                      GameObject genericMiniGamePrefab = GetBonusGamePrefab();

                      return (genericMiniGamePrefab != null)
                                 ? Instantiate(genericMiniGamePrefab)
                                 : null;
           }
}
