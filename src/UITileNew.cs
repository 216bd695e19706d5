/*
 * Drives one lobby tile from an empty placeholder to a playable card and then into a slot machine.
 * SetTileInitial binds a theme and SetThemeTileArt fetches the card from resources or an asset
 * bundle. Every load path ends in OnLobbyCardResourceLoaded and SetTileArt, which build the
 * border, card, tags, stars, jackpot and rotator; ClearTile undoes this. The _cleared and
 * _loadingAborted flags make late callbacks for a cleared or reassigned tile drop their results. A
 * click that passes OnPointerClick's gates reaches DownloadThemeIfNeeded, which either downloads
 * with on-tile progress or starts a static, one-at-a-time coroutine that hides the lobby and loads
 * the machine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

/// <summary>
/// Receives pointer click, pointer down and drop events from the Unity EventSystem. OnPointerDown
/// records the press time and the speed lock, and OnDrop turns a short drag into a click.
/// </summary>
public class UITileNew : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IDropHandler
{
    /// <summary>
    /// Id given to each slide-in tween so OnDestroy can kill them by id; every tile uses the same
    /// string.
    /// </summary>
    private const string TILE_TWEEN_TAG = "tile slide in";

    public Button _button;
    public GameObject _placeholderCard;
    public RectTransform _animationRoot;
    public ThemeSelectorCardRotator _rotatorOverride;
    public GameObject _tournamentNode;
    public LobbyTileBorder _changeableBorder;
    /// <summary>
    /// When true the tile sits outside the lobby grid. Awake skips the sibling-order subscription
    /// and custom scaling, SetTileArt does not count it in the lobby's loaded total, and the load
    /// coroutine does not record its index.
    /// </summary>
    public bool _notInLobby;

    /// <summary>
    /// Inspector flag that makes Awake mark the tile a promo and unlock it before any theme is set.
    /// </summary>
    [SerializeField]
    private bool _forcePromo;

    /// <summary>
    /// When set, its instruction text replaces the card's tag line on the changeable border, both
    /// in SetTileArt and in ResetQuestLine.
    /// </summary>
    public Quest _quest;

    public SlotMachineLobbyConfig _theme { get; set; }
    public ThemeSpecificSettings _settings { get; set; }
    public ThemeSelectorCard _lobbyCard { get; private set; }
    public ThemeSelectorCardRotator _rotator { get; set; }
    public bool _isPromo { get; set; }
    public int _siblingIndex { get; set; }
    /// <summary>
    /// Reset whenever art loading starts, art is applied or the tile is cleared.
    /// </summary>
    public bool _addToQueue { get; set; }
    /// <summary>
    /// SetTileArt resets this and replays the click with null event data, so the entry is logged as
    /// a programmatic interaction.
    /// </summary>
    public bool _enterAfterArtLoad { get; set; }
    /// <summary>
    /// Together with _fromTimedEventQuest, lets a locked tile be entered and refreshes its tag as
    /// if unlocked; OnPointerClick resets both after logging the click.
    /// </summary>
    public bool _fromTournament { get; set; }
    public bool _fromTimedEventQuest { get; set; }
    public TimedEventQuestPromoTile _timedEventPromo { get; private set; } // there should only be one of these at a time
    public PromoTile _promoTile { get; private set; }
    public DownloadAnimationControllerBase _downloadAnimation { get; set; }
    /// <summary>
    /// True from the moment DownloadThemeIfNeeded starts a download until DownloadSuccess or
    /// DownloadError; while it is set, a click only shows progress.
    /// </summary>
    public bool _waitingForDownload { get; protected set; }
    /// <summary>
    /// Virtual so that subclasses can supply their own lock rule; the base property simply reads
    /// and writes _locked, which ResetLockedStatus computes.
    /// </summary>
    public virtual bool _isLocked { 
        get { 
            return _locked; 
        }
        set {
            _locked = value;
        }
    }
    /// <summary>
    /// True while the tile shows only its placeholder and no card art; SetThemeTileArt accepts only
    /// such tiles.
    /// </summary>
    public bool IsCleared { get { return _cleared; } }

    GameObject _themeTagGO;
    GameObject _secondaryTagGO;

    GameObject _masteryStars;

    public Transform _t { get; private set; } // Cache transform to improve speed

    UILobby _lobby;

    Transform _border;

    /// <summary>
    /// Pending resource load for the card. While it is non-null, a second SetThemeTileArt is
    /// refused and ClearTile returns early.
    /// </summary>
    GameObjectLoadingRequest _goRequest;

    /// <summary>
    /// Reused across downloads; DownloadThemeIfNeeded overwrites its three callbacks on each call.
    /// </summary>
    DownloadRequestCallbackGroup _callbacks;
    /// <summary>
    /// Asset bundle holding the card or promo art, kept so that ClearTile can hand the bundle back
    /// through DoneWithAssetBundle.
    /// </summary>
    DownloadRequest _dlRequest;
    
    /// <summary>
    /// Optional listener that receives the same percentages as the download animation, plus 100 on
    /// success.
    /// </summary>
    public Action<int> _onDownloadStatusUpdated;

    private bool _isVisible;
    private bool _locked;
    /// <summary>
    /// Set when this tile has put UiManager into a state transition. It is cleared by ClearTile, by
    /// the early exit of the load coroutine, and by progress below 100 or an error, so the global
    /// transition flag is not left on.
    /// </summary>
    private bool _inStateTransition;
    /// <summary>
    /// Set by OnPointerDown when the lobby scrolls faster than the high-speed threshold. It only
    /// blocks real pointer clicks, not programmatic ones with null event data.
    /// </summary>
    private bool _speedLocked;
    private bool _cleared;
    /// <summary>
    /// Set by ClearTile. Every asynchronous load callback checks it together with _cleared, so art
    /// from an abandoned load is never applied.
    /// </summary>
    private bool _loadingAborted;
    /// <summary>
    /// False until the first tournament list update arrives; while it is false, SetTileArt asks the
    /// card to show the jackpot counter regardless.
    /// </summary>
    private bool _doneProgressiveSetup;
    /// <summary>
    /// Whether the lobby has allowed card animation yet; lets a rotator created after
    /// ToggleAnimationAllowed(true) start rotating immediately.
    /// </summary>
    private bool _canAnimate;

    /// <summary>
    /// Time of the last accepted pointer down; OnDrop requires more than 0.05 s to have passed
    /// since it.
    /// </summary>
    private float _lastClickTime;

    private int _order;
    /// <summary>
    /// Tags for which OnPointerDown ignores the press and OnPointerClick skips the locked sound and
    /// the key window.
    /// </summary>
    private List<ThemeSelectorTags.TagType> _nonClickableTags;
    private Coroutine _jackpotCor;
    private IEnumerator _ownDownloadCor;

    /// <summary>
    /// Shared by every tile. While it is non-null no tile can start another machine-load sequence,
    /// and HandlingMachineClicked reports true.
    /// </summary>
    private static IEnumerator _playButtonClickedDownloadCor;
    /// <summary>
    /// Id of the theme last clicked on any tile. DownloadSuccess only continues into the machine
    /// when its finished download matches it.
    /// </summary>
    private static string _lastThemeClicked = null;

    /// <summary>
    /// Builds the list in the constructor so it exists before Awake or any pointer event.
    /// </summary>
    public UITileNew()
    {
        _nonClickableTags = new List<ThemeSelectorTags.TagType>()
        {
            ThemeSelectorTags.TagType.ComingSoon,
            ThemeSelectorTags.TagType.UnlockLevel,
        };
    }

    void Awake()
    {
        _t = transform; // Grab Transform on this object for easy reference
        _lobby = UILobby.instance;

        // Forced promos are unlocked outright and skip lobby scaling.
        if (_forcePromo)
        {
            _isPromo = true;
            _locked = false;
        }
        else
        {
            LobbyConfig lobbyConfig = GameSettings.instance._lobby;
            _locked = true; // save cpu cycles by assuming all tiles are locked at start

            if (!_notInLobby)
            {
                // Keeps _siblingIndex current, because the mask id in SetTileArt is derived from
                // it.
                _lobby.OnSiblingOrderChanged += onSiblingOrderChanged;

                // Ratios at or above 1.6 (16:9 is about 1.78) use _customScale, and narrower ones
                // such as 4:3 (1.33) use the tablet scale; each applies only when its use flag is
                // set.
                if (Brain._aspectRatio >= 1.6f)
                {
                    if (lobbyConfig._useCustomScale)
                    {
                        _t.localScale = lobbyConfig._customScale;
                    }
                }
                else
                {
                    if (lobbyConfig._useCustomScaleTablet)
                    {
                        _t.localScale = lobbyConfig._customScaleTablet;
                    }
                }
            }
        }
    }

    void Start()
    {
        // Cached here and refreshed on every sibling-order change.
        _siblingIndex = _t.GetSiblingIndex();
        _doneProgressiveSetup = false;

        // Subscribes once; TournamentsUpdated unsubscribes after the first list arrives.
        TournamentDataManager.instance.TournamentListUpdated += TournamentsUpdated;
    }

    /// <summary>
    /// Hides or shows the whole card subtree under _animationRoot. SetTileArt calls this with the
    /// off-screen test when the tile was not visible.
    /// </summary>
    public void SetVisibleStatus(bool status)
    {
        _isVisible = status;

        if (_animationRoot != null)
        {
            _animationRoot.gameObject.SetActive(status);
        }
    }

    /// <summary>
    /// Only acts when art already exists and the theme allows a jackpot. Either way it unsubscribes
    /// after one call and marks progressive setup done, so later SetTileArt calls stop forcing the
    /// counter on.
    /// </summary>
    private void TournamentsUpdated(Tournament[] tournaments)
    {
        if (_theme != null && _lobbyCard != null 
            && !_theme._forceNoJackpot)
        {
            SetProgressive(TournamentDataManager.instance.TryGetProgressiveTournament(_theme._id));
        }

        TournamentDataManager.instance.TournamentListUpdated -= TournamentsUpdated;
        _doneProgressiveSetup = true;
    }

    /// <summary>
    /// Binds a theme without loading art. The tile stays cleared so SetThemeTileArt will accept it,
    /// and the GameObject is renamed to the theme id.
    /// </summary>
    public void SetTileInitial(SlotMachineLobbyConfig theme, ThemeSpecificSettings settings, int order)
    {
        _theme = theme;
        _settings = settings;
        _cleared = true; // placeholder version of this call assumes cleared state
        _order = order;
        _inStateTransition = false;

        gameObject.name = _theme._id;
    }

    /// <summary>
    /// Starts loading card art and returns whether a load was started. It returns false when a
    /// resource load with a running coroutine or any bundle request is pending, or when art is
    /// already shown. Themes without _DlLobby load from resources with OnLobbyCardResourceLoaded as
    /// the callback. Others go through DownloadManager: its success callback loads the bundle, and
    /// its bundle-loaded callback starts LoadCardFromAssetBundleAsync.
    /// </summary>
    public bool SetThemeTileArt()
    {
        if (_goRequest != null && _goRequest._coroutine != null)
        {
            return false; // already loading go, improper use of this tile; you might want to look at the 'queue' method
        }

        if (_dlRequest != null)
        {
            return false; // already loading asset bundle, improper use of this tile; you might want to look at the 'queue' method
        }

        _addToQueue = false; // were doing it now, so no need for the queue

        if (!_cleared)
        {
            return false; // tile art is set and tile is not cleared, cannot set up tile art
        }

        // Reset so that this new load is not discarded because of a ClearTile that aborted an
        // earlier load.
        _loadingAborted = false;
        
        // Go get tile, either from resources or from asset bundle
        if (_theme != null && !_theme._DlLobby)
        {
            // Requesting the "generic" card type, DownloadManager doesn't know about these, so handle here
            string path = GameSettings.instance._lobby.GetLobbyCardResourceName(_theme._id);
            if (_goRequest == null)
            {
                _goRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad( path, false, OnLobbyCardResourceLoaded, null, true );
                // If the manager did not start loading, the request is dropped so a later call can
                // retry; the method still returns true.
                if (!_goRequest._loading)
                {
                    _goRequest = null; // cannot load go
                }
                return true;
            }
            // Reached only when _goRequest exists without a running coroutine.
            return false; // a load request is already pending
        }
        // else, pull from an asset bundle as the lobby card is available in the live asset bundle
        DownloadRequestCallbackGroup localCallbacks = new DownloadRequestCallbackGroup();

        // Request own asset bundle handler
        localCallbacks._successCb = (DownloadRequest request) => {
            // Both callbacks check that the request is for this tile's current theme and that the
            // tile was not cleared or aborted meanwhile, since the tile may be reassigned while
            // the download runs.
            if (_theme._id == request._theme && !_loadingAborted && _cleared)
            {
                _dlRequest = request;
                request.LoadAssetBundle(DownloadRequestSource.ThemeSelector);
            }
            return true;
        };
        
        // Got asset bundle from above call, now load the lobby card from the bundle and set tile art
        localCallbacks._assetBundleLoadedCb = (DownloadRequest request) => {
            if (_theme._id == request._theme && !_loadingAborted && _cleared)
            {
                _dlRequest = request; // cache so that we can give back the asset bundle later
                StartCoroutine( LoadCardFromAssetBundleAsync() );
            }
            else
            {
                // the tile manager wants to do something else with this tile
                request.DoneWithAssetBundle(DownloadRequestSource.ThemeSelector);
                _dlRequest = null;
            }
        };

        DownloadManager.instance.DownloadLobbyCard( _theme._id, // What lobby card are we fetching
                                                    DownloadRequestSource.ThemeSelector, // Who's requesting it
                                                    localCallbacks); // The what-to-do-once-the-thing-is-done section
        return true;
    }

    IEnumerator LoadCardFromAssetBundleAsync()
    {
        // For a theme id "Reels" this requests the asset "lobbycard-reels".
        string requestFile = string.Format("lobbycard-{0}", _theme._id.ToLowerInvariant()); // by convention, lobby cards must be lowercase in the asset bundle
        AssetBundleRequest lobbyCardRequest = _dlRequest._assetBundle.LoadAssetAsync(requestFile);
        yield return lobbyCardRequest;
        // Checked again after the yield, because ClearTile may have released _dlRequest or the
        // tile may now hold another theme.
        if (_dlRequest != null && 
            _theme._id == _dlRequest._theme && 
            !_loadingAborted && 
            _cleared)
        {
            OnLobbyCardResourceLoaded( lobbyCardRequest.asset as GameObject );
        }
    }

    /// <summary>
    /// Common end point of every load path. It logs and skips when the tile was aborted or cleared;
    /// otherwise it gets or adds a ThemeSelectorCard on the loaded object and passes it to
    /// SetTileArt.
    /// </summary>
    void OnLobbyCardResourceLoaded(GameObject go)
    {
        // we might get here from anywhere so do a sanity check
        if (_loadingAborted || !_cleared)
        {
            FC.Debug.LogWarningFormat("UITileNew.SetThemeTileArt: Not running SetTileArt ({0}), _loadingAborted == {1} || _cleared == {2}", (_isPromo) ? "PromoCard" : _theme._id, _loadingAborted, _cleared);
        }
        else
        {
            if (_theme != null)
            {
                FC.Debug.Log("UITileNew.SetThemeTileArt: Loading theme " + _theme._id);
            }
            else if (_isPromo)
            {
                FC.Debug.Log("UITileNew.SetThemeTileArt: Loading promo");
            }

            ThemeSelectorCard lobbyCardPrefab = go != null ? go.GetComponent<ThemeSelectorCard>() : null;
            bool autoGenned = false;
            // A loaded object without a ThemeSelectorCard gets one added at runtime; a null object
            // reaches SetTileArt as null and is logged there.
            if (lobbyCardPrefab == null && go != null)
            {
                // auto-generate lobby card from asset
                lobbyCardPrefab = go.AddComponent<ThemeSelectorCard>();
                autoGenned = true;
            }

            SetTileArt(lobbyCardPrefab);

            if (autoGenned)
            {
                // temporary offset adjust (to move icon up just a bit)
                _lobbyCard.GetComponentInChildren<Image>().GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -40);
            }
            
            ThemeSelectorCardViewSwitcher cardViewSwitcher = _lobbyCard != null ? _lobbyCard.GetComponent<ThemeSelectorCardViewSwitcher>() : null;
            if (cardViewSwitcher != null)
            {
                cardViewSwitcher.InitFromSettings( GameSettings.instance.GetLobbyCardSettings(_theme._id) );
            }
        }
        // Cleared on the skipped path too, so an aborted load no longer blocks SetThemeTileArt.
        _goRequest = null;
    }

    /// <summary>
    /// Loads promo art from resources. The flags are set first because OnLobbyCardResourceLoaded
    /// refuses to run while _loadingAborted is set or _cleared is false.
    /// </summary>
    public void SetPromoTileArt(string resourceName, int order)
    {
        _isPromo = true;
        _loadingAborted = false;
        _cleared = true; // set to true to signal SetThemeTileArt that the tile is good to go
        _goRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad( resourceName, false, OnLobbyCardResourceLoaded, null, true );
        _timedEventPromo = GetComponentInChildren<TimedEventQuestPromoTile>(true);
    }
    
    /// <summary>
    /// Loads promo art from an already downloaded bundle. The request's _userData names the asset
    /// inside it, and GetPromoAssetBundleName returns the same string.
    /// </summary>
    public void SetPromoTileArt(DownloadRequest promoDl, int order, PromoInfo info)
    {
        _isPromo = true;
        _loadingAborted = false;
        _cleared = true; // set to true to signal SetThemeTileArt that the tile is good to go
        _dlRequest = promoDl;
        StartCoroutine( LoadPromoFromAssetBundle(info) );
    }
    
    IEnumerator LoadPromoFromAssetBundle(PromoInfo info)
    {
        AssetBundleRequest load = _dlRequest._assetBundle.LoadAssetAsync(_dlRequest._userData);
        yield return load;
        // Once the card is built, looks for a timed-event promo component inside the new art,
        // inactive ones included, and initializes it with the promo info.
        if (_dlRequest != null && !_loadingAborted && _cleared)
        {
            OnLobbyCardResourceLoaded(load.asset as GameObject);
            _timedEventPromo = GetComponentInChildren<TimedEventQuestPromoTile>(true);
            if (_timedEventPromo != null)
                _timedEventPromo.Init(info, this);
        }
    }

    /// <summary>
    /// Adds a PromoTile component if one is missing and initializes it. A null info leaves the tile
    /// without one, so HasCustomIndex reports false and IsDocked only checks the lobby's docked
    /// slot.
    /// </summary>
    public void SetupPromoTile(PromoInfo info)
    {
        if (info != null)
        {
            _promoTile = transform.GetOrAddComponent<PromoTile>();
            _promoTile.Init(info);
        }
    }
    
    public string GetPromoAssetBundleName()
    {
        if (_dlRequest != null)
        {
            return _dlRequest._userData;
        }
        return string.Empty;
    }

    /// <summary>
    /// Label for log lines: "Promo" for promos, the theme id otherwise, and "NULL" when neither
    /// applies.
    /// </summary>
    string ThemeId
    {
        get
        {
            if (_isPromo)
            {
                return "Promo";
            }
            else if (_theme != null)
            {
                return _theme._id;
            }

            return "NULL";
        }
    }

    /// <summary>
    /// Instantiates the card and its parts under _animationRoot and turns the tile from cleared to
    /// loaded. The card and border must exist before tags, the progressive counter and the rotator
    /// are attached. _cleared must be false before ResetTag and SetMasteryStars, which return early
    /// on a cleared tile.
    /// </summary>
    void SetTileArt(ThemeSelectorCard prefab)
    {
        FC.Debug.Log("SetTileArt: " + this.gameObject.name + ", " + ThemeId);

        if (prefab == null) // failsafe, sometimes sentry says the prefab is null
        {
            FC.Debug.LogError("Lobby card is null " + this.gameObject.name + ": " + ThemeId);
            return;
        }

        // Find the border
        Transform border = prefab._border;
        // When _isSlotsVacation is set, one shared border from resources replaces the card's own
        // border.
        if (GameSettings.instance._isSlotsVacation)
        {
            border = Resources.Load("sv-generic-border", typeof(Transform)) as Transform;   // Must change dependency in bundle to include "resources.bundle"
        }

        if (border != null)
        {
            _border = border.transform.InstantiateAsChild( _animationRoot );
        }

        // Instantiate the card
        Transform lobbyCardTransform = prefab.transform.InstantiateAsChild( _animationRoot );
        _lobbyCard = lobbyCardTransform.GetComponent<ThemeSelectorCard>();

        // Set the lobbycard to the back so it's behind the tags and borders
        lobbyCardTransform.SetAsFirstSibling();
        if (_border != null)
        {
            _border.SetAsFirstSibling();
        }

        if (_changeableBorder != null)
        {
            _changeableBorder.SetUpBorder(_isPromo);
            _changeableBorder.SetTagLineText(_quest != null ? _quest.GetInstructionTextNoQuantity() : _lobbyCard._tagLine);
        }

        // Make sure text goes on top
        if (_themeTagGO != null)
        {
            _themeTagGO.transform.SetAsLastSibling();
        }

        if (!_isPromo)
        {
            // Themes with _forceNoJackpot get no counter. Otherwise the live progressive
            // tournament is used; if there is none, the key and amount stored in the persisted log
            // for this theme are shown instead.
            bool noJackpot = (_theme._forceNoJackpot);

            if (noJackpot)
            {
                SetProgressive(null);
            }
            else
            {
                Tournament tMan = TournamentDataManager.instance.TryGetProgressiveTournament(_theme._id);
                SetProgressive(tMan, !_doneProgressiveSetup);

                if (tMan == null && DataPersister.instance != null && DataPersister.instance._log != null)
                {
                    PersistedDataLog log = DataPersister.instance._log;
                    if (log.jackpotThemeToKey != null && log.jackpotThemeToKey.ContainsKey(_theme._id))
                    {
                        string key = log.jackpotThemeToKey[_theme._id];
                        double amount = log.jackpotAmounts[_theme._id];
                        SetProgressive(key, amount);
                    }
                }
            }
        }

        // Card masks and rotation only run when the lobby config enables animated cards and
        // _isSlotsVacation is off.
        if (!GameSettings.instance._isSlotsVacation && _lobby._config._animatedCards)
        {
            //mask unique id
            ThemeSelectorCard card = _lobbyCard.GetComponent<ThemeSelectorCard>();
            if (card != null && card._mask != null)
            {
                // Gives neighbouring cards distinct power-of-two mask ids. Sibling index 10 gives
                // 10 % 8 = 2, and 2^2 = 4, so ids cycle through 1, 2, 4 and up to 128 every eight
                // tiles.
                int id = _siblingIndex % 8;
                id = (int)Mathf.Pow(2, id);
                card._mask.SetUniqueId(id, id);
            }

            //rotation
            if (!_lobby._config._disableCardsAnimationRotations && !_isPromo)
            {
                // A rotator assigned in the inspector wins; otherwise one is added to the card's
                // animation root and filled from the card.
                if (_rotatorOverride != null)
                {
                    _rotator = _rotatorOverride;
                }
                else if (card != null && card._animationRoot != null)
                {
                    _rotator = card._animationRoot.gameObject.AddComponent<ThemeSelectorCardRotator>();
                    _rotator.FillArrays(card.gameObject);
                }

                if (_rotator != null)
                {
                    int cardsPerAnimationRotation = _lobby._cardsPerAnimationRotation;
                    // Spreads the rotation phase across tiles: with 3 cards per rotation, order 7
                    // gets index 1.
                    _rotator._index = _order % cardsPerAnimationRotation;
                    _rotator.tile = this;
                    _rotator.SetState(false);
                    // Rotation starts now only if the lobby already allowed animation; otherwise
                    // ToggleAnimationAllowed starts it later.
                    if (_canAnimate)
                    {
                        _rotator.ToggleRotation(true);
                    }
                }
            }
        }

        HidePlaceholder();
        _cleared = false;
        _addToQueue = false; // no matter what, we're here, ready to play
        if (!_isPromo && !_notInLobby)
        {
            _lobby._tilesLoaded++;
        }
        // ResetLockedStatus must run before SetMasteryStars and ResetTag, because both read the
        // lock state.
        ResetLockedStatus();
        SetMasteryStars();
        // Tags depend on tuning data such as unlock levels and key costs, so they wait until that
        // data is downloaded.
        if (TuningDataManager.instance._tuningDataDownloaded)
        {
            ResetTag();
        }

        if (_tournamentNode != null)
        {
            _tournamentNode.SetActive(true);
        }

        // A hidden tile is shown only if its position falls within the screen bounds.
        if (!_isVisible)
        {
            SetVisibleStatus(!IsTileOffScreen());
        }

        // flagged because someone attempted to immediatelly enter this theme while it was loading
        if (_enterAfterArtLoad)
        {
            _enterAfterArtLoad = false;
            OnPointerClick(null);
        }
    }

    void onSiblingOrderChanged()
    {
        _siblingIndex = _t.GetSiblingIndex();
    }

    void Update()
    {
    }

    /// <summary>
    /// Records whether cards may animate and starts or stops the current rotator. SetTileArt reads
    /// the flag for rotators made later, and ClearTile resets it to false.
    /// </summary>
    public void ToggleAnimationAllowed(bool state)
    {
        if (state) //cards have animated in, animate them too
        {
            _canAnimate = true;
            if (_rotator != null)
            {
                _rotator.ToggleRotation(true);
            }
        }
        else
        {
            _canAnimate = false;
            if (_rotator != null)
            {
                _rotator.ToggleRotation(false);
            }
        }
    }

    /// <summary>
    /// Gives the tile's button the onClick event of the given prefab's button.
    /// </summary>
    public void ReplacePromoTileArt(GameObject promoArtPrefab)
    {
        Button promoButton = promoArtPrefab.GetComponent<Button>();
        _button.onClick = promoButton.onClick;
    }

    /// <summary>
    /// Returns the tile to its placeholder state and releases its art. It marks loading aborted
    /// first, so in-flight callbacks discard their results. While a resource load is pending it
    /// returns at once, stopping that load only when hidingLobby is true; a pending bundle request
    /// is released instead, passing clearUnusedResources on. A card still shown on the loading
    /// screen is left in place, and the tile stays loaded.
    /// </summary>
    public void ClearTile(bool hidingLobby = false, bool clearUnusedResources = true)
    {
        _loadingAborted = true;

        if (_goRequest != null)
        {
            if (hidingLobby)
            {
                AsynchronousLoadingManager._instance.StopGameObjectLoad( _goRequest );
                _goRequest = null;
            }
            return;
        }
        else if (_dlRequest != null)
        {
            _dlRequest.DoneWithAssetBundle(DownloadRequestSource.ThemeSelector, clearUnusedResources);
            _dlRequest = null;
        }
        
        // Nothing was built yet, so only the abort and the request release above were needed.
        if (_cleared)
        {
            return;
        }

        if (_lobbyCard != null)
        {
            if (_lobbyCard._inLoadingScreen)
            {
                return;
            }
            DestroyLobbyCard();
        }

        if (_themeTagGO != null)
        {
            Destroy(_themeTagGO);
            _themeTagGO = null;
        }

        if (_secondaryTagGO != null)
        {
            Destroy(_secondaryTagGO);
            _secondaryTagGO = null;
        }

        if (_border != null)
        {
            Destroy(_border.gameObject);
            _border = null;
        }

        if (_masteryStars != null)
        {
            Destroy(_masteryStars);
            _masteryStars = null;
        }

        if (_tournamentNode != null)
        {
            _tournamentNode.SetActive(false);
        }

        // The rotator is only stopped and dropped here.
        if (_rotator != null)
        {
            _rotator.ToggleRotation(false);
            _rotator = null;
        }

        ShowPlaceholder();

        // Setting _cleared lets SetThemeTileArt load again; HideStatus removes any download
        // progress display.
        _cleared = true;
        _addToQueue = false; // on second thought, this tile can be tossed to some other should-be-cleared tile
        _lobby._tilesLoaded--;
        _inStateTransition = false;
        _canAnimate = false;

        HideStatus();
    }

    /// <summary>
    /// If this tile owns the shared machine-load coroutine, the shared slot is released so that a
    /// tile going inactive mid-sequence does not keep the other tiles blocked.
    /// </summary>
    void OnDisable()
    {
        if (_ownDownloadCor != null && _playButtonClickedDownloadCor == _ownDownloadCor)
        {
            _playButtonClickedDownloadCor = null;
        }
        _ownDownloadCor = null;
    }

    /// <summary>
    /// Clears art and releases bundles if the tile is still loaded, then unsubscribes from the
    /// lobby. DOTween.Kill with the shared id completes the slide-in tweens of every tile that
    /// carries the id, not just this one.
    /// </summary>
    void OnDestroy()
    {
        if (!_cleared)
        {
            ClearTile();
        }

        _lobby.OnSiblingOrderChanged -= onSiblingOrderChanged;

        DOTween.Kill(TILE_TWEEN_TAG, true);
    }

    /// <summary>
    /// Needs _lobbyCard to be non-null; ClearTile checks this before calling.
    /// </summary>
    public void DestroyLobbyCard()
    {
        Destroy(_lobbyCard.gameObject);
        _lobbyCard = null;
    }

    public void HidePlaceholder()
    {
        if (_placeholderCard != null)
        {
            _placeholderCard.SetActive(false);
        }
    }

    public void ShowPlaceholder()
    {
        if (_placeholderCard != null)
        {
            _placeholderCard.SetActive(true);
        }
    }

    /// <summary>
    /// Promo tiles are always unlocked. Coming Soon themes are always locked. Any one of the four
    /// checks unlocks the tile.
    /// </summary>
    public void ResetLockedStatus()
    {
        // Promo tiles are handled first, because a promo tile may have no theme to read below.
        if (_isPromo)
        {
            _locked = false;
            return;
        }

        // Coming Soon is never unlocked via call to hasSubscription
        if (_theme._TagType == ThemeSelectorTags.TagType.ComingSoon 
            || _theme._SecondaryTagType == ThemeSelectorTags.TagType.ComingSoon)
        {
            _locked = true;
            return;
        }
        
        if (SubscriptionManager.HasSubscriptionForTag(_theme._TagType)
            || DataPersister.instance._data.IsMachineUnlocked(_theme._id)
            || PromoManager.IsThemeUnlocked(_theme._id)
            || Brain.instance._vipManagerModel.AllThemesUnlocked)
        {
            _locked = false;
            return;
        }

        _locked = true;
    }

    /// <summary>
    /// Re-applies the border tag line, for example after _quest changes; needs both the border and
    /// a loaded card.
    /// </summary>
    public void ResetQuestLine()
    {
        if(_changeableBorder != null && _lobbyCard != null)
        {
            _changeableBorder.SetTagLineText(_quest != null ? _quest.GetInstructionTextNoQuantity() : _lobbyCard._tagLine);
        }
    }

    /// <summary>
    /// Rebuilds the tags and button state from the lock. Unlocked tiles are interactable and lose
    /// their tag, except VIP tags, which stay visible. Locked Coming Soon or VIP tiles get their
    /// tag, a grey card and a disabled button. Other locked tiles show an unlock tag built from the
    /// per-theme settings when present, or from the key cost alone otherwise.
    /// </summary>
    public void ResetTag()
    {
        if (_isPromo || _cleared)
        {
            return;
        }
        
        // Set Secondary Tags first
        SetSecondaryTag(_theme._SecondaryTagType);

        // if the theme is unlocked, remove the tag
        if (!_locked)
        {
            _button.interactable = true;
            // special case VIP look for grayscaling
            if (ThemeSelectorTags.IsVipTag(_theme._TagType))
            {
                SetTag(_theme._TagType);

                if (_changeableBorder != null)
                {
                    _changeableBorder.SetBorderForTag(_theme._TagType);
                }
            }
            else
            {
                SetTag(ThemeSelectorTags.TagType.None);

                if (_changeableBorder != null)
                {
                    _changeableBorder.ToggleLockedBorder(false);
                }
            }

            // Restores full colour in case an earlier locked pass greyed the card.
            if (_lobbyCard._lobbyCardSprite != null)
            {
                _lobbyCard._lobbyCardSprite.color = Color.white;
            }
            return;
        }

        if (_theme._TagType == ThemeSelectorTags.TagType.ComingSoon || ThemeSelectorTags.IsVipTag(_theme._TagType))
        {
            _button.interactable = false;
            SetTag(_theme._TagType);

            if (_lobbyCard._nameText != null)
            {
                _lobbyCard._nameText.SetActive(true);
            }

            if (_changeableBorder != null)
            {
                _changeableBorder.SetBorderForTag(_theme._TagType);
            }

            if (_lobbyCard._lobbyCardSprite != null)
            {
                _lobbyCard._lobbyCardSprite.color = new Color(0.5f, 0.5f, 0.5f, 1f); // grayscale
            }
            return;
        }
        // else, this theme has options for unlock, data permitting
        
        if (_settings != null) // we prefer new tag behavior because of the API
        {
            ThemeSelectorTags.TagType tag = ThemeSelectorTags.TagType.None;
            string tagText = string.Empty;
            object tagData = null;

            // Stays -1 when there is no player data, so any positive required level counts as
            // unmet.
            int playerLevel = -1;
            if (DataPersister.instance._data != null)
            {
                playerLevel = (int)DataPersister.instance._data.xpLevel;
            }
            int requiredLevel = _settings._unlockLevel;

            bool hasKeys = false;
            bool hasRequiredLevel = false;

            
            // First Set required Level
            if (_settings.RequiresLevel())
            {
                // A required level of 0 counts as met. For example, required level 10 with player
                // level 8 gives the UnlockLevel tag with the text "Unlock at Level 10" and data
                // 10, while player level 12 meets it.
                if (requiredLevel != 0)
                {
                    if (playerLevel >= requiredLevel)
                    {
                        hasRequiredLevel = true;
                    }
                    else
                    {
                        hasRequiredLevel = false;
                        tag = ThemeSelectorTags.TagType.UnlockLevel;
                        tagText = "Unlock at Level " + requiredLevel;
                        tagData = requiredLevel;

                        if(_changeableBorder != null)
                        {
                            _changeableBorder.ToggleLockedBorder(true);
                        }

                        if (_lobbyCard._lobbyCardSprite != null)
                        {
                            _lobbyCard._lobbyCardSprite.color = new Color(0.5f, 0.5f, 0.5f, 1f); // grayscale
                        }
                    }
                }
                else
                {
                    hasRequiredLevel = true;
                }
            }
            else
            {
                hasRequiredLevel = true;
            }

            // Then Required Key logic
            if (_settings.RequiresKeys())
            {
                // The key cost comes from the key manager per theme; a cost of 3 with 5 keys held
                // is met.
                int keysNeeded = Brain.instance._keyManager.NextMachineUnlockKeyCost(_theme._id);
                int keys = Brain.instance._keyManager._keys;
                if (keys >= keysNeeded)
                {
                    hasKeys = true;
                }
                else
                {
                    // When both level and keys fall short, the key tag replaces the level tag,
                    // while tagText and tagData keep the level values.
                    hasKeys = false;
                    tag = ThemeSelectorTags.TagType.NeedsMoreKeys;
                }
            }
            else
            {
                hasKeys = true;
            }

            // Only when both conditions are met does the tag become UnlockNow and the button
            // enable. A met level with 1 key against a cost of 3 leaves NeedsMoreKeys and a
            // disabled button.
            if (hasKeys && hasRequiredLevel)
            {
                tag = ThemeSelectorTags.TagType.UnlockNow;
                tagText = string.Empty;
                _button.interactable = true;
            }
            else
            {
                _button.interactable = false;
            }
            

            SetTag(tag, tagText, tagData);
        }
        else
        {
            // Without settings the button stays interactable and only keys decide the tag. A cost
            // of 1 reads "NEEDS 1 KEY" and a cost of 3 reads "NEEDS 3 KEYS", with the cost passed
            // as tag data.
            _button.interactable = true;
            KeyManager keyManager = Brain.instance._keyManager;
            int keyCost = keyManager.NextMachineUnlockKeyCost(_theme._id);
            if (keyManager._keys < keyCost)
            {
                string tagText = string.Format("NEEDS {0} KEY{1}", keyCost, keyCost == 1 ? string.Empty : "S");
                SetTag(ThemeSelectorTags.TagType.NeedsMoreKeys, tagText, keyCost);
            }
            else
            {
                SetTag(ThemeSelectorTags.TagType.UnlockNow);
            }
        }
    }

    /// <summary>
    /// Replaces the primary tag object with a new instance of the art for the tag, or removes it
    /// for None. It returns without change when no art provider or prefab exists, leaving any old
    /// tag in place.
    /// </summary>
    void SetTag(ThemeSelectorTags.TagType tag, string text = "", object userData = null)
    {
        if (tag == ThemeSelectorTags.TagType.None)
        {
            if (_themeTagGO != null)
            {
                Destroy(_themeTagGO);
            }
            return;
        }

        if (ThemeTagsArtProvider.instance == null)
        {
            return;
        }

        ThemeSelectorTags.ThemeSelectorTagArt tagArt = ThemeTagsArtProvider.instance.GetTag(tag);
        if (tagArt == null || tagArt._tagPrefab == null)
        {
            return;
        }

        if (_themeTagGO != null)
        {
            Destroy(_themeTagGO);
        }

        Transform tagTransform = tagArt._tagPrefab.InstantiateAsChild(_animationRoot.transform);

        // Move tags up to the local pos we specify, making the transform at the _animationRoot transform actually correct position.
        tagTransform.localPosition = _lobby._config._tagPos;
        tagTransform.SetAsLastSibling();

        // Shift position for tall cards
        if (tag == ThemeSelectorTags.TagType.UnlockLevel)
        {
            LobbyCardSettings cardSettings = GameSettings.instance.GetLobbyCardSettings(_theme._id);
            if (cardSettings != null)
            {
                if (cardSettings._style == ThemeSelectorCardViewSwitcher.Style.Tall)
                {
                    tagTransform.localPosition += new Vector3(0, -268, 0);
                }
            }
        }

        _themeTagGO = tagTransform.gameObject;

        // Only the first text proxy found, inactive ones included, receives text.
        TextBoxProxy[] texts = _themeTagGO.GetComponentsInChildren<TextBoxProxy>(true);
        TextBoxProxy text3d = texts == null || texts.Length <= 0 ? null : texts[0];

        if (text3d)
        {
            // Text from the tag art wins over the passed text, which is used only when the art
            // defines none. %LEVEL_COST% is replaced with userData read as an int (10 gives "10"),
            // or with an empty string when userData is null.
            if (tagArt._text != String.Empty)
            {
                string unlockText = tagArt._text;
                if(unlockText.Contains("%LEVEL_COST%"))
                {
                    string levelCostString = string.Empty;
                    if (userData != null)
                    {
                        int levelCost = (int)userData;
                        levelCostString = levelCost.ToString();
                    }
                    unlockText = unlockText.Replace("%LEVEL_COST%", levelCostString);
                }
                text3d.text = unlockText;
            }
            else if (text != String.Empty)
            {
                text3d.text = text;
            }
        }

        // The lock shown on a subscription tag follows whether the player has a subscription for
        // this tag.
        SubscriptionTag sub = _themeTagGO.GetComponentInChildren<SubscriptionTag>();
        if(sub != null)
        {
            sub.UpdateLock(!SubscriptionManager.HasSubscriptionForTag(tag));
        }
    }

    /// <summary>
    /// Follows the same pattern for the second tag slot, placed at the lobby config's secondary
    /// position; unlike SetTag, it does not move the tag to the last sibling.
    /// </summary>
    void SetSecondaryTag(ThemeSelectorTags.TagType tag)
    {
        if (tag == ThemeSelectorTags.TagType.None && _secondaryTagGO != null)
        {
            Destroy(_secondaryTagGO);
            return;
        }

        if (ThemeTagsArtProvider.instance == null)
            return;

        ThemeSelectorTags.ThemeSelectorTagArt tagArt = ThemeTagsArtProvider.instance.GetTag(tag);
        if (tagArt != null && tagArt._tagPrefab != null)
        {
            if (_secondaryTagGO != null)
            {
                Destroy(_secondaryTagGO);
            }

            Transform tagTransform = tagArt._tagPrefab.InstantiateAsChild(_animationRoot.transform);
            // Move secondary tags up to the local pos we specify, making the transform at the _animationRoot transform actually correct position.
            tagTransform.localPosition = _lobby._config._secondaryTagPos;
            _secondaryTagGO = tagTransform.gameObject;
        }
    }

    /// <summary>
    /// Rebuilds the stars from scratch on each call. They appear on unlocked tiles, or on all tiles
    /// when the art provider's _alwaysShowMasterStars is set, and are placed last so they draw over
    /// the card.
    /// </summary>
    public void SetMasteryStars()
    {
        if (_isPromo || _cleared)
        {
            return;
        }

        // always start out by destroying the mastery stars
        if (_masteryStars != null)
        {
            Destroy(_masteryStars);
            _masteryStars = null;
        }

        // Now apply mastery logic
        if (ThemeTagsArtProvider.instance != null)
        {
            if (ThemeTagsArtProvider.instance._alwaysShowMasterStars || !_isLocked)
            {
                MasteryStarsView masteryPrefab = ThemeTagsArtProvider.instance._masterStarsPrefab;
                if (masteryPrefab != null)
                {
                    Transform masteryTransform = masteryPrefab.transform.InstantiateAsChild(_animationRoot.transform);
                    //Move tags up to the local pos we specify, making the transform at the _animationRoot transform actually correct position.
                    masteryTransform.localPosition = _lobby._config._masteryStarsPos;
                    masteryTransform.SetAsLastSibling();

                    _masteryStars = masteryTransform.gameObject;

                    MasteryStarsView newMasteryStars = _masteryStars.GetComponent<MasteryStarsView>();
                    if (newMasteryStars != null)
                    {
                        if (_theme != null)
                        {
                            newMasteryStars.SetUpLobbyCardPrefab(_theme._id);
                        }
                        else
                        {
                            FC.Debug.LogError("theme is null", this);
                        }
                    }
                    else
                    {
                        FC.Debug.LogError("Component in mastery stars is null.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both overloads hand off to the card with OnSetProgressive as the callback; the second one
    /// supplies a stored key and amount when no tournament is live.
    /// </summary>
    void SetProgressive(Tournament tournament, bool showCounterOverride = false)
    {
        _lobbyCard.SetProgressive(this, tournament, showCounterOverride, OnSetProgressive);        
    }

    void SetProgressive(string key, double amount)
    {
        _lobbyCard.SetProgressive(this, null, false, OnSetProgressive, key, amount);
    }

    public void OnSetProgressive(JackpotCounter counter)
    {
        if (_jackpotCor != null)
        {
            StopCoroutine(_jackpotCor);
        }
    }

    IEnumerator ToggleJackpotTagCor(GameObject counter)
    {
        while (true)
        {
            if (counter == null)
            {
                break;
            }
            counter.SetActive(true);
            if (_themeTagGO == null)
            {
                break;
            }
            _themeTagGO.SetActive(false);            
            yield return new WaitForSeconds(5f);
            if (_themeTagGO == null)
            {
                break;
            }
            _themeTagGO.SetActive(true);
            if (counter == null)
            {
                break;
            }
            counter.SetActive(false);
            yield return new WaitForSeconds(3f);
        }
        _jackpotCor = null;
        yield break;
    }

#region OnClick

    /// <summary>
    /// Entry point for both real clicks and programmatic ones with null event data, such as those
    /// from SetTileArt and OnUnlock. Checks run in order: right clicks, empty tiles, locked Coming
    /// Soon, the speed lock, a visible placeholder, then missing tuning or tournament data. Locked
    /// tiles then give feedback, and a combined gate blocks entry. A click that passes is logged
    /// and either routed to promos or starts the theme download or load.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData != null)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                FC.Debug.Log("UITileNew.OnPointerClick: Click with right button");
                return;
            }
        }

        if (_cleared)
        {
            FC.Debug.Log("UITileNew.OnPointerClick: Tile is clear");
            return;
        }

        if (_theme != null
            && _theme._TagType == ThemeSelectorTags.TagType.ComingSoon
            && _locked)
        {
            FC.Debug.Log("UITileNew.OnPointerClick: _locked: " + _locked + ", tag is " + _theme._TagType);
            return;
        }

        if (eventData != null && _speedLocked)
        {
            FC.Debug.Log("UITileNew.OnPointerClick: _speedLocked: " + _speedLocked);
            return;
        }

        // A visible placeholder means art is still loading; the click is ignored unless loading
        // was aborted.
        if (_placeholderCard != null && _placeholderCard.activeSelf && !_loadingAborted)
        {
            FC.Debug.Log("UITileNew.OnPointerClick: placeholder active and loadingAborted is false");
            return;
        }

        // Check if tuning data has been downloaded.  If it has not, prevent the player from entering themes.
        if (TuningDataManager.instance == null || !TuningDataManager.instance._tuningDataDownloaded)
        {
            Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData, "clicked a lobby tile without tuning data");
            return;
        }

        if (!TournamentDataManager._dataLoaded && _fromTournament)
        {
            Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData, "clicked a lobby tile without tournament data");
            return;
        }

        if (_theme != null)
        {
            // Recorded before the remaining gates so DownloadSuccess can tell whether this theme
            // was the last one tapped.
            _lastThemeClicked = _theme._id;
        }

        // While a download runs, a click only brings back the progress display.
        if (_waitingForDownload)
        {
            ShowStatus();
        }
        
        // Tournament and timed-event entries bypass the lock.
        bool locked = _isLocked && !_fromTournament && !_fromTimedEventQuest;
        // Feedback for a locked click while the lobby is not seeking. Tags outside the
        // non-clickable list get a sound and the key window; then either the subscription tag's
        // handler runs or the tag bounces.
        if (locked && !_lobby._locked && _theme != null)
        {
            if (!_nonClickableTags.Contains(_theme._TagType))
            {
                if (AudioPlayer.instance._globalAudio._themeLockedSound._audioClip != null)
                {
                    AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._themeLockedSound);
                }

                if (KeyManagerUI.instance != null)
                {
                    int keysNeeded = Brain.instance._keyManager.NextMachineUnlockKeyCost(_theme._id);
                    int keys = Brain.instance._keyManager._keys;
                    bool hasKeys = false;
                    bool showWindow = true;
                    // With settings, the key window shows only when the theme requires keys;
                    // without settings it always shows. hasKeys is true when held keys reach the
                    // cost, for example 3 needed and 3 held.
                    if (_settings != null)
                    {
                        if (_settings.RequiresKeys())
                        {
                            hasKeys = (keysNeeded <= keys);
                        }
                        else
                        {
                            showWindow = false;
                        }
                    }
                    else
                    {
                        hasKeys = (keysNeeded <= keys);
                    }

                    if (showWindow)
                    {
                        KeyManagerUI.instance.ShowWindow(_theme._id, keysNeeded, hasKeys, this);
                    }
                }
            }

            SubscriptionTag sub = _themeTagGO != null ? _themeTagGO.GetComponent<SubscriptionTag>() : null;
            if (sub != null)
            {
                sub.OnLockedClick(_theme);
            }
            else if (_themeTagGO != null)
            {
                // Kills any running bounce and resets the scale, so repeated clicks do not
                // compound. The yoyo to 0.95 over 0.1 s with 4 loops shrinks and returns twice,
                // ending at scale 1 after 0.4 s.
                DOTween.Kill(_themeTagGO.transform);
                _themeTagGO.transform.localScale = Vector3.one;
                _themeTagGO.transform.DOScale(0.95f, 0.1f)
                    .SetLoops(4, LoopType.Yoyo);
            }
        }

        // Consolidate checks that we are NOT able to enter a slot machine.  Cuts down on nested statements with 
        // else and subconditionals that aren't necessary.
        if (_waitingForDownload || locked || (!TournamentDataManager._dataLoaded && _fromTournament) || 
            !UiManager.instance.CanLeaveLobby() || !this.gameObject.activeInHierarchy || _lobby._locked ||
            UiManager.instance._currentFullScreenWindow != null || UiManager.instance._inStateTransition || 
            _lobby._themeIsDownloading)
        {
            FC.Debug.Log("--------- '" + gameObject.name + "' clicked, waiting: " + _waitingForDownload + 
                " / tdmData:" + (!TournamentDataManager._dataLoaded && _fromTournament) + 
                " / leave:" + !UiManager.instance.CanLeaveLobby() + " / isLocked:" + _isLocked +
                " / fromTournament:" + _fromTournament + " / inTrans:" + UiManager.instance._inStateTransition + 
                " / seeking:" + _lobby._locked + 
                " / _currentFullScreenWindow:" + (UiManager.instance._currentFullScreenWindow != null) + 
                " / otherDownload:" + _lobby._themeIsDownloading);
            return;
        }


        // Refreshes the tag as if unlocked, then restores the lock so the stored state is
        // unchanged.
        if (_fromTimedEventQuest || _fromTournament)
        {
            if (_locked)
            {
                _locked = false;
                ResetTag();
                _locked = true;
            }
        }

        TrackingEvent clickEvent = new TrackingEvent(TrackingEventCategory.tile, TrackingEventType.click)
        {
            promo = (_promoTile != null && _promoTile._info != null) ? _promoTile._info._id : string.Empty,
            sub3 = (_theme != null) ? _theme._id : string.Empty,
            val = Time.time,
            cnt = 1.0, // count
            // this function is also called programmatically on other occasions, so account for that by modifying the interaction
            interaction = (eventData != null) ? "click" : "other"
        };
        TrackingEngine.UploadEvent(clickEvent, true);

        // These entry flags last for one click only.
        _fromTournament = false;
        _fromTimedEventQuest = false;

        // if there is a promo tile, activate its click response
        if (_isPromo)
        {
            PromoTileClicked();
            return;
        }

        if (AudioPlayer.instance._globalAudio._uiButtonClick != null && AudioPlayer.instance._globalAudio._uiButtonClick._audioClip != null)
        {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick);
        }

        // Enters the global state transition once per tile; DownloadStatus, DownloadError and the
        // load coroutine's early exit release it.
        if (!_inStateTransition)
        {
            UiManager.instance.SetInStateTransition(true);
            _inStateTransition = true;
        }

        // Play loading animation
        if (GameSettings.instance._playLoadingAnimationBeforeThemeDownload)
        {
            // When the animation plays first, this method does not call DownloadThemeIfNeeded
            // itself.
            ThemeSelectorObjectAnimator animator = GetComponent<ThemeSelectorObjectAnimator>();
            if (animator != null)
            {
                animator.PlayShortAnimation(_theme);
            }
        }
        else
        {
            DownloadThemeIfNeeded(_theme._id);
        }
    }

    /// <summary>
    /// Returns false and starts the machine-load sequence when the theme needs no download or is
    /// already downloaded; otherwise it starts a download and returns true. Progress goes to
    /// DownloadStatus unless an override callback is given, and success and error go to
    /// DownloadSuccess and DownloadError.
    /// </summary>
    public bool DownloadThemeIfNeeded(string themeId, Action<int> downloadStatusCbOverride = null)
    {
        if (!_theme._DlSlot || DownloadManager.instance.IsThemeDownloaded(themeId))
        {
            PlayButtonClickedDownload();
            return false;
        }

        // Only needed if this has to download and has not loaded yet.
        _waitingForDownload = true;

        if (_callbacks == null)
        {
            _callbacks = new DownloadRequestCallbackGroup();
        }
        _callbacks._successCb = DownloadSuccess;
        _callbacks._statusCb = (downloadStatusCbOverride == null) ? DownloadStatus : downloadStatusCbOverride;
        _callbacks._errorCb = DownloadError;

        TrackingEvent loadThemeEvent = new TrackingEvent(TrackingEventCategory.ftue, TrackingEventType.load_theme)
        {
            sub5 = themeId,
            sub6 = TrackingEventSub1.download.ToString(),
            val = Time.time,
            cnt = 1.0 // count
        };
        TrackingEngine.UploadEvent(loadThemeEvent, true);

        DownloadManager.instance.DownloadTheme(themeId, DownloadRequestSource.ThemeSelector, _callbacks);

        if (!GameSettings.instance._isSegaOrAtlanta)
        {
            _lobby._themeIsDownloading = true;
        }

        // Keeps the device awake during the download; DownloadSuccess and DownloadError restore
        // the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        return true;
    }

    /// <summary>
    /// Picks one response in priority order: the timed-event promo, then a PromoTile that handles
    /// the click, then PromoTileManager or a sale promo. The credits button is the fallback only
    /// when PromoTileManager exists and both of those decline.
    /// </summary>
    private void PromoTileClicked()
    {
        // timedEvent promo is the most important so we open that first regardless of other promo trigger conditions
        if (_timedEventPromo != null)
        {
            _timedEventPromo.OnClick(this);
            return;
        }
        
        if (_promoTile != null && _promoTile.OnClick())
        {
            return;
        }

        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick);

        if (PromoTileManager.instance != null 
            && !PromoTileManager.instance.OnClick()
            && !PromoManager.TriggerPromo(PromoInfo.TriggerType.Active, PromoInfo.PromoType.Sale, true))
        {
            UiManager.instance.AddCreditsButton(_t, false, false);
        }

        // reset the source reference for the iap screen because lobby promos
        // are not guaranteed to be dummy ones
        IAPScreenV2._refer = "dummy_promo";
    }

    /// <summary>
    /// On screens with an aspect ratio of 1.6 or more, a release counts as a click when its
    /// horizontal travel from the press point is under the low-speed threshold and more than 0.05 s
    /// have passed since the last accepted press. For example, 12 px of travel under a 20 px
    /// threshold qualifies.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (Brain._aspectRatio < 1.6f)
            return;

        float t = Time.time;
        float amount = Math.Abs(eventData.pressPosition.x - eventData.position.x);

        if (amount < _lobby._movementSettings._thresholdForLowSpeedClicks 
            && (t - _lastClickTime) > 0.05f)
        {
            OnPointerClick(eventData);
        }
    }

    /// <summary>
    /// Classic builds turn off the button animation for locked tiles. Presses on non-clickable tags
    /// or unsubscribed VIP tags return before the time is recorded, so no drop-click follows them.
    /// Otherwise the lobby's scroll speed decides whether the button is enabled.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (GameSettings.instance._isClassic)
        {
            if (_isLocked)
            {
                _button.transition = Selectable.Transition.None;
            }
            else
            {
                _button.transition = Selectable.Transition.Animation;
            }            
        }

        if (!_isPromo && _nonClickableTags.Contains(_theme._TagType))
        {
            return;
        }

        if (_theme != null && ThemeSelectorTags.IsVipTag(_theme._TagType) && !SubscriptionManager.HasSubscriptionForTag(_theme._TagType))
        {
            return;
        }
        
        _lastClickTime = Time.time;

        // If this card is moving too fast, disable the button to prevent entering slots/showing download bar
        if (_lobby._speed > _lobby._movementSettings._thresholdForHighSpeedClicks)
        {
            _button.interactable = false;
            _speedLocked = true;
        }
        else
        {
            _button.interactable = true;
            _speedLocked = false;
        }
    }

    /// <summary>
    /// Starts the load sequence only if no tile holds the shared slot, and notes that this tile
    /// owns it so OnDisable can release it.
    /// </summary>
    void PlayButtonClickedDownload()
    {
        if (_playButtonClickedDownloadCor != null)
        {
            return;
        }
        _playButtonClickedDownloadCor = PlayButtonClickedDownloadCor();
        _ownDownloadCor = _playButtonClickedDownloadCor;
        StartCoroutine(_playButtonClickedDownloadCor);
    }

    public static bool HandlingMachineClicked()
    {
        return (_playButtonClickedDownloadCor != null);
    }

    /// <summary>
    /// Locks scrolling, optionally plays the short animation and waits a frame, notifies the lobby,
    /// blocks windows and waits for the screen fade. It then releases the shared slot and loads the
    /// machine if this tile is still enabled and active. The early exit undoes the scroll lock and
    /// the state transition when UiManager says not to load.
    /// </summary>
    IEnumerator PlayButtonClickedDownloadCor()
    {
        _lobby.LockScrolling(true);
        _waitingForDownload = false;

        // We don't know enough to actually load the slot members
        if (!UiManager.instance.ShouldLoadSlotMachine())
        {
            _playButtonClickedDownloadCor = null;
            HideStatus();

            _lobby.LockScrolling(false);
            UiManager.instance.SetInStateTransition(false);
            _inStateTransition = false;
            yield break;
        }

        if (!GameSettings.instance._playLoadingAnimationBeforeThemeDownload)
        {
            ThemeSelectorObjectAnimator animator = GetComponent<ThemeSelectorObjectAnimator>();
            if (animator != null)
            {
                animator.PlayShortAnimation(_theme);

                if (AudioPlayer.instance._globalAudio._unlockUnlock._audioClip != null)
                {
                    AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._unlockUnlock);
                }

                yield return null; // let the animation start
            }
            else
            {
                yield return null; // there are no animations, we''ll just wait out click cycle
            }
        }

        // Go spam all the callbacks about loading a slot, basically we're about to switch to a slot.
        _lobby.OnLoadSlotMachine(_theme);

        // Stop the rest of the UI from going wild.  Hides the lobby as part of it.
        WindowManager.instance.AddWindowBlock("Loading SlotMachine");

        if (GameSettings.instance._isClassic && !GameSettings.instance._isLights)
        {
            yield return new WaitForSeconds(1.0f); // Wait is necessary so that the "fade to white" after card is expanded doesn't interfere with tweening
        }
        else
        {
            yield return new WaitForSeconds(0.5f); // Wait is necessary so that the "fade to black" after card is expanded doesn't interfere with tweening
        }

        _playButtonClickedDownloadCor = null;

        if (enabled && gameObject.activeInHierarchy)
        {
            HideStatus();

            // Actually load the theme.
            UiManager.instance.HideLobbyAndLoadSlotMachine(_theme, false,
                GameSettings.instance._canEnterTournamentFromLobby || _lobby._tryEnterTournament == _theme._id);

            _lobby._tryEnterTournament = null;

            if (!_notInLobby && !GameSettings.instance._isSegaOrAtlanta)
            {
                _lobby._lastThemeIndex = _order;
            }
        }
    }

#endregion

#region SlideInFromScreenLeft

    /// <summary>
    /// A tile counts as off screen when its x lies more than half a cell beyond either screen edge.
    /// With a middle of 540, a width of 1080 and a cell of 300, the bounds are -150 and 1230.
    /// </summary>
    public bool IsTileOffScreen()
    {
        float leftScreenEndOfScreen = Brain.GetMiddleScreenPosition().x - Brain._screenWidth / 2 - UILobby.instance._tilesGrid.cellSize.x / 2;
        float rightEndOfScreen = Brain.GetMiddleScreenPosition().x + Brain._screenWidth / 2 + UILobby.instance._tilesGrid.cellSize.x / 2;
        if (this == null)
        {
            return false;
        }
        if (_t.position.x > rightEndOfScreen || _t.position.x < leftScreenEndOfScreen)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves the animation root right by a screen width plus half a cell; SlideIn then tweens its
    /// anchored position back to zero.
    /// </summary>
    public void SetUpForSlideIn()
    {
        _animationRoot.position = new Vector2(_animationRoot.position.x + Brain._screenWidth + UILobby.instance._tilesGrid.cellSize.x / 2, _animationRoot.position.y);
    }

    /// <summary>
    /// OutBack easing with overshoot 0.7 carries the card slightly past its rest spot before it
    /// settles. Only the tile flagged lastOne clears UiManager's entering-lobby flag when its tween
    /// completes.
    /// </summary>
    public void SlideIn(float animTime, bool lastOne = false)
    {
        if (lastOne)
        {
            DOTween.To(() => _animationRoot.anchoredPosition, x => _animationRoot.anchoredPosition = x, 
                new Vector2(0, 0), animTime)
                .SetEase(Ease.OutBack, 0.7f)
                .OnComplete(() => {
                    UiManager.instance._enteringLobbyAnimationsPlaying = false;
                })
                .SetId(TILE_TWEEN_TAG);
        }
        else
        {
            DOTween.To(() => _animationRoot.anchoredPosition, x => _animationRoot.anchoredPosition = x,
                new Vector2(0, 0), animTime)
                .SetEase(Ease.OutBack, 0.7f)
                .SetId(TILE_TWEEN_TAG);
        }
    }

#endregion

#region Status

    /// <summary>
    /// Creates the download animation from the footprint resource, parented to the tile, hides the
    /// tag line and secondary tag, and greys the card in _isSlotsVacation builds. It does nothing
    /// on cleared tiles or when the animation already exists.
    /// </summary>
    public void ShowStatus()
    {
        if (_cleared)
        {
            return;
        }
        
        if (_downloadAnimation == null)
        {
            GameObject downloadAnimation = Resources.Load(GameSettings.instance._footprint.downloadingAnimation) as GameObject;
            if (downloadAnimation != null)
            {
                Transform downloadAnimationTransform = downloadAnimation.transform.InstantiateAsChild(this._t);
                _downloadAnimation = downloadAnimationTransform.GetComponent<DownloadAnimationControllerBase>();
                _downloadAnimation._parentTile = this;
            }

            if (_changeableBorder != null)
            {
                _changeableBorder.ToggleTagline(false);
            }

            if (GameSettings.instance._isSlotsVacation)
            {
                _lobbyCard.GetComponent<Image>().color = Color.grey;
                _border.GetComponentInChildren<Image>().color = Color.grey;
            }
            FCUtils.SafeSetStatus(_secondaryTagGO, false);
        }
    }

    /// <summary>
    /// Undoes ShowStatus only if an animation exists; restoring the colours also requires a loaded
    /// tile.
    /// </summary>
    public void HideStatus()
    {
        if (_downloadAnimation != null)
        {
            _downloadAnimation.OnHide();
            Destroy(_downloadAnimation.gameObject);

            if (_changeableBorder != null)
            {
                _changeableBorder.ToggleTagline(true);
            }

            if (GameSettings.instance._isSlotsVacation && !_cleared)
            {
                if (_lobbyCard != null)
                {
                    Image cardBG = _lobbyCard.GetComponent<Image>();
                    if (cardBG != null)
                        cardBG.color = Color.white;
                }
                if (_border != null)
                {
                    Image border = _border.GetComponentInChildren<Image>();
                    if (border != null)
                        border.color = Color.white;
                }
            }

            FCUtils.SafeSetStatus(_secondaryTagGO, true);
        }
    }

    /// <summary>
    /// After an unlock, shows the progress display, plays its unlock animation and enters the theme
    /// through a programmatic click; without an animation, nothing is entered.
    /// </summary>
    public void OnUnlock()
    {
        ShowStatus();
        if (_downloadAnimation != null)
        {
            _downloadAnimation.AnimateOnUnlock();
            OnPointerClick(null);
        }
    }

    /// <summary>
    /// Always returns true. It reports 100, clears the download flags and the sleep setting, then
    /// continues only if the finished theme is the last one clicked, no window block exists and no
    /// machine is open. An off-screen tile asks the lobby to select the theme instead. An on-screen
    /// tile calls DownloadThemeIfNeeded again, which now finds the theme downloaded and starts
    /// loading.
    /// </summary>
    bool DownloadSuccess(DownloadRequest req)
    {
        // Unity's overloaded equality makes this true once the tile has been destroyed, since the
        // download can finish after that.
        if (this == null || this.gameObject == null)
        {
            return true;
        }

        if (_onDownloadStatusUpdated != null)
        {
            _onDownloadStatusUpdated(100);
        }

        _waitingForDownload = false;
        _lobby._themeIsDownloading = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // Do Not play if the theme info has changed during the download!
        if (req._theme != _lastThemeClicked || WindowManager.instance.IsBlocked() || UiManager.instance.InSlotMachine)
        {
            return true;
        }

        if (IsTileOffScreen())
        {
            _lobby.SelectTheme(_theme._id, true, .5f, false, false, false);
        }
        else
        {
            DownloadThemeIfNeeded(req._theme);
        }
        return true;
    }

    /// <summary>
    /// Feeds progress from 0 to 100 to the animation and the optional listener; ShowStatus makes
    /// sure the animation exists first.
    /// </summary>
    public void DownloadStatus(int status)
    {
        if (this == null || this.gameObject == null)
        {
            return;
        }

        //Temporary fix, download status is called even after tile is cleared in which case the coroutines returning the state to normal are stopped
        //and as a result game is stuck in transition because all cards are blocked
        if (status < 100 && _inStateTransition)
        {
            _inStateTransition = false;
            UiManager.instance.SetInStateTransition(false);
        }

        ShowStatus();
        if (_downloadAnimation != null)
        {
            _downloadAnimation.progress = status;
        }

        if (_onDownloadStatusUpdated != null)
        {
            _onDownloadStatusUpdated(status);
        }
    }

    /// <summary>
    /// Shows the error on the progress display and releases the transition, the lobby download flag
    /// and the sleep setting, so other tiles can be tapped again.
    /// </summary>
    protected virtual void DownloadError(DownloadRequest req)
    {
        if (this == null || this.gameObject == null)
        {
            return;
        }
        
        _waitingForDownload = false;
        ShowStatus();
        if (_inStateTransition)
        {
            _inStateTransition = false;
            UiManager.instance.SetInStateTransition(false);
        }
        if (_downloadAnimation != null)
        {
            _downloadAnimation.ShowError("Download Error");
        }
        
        _lobby._themeIsDownloading = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    #endregion

#region Tile Query

    /// <summary>
    /// The tile is docked when the lobby's docked promo slot holds it, or when its promo info has
    /// the DockedTile type.
    /// </summary>
    public bool IsDocked()
    {
        if (UILobby.instance._dockedPromoTile == this)
        {
            return true;
        }
        if(_promoTile != null && _promoTile._info != null)
        {
            PromoInfo pi = _promoTile._info;
            return pi.CheckType(PromoInfo.PromoType.DockedTile);
        }
        return false;
    }
    
    /// <summary>
    /// A negative custom index from the promo tile means it has none.
    /// </summary>
    public bool HasCustomIndex()
    {
        if (_promoTile != null)
        {
            int index = _promoTile.GetCustomIndex();
            if (index >= 0)
            {
                return true;
            }
        }
        return false;
    }

#endregion
}
