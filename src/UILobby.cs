using System;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class UILobby : MonoBehaviour {
	//Constants
	const int MIN_SPEC_MEM_MAX = 400;							//Anything below this is low-spec, from 400 to 800 is medium, and above that is high spec
	const int MED_SPEC_MEM_MAX = 800;
    public const string SHOW_PROMO_TILES_BLOCK = "UILobby.ShowPromoTiles";
	const int MED_SPEC_TILE_LIMIT = 15;							//For medium spec devices, only instantiate this amount of tiles + 1 on each side of the screen

    //Objects
    public static UILobby instance;
	[Required] 	public Image _backgroundImage;
	[Required]  public RectTransform _dockedTilesParent;
	[Required] 	public ScrollRect _scrollRect;
	[Required] 	public GameObject _loadingPanel;
	[Required] 	public GridLayoutGroup _tilesGrid;
	public bool 	_useCustomTilesPositions;
	public Transform[] _customTilesPositions;
	[Required]
	public UITileNew	_tilePrefab;
	[Required]
	public TileLoadingTrigger _loadingTrigger;
	[Required]
	public TileLoadingTrigger _secondaryLoadingTrigger;		//Second trigger for devices with more than 400MB of memory.
	public GameObject	_tagsProviderPrefab;
	public UILobbyContainer _container;						//Lobby container script to let us do things like hide the x button

	[Header("_Config")]
	public LobbyMovementSettings _movementSettings; //Use local reference for image props configured on lobbyTile prefab

	//Variables
	[HideInInspector] public RectTransform 	_scrollRectTransform;
	[HideInInspector] public Vector2	_scrollRectShownPos;
	[HideInInspector] public bool		_loaded = false;
	bool								_firstBuild;
	[HideInInspector] public bool		_locked = false;		//Lock lobby from being controlled or shutdown
	[HideInInspector] public bool 		_themeIsDownloading = false;
	int									_slideStartIndex;
	int									_totalTilesToSlide;
	string 								_nextThemeToPlay; 
	public bool							_hasThemeToPlay = false;
	bool								_addedPromoClosedCallback = false;
	public int 							_currentCenteredTheme = 0;
	SlotMachineLobbyConfig[] 			_themes;
    List<UITileNew>						_uiPromoTiles;
    List<PromoInfo>						_promoTileOnlyPromos;
    int									_totalPromoTiles = 0;
    public LobbyConfig 					_config { get; private set; }

	//Quest: this is a hack, but we need a way to pass a jump request into here.
	public 	bool 						_fromTournament;
	public float 						_speed; //Used for figuring out when to load theme tiles.
    public int 							_tilesLoaded = 0;

    [HideInInspector] public int		_initialTilesInLoadingTrigger;
    [HideInInspector] public float	    _extraTimeToLoadTilesStart;
	[HideInInspector]	public int 		_lastThemeIndex;				//Need this cached because we need to jump back to the spot after reusing the lobby after an event
	[HideInInspector] public Dictionary<string, ThemeTagData> _themeTagOverrides;
   	[HideInInspector] public bool 		_instantiatingTiles = false;
	public Coroutine					_tileSlideCor;
	Coroutine							_waitForSecondaryBuildCor;
	Coroutine							_instantiatingTilesCor;

	//Events
	public event Action<SlotMachineLobbyConfig> _onLoadSlotMachine;
	public event Action 				OnResetTags;			//Used when we need to reset the tags, such as from adding a promo tile
	public event Action 				OnSiblingOrderChanged;	//Used when we need to reorder the siblings
	public event Action<int>			OnAnimationIndexChanged;//Used to affect which cards start animating in the lobby
	public event Action					_onAfterShow;

	public List<UITileNew> 				_tiles 				{ get; private set; }
	public List<UITileNew> 				_featuredTiles 		{ get; private set; }
	public UITileNew					_dockedPromoTile	{ get; private set; }

	//Card animations
	public int 							_currentAnimationRotationIndex = 0;
	float 								_timeCurrentAnimationRotationStarted;
    public List<UITileNew>				_currentlyAnimatingTiles;
    float								_totalAnimTime;
    [Required]
    public BoxCollider2D				_animateLobbyCardTrigger;
    private RectTransform				_tilesGridRectT;
    [HideInInspector] public int 		_cardsPerAnimationRotation;

    private UITileNew					_enterOnUnlock;
	[HideInInspector] public string		_tryEnterTournament;

	//Constant Memory Manager
	public bool 						_instantShow = true;
    public MemoryTier					_deviceMemoryTier;

	//Cleanup
	GameObject							_gameSpecificObject;
	Action								_hideCleanup;

    void Awake() {
		_config = GameSettings.instance._lobby;

		//Select tags provider
		var tagsProvider = (_config._tagsProvider != null) ? _config._tagsProvider : _tagsProviderPrefab;
		if(tagsProvider != null)
			tagsProvider.transform.InstantiateAsChild(transform,true);
		else
			FC.Debug.LogError("Tag is null");

		_scrollRectTransform = _scrollRect.gameObject.GetComponent<RectTransform>();
		//Tile positional settings
		if (_config._useCustomCellSize) {
			_tilesGrid.cellSize = _config._customCellSize;
		}
		// An aspect ratio of 1.6 or more is treated as a phone, and below that as a tablet. The
		// same split picks the spacing further down.
		if (Brain._aspectRatio >= 1.6f) {
			//phone aspect
			if (_config._useYPos) {
				_scrollRectTransform.localPosition = new Vector2(_scrollRectTransform.localPosition.x, _config._yPos);
				_scrollRectShownPos = _scrollRectTransform.localPosition;
			}
			if (_config._useHeight) {
				_scrollRectTransform.sizeDelta = new Vector2(_scrollRectTransform.sizeDelta.x, _config._height);
			}
			if (_config._useCustomScale) {
				_tilesGrid.cellSize = new Vector2(_tilesGrid.cellSize.x * _config._customScale.x,
					_tilesGrid.cellSize.y * _config._customScale.y);
			}
			_movementSettings = _config._lobbyMovementSettingsPhone;
			//These animation settings won't be necessary for legacy
			if(!_config._disableCardsAnimationRotations) {
				_animateLobbyCardTrigger.offset = _config._animationTriggerPhonePosition;
				_animateLobbyCardTrigger.size = new Vector2(_config._animationTriggerPhoneWidth,
					_animateLobbyCardTrigger.size.y);
				_cardsPerAnimationRotation = _config._cardsPerAnimationRotation;
			}
		} else {
			//tablet aspect
			if (_config._useTabletYPos) {
				_scrollRectTransform.localPosition = new Vector2(_scrollRectTransform.localPosition.x,
					_config._tabletYPos);
				_scrollRectShownPos = _scrollRectTransform.localPosition;
			}
			if (_config._useTabletHeight) {
				_scrollRectTransform.sizeDelta = new Vector2(_scrollRectTransform.sizeDelta.x,
					_config._tabletHeight);
			}
			if (_config._useCustomScaleTablet) {
				_tilesGrid.cellSize = new Vector2(_tilesGrid.cellSize.x * _config._customScaleTablet.x,
					_tilesGrid.cellSize.y * _config._customScaleTablet.y);
			}
			_movementSettings = _config._lobbyMovementSettingsTablet;
			//These animation settings won't be necessary for legacy
			if(!_config._disableCardsAnimationRotations) {
				_animateLobbyCardTrigger.offset = _config._animationTriggerTabletPosition;
				_animateLobbyCardTrigger.size = new Vector2(_config._animationTriggerTabletWidth,
					_animateLobbyCardTrigger.size.y);
				_cardsPerAnimationRotation = _config._cardsPerAnimationTabletRotation;
			}
		}
		if(_config._disableCardsAnimationRotations) {
			_animateLobbyCardTrigger.gameObject.SetActive(false);
		}
		//custom padding
		if (_config._useCustomPadding) {
			_tilesGrid.padding = _config._customPadding;
		}

		// The instance is set only after the layout config is applied, so other code sees a
		// configured lobby.
		instance = this;
		_tilesGrid.constraintCount = _config._itemsPerColumn;
		//spacing
		if (Brain._aspectRatio >= 1.6f) {
			_tilesGrid.spacing = _config._spacing;
		} else {
			if (_config._useCustomSpacingTablet) {
				_tilesGrid.spacing = _config._spacingTablet;
			} else {
				_tilesGrid.spacing = _config._spacing;
			}
		}
		//Set the device's supported tier
		if (SystemInfo.systemMemorySize >= MED_SPEC_MEM_MAX) {
			_deviceMemoryTier = MemoryTier.Maximum;
		}
		else if (SystemInfo.systemMemorySize >= MIN_SPEC_MEM_MAX) {
			_deviceMemoryTier = MemoryTier.Medium;
		}
		else {
			_deviceMemoryTier = MemoryTier.Minimum;
		}

		//new layout
		_tilesGridRectT = _tilesGrid.gameObject.GetComponent<RectTransform>();

		_firstBuild = true;

		if(LetterboxWidescreen._instance != null) {
			LetterboxWidescreen._instance._afterChangeState += AfterChangeLetterboxState;
		}
	}

	void AfterChangeLetterboxState(bool state) {
		if(gameObject.activeInHierarchy) { //needed this condition when pressing home button... WHY ???!!!
			SetupMaskForDockedCard();
		}
	}

	void Start() {
		//Set up tag overrides
		TuningDataManager.instance.AddOnGotTuningDataCallback(OnDataLoaded);
	}

	public void SetUpInitialThemeData() {
		var gameSettings = GameSettings.instance;
		//Re-instantiate lists
		_tiles 			= new List<UITileNew>();
		_featuredTiles 	= new List<UITileNew>();
		
		//Get the themes from the settings, ends up being all themes in the lobby.
		_themes = gameSettings.LobbyThemes;
		int count = _themes.Length;

		for(int i = 0; i < count; i++) {
			var uiTile = Instantiate(_tilePrefab);
			//If we are using custom tile positions, put 'em where they should go
			var parent = _tilesGrid.transform;
			if (_useCustomTilesPositions) {
				// Tiles beyond the custom positions fall back to the grid and log an error.
				if (i < _customTilesPositions.Length) {
					parent = _customTilesPositions[i];
				} else {
					FC.Debug.LogError("Not enough tiles positions. Setup it in lobby prefab.");
				}
			}
			uiTile._t.SetParent(parent, false);
			_tiles.Add(uiTile);

			var theme     = _themes[i];
			var settings = gameSettings.GetThemeSettings(i);
			var cardSettings = gameSettings.GetLobbyCardSettings(theme._id);
			//Set the initial tile values, happens here so that we can have access to the settings so that we don't create more instances of them.
			uiTile.SetTileInitial(theme,settings,i);
			// Tall cards get an empty grid placeholder so the next cell is reserved for their
			// extra width.
			if (cardSettings != null && cardSettings._style == ThemeSelectorCardViewSwitcher.Style.Tall) {
				var placeHolder = new GameObject("card-placeholder", typeof(RectTransform));
				placeHolder.transform.SetParent(_tilesGrid.transform, false);
			}
		}

		//Check to see if we need to modify the loading trigger width to include an extra tile/promo if needed
		int extraTileOrPromo = (gameSettings._isClassic || gameSettings._isSlotsVacation) ? 0 : 1;
		if (_deviceMemoryTier == MemoryTier.Maximum) {
			// Maximum tier: the trigger spans twice the full strip of cells, (count + extra) * 2
			// widths, so every card falls inside it and all art loads. For example, 20 themes plus
			// one promo with 300 cell width and 20 spacing gives 320 * 42 = 13440 units.
			_secondaryLoadingTrigger.SetWidth((_tilesGrid.cellSize.x + _tilesGrid.spacing.x) * ((count + extraTileOrPromo) * 2f));
			_secondaryLoadingTrigger._onlyLoadTiles = true;
			_loadingTrigger._onlyLoadTiles = true;
			FC.Debug.Log("UILobby: High spec device in use, memory = " + SystemInfo.systemMemorySize + ", loading all tiles");
		} else if (_deviceMemoryTier == MemoryTier.Medium) {
			// Medium tier: the trigger covers MED_SPEC_TILE_LIMIT cells plus the extra promo slot.
			// For example, a 300 cell with 20 spacing and one extra gives 320 * 16 = 5120 units.
			_secondaryLoadingTrigger.SetWidth((_tilesGrid.cellSize.x + _tilesGrid.spacing.x) * (MED_SPEC_TILE_LIMIT + extraTileOrPromo));
			_secondaryLoadingTrigger._onlyLoadTiles = false;
			_loadingTrigger._onlyLoadTiles = true;
			FC.Debug.Log("UILobby: Medium spec device in use, memory = " + SystemInfo.systemMemorySize + ", loading " + MED_SPEC_TILE_LIMIT + " tiles");
		} else {
			FC.Debug.Log("UILobby: Low spec device in use, memory = " + SystemInfo.systemMemorySize + ", loading only visible tiles");
		}

		if (gameSettings._useInfiniteLobby) {
			_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
			_tilesGrid.GetComponent<ContentSizeFitter>().enabled = false;
			Canvas.ForceUpdateCanvases(); ;
		}
    }

    public void SetUpThemeTagOverrides() {
		if (GameSettings.instance._tagOverrides.Length > 0) {
			ThemeTagOverride[] overrides = GameSettings.instance._tagOverrides.ToArray();
			_themeTagOverrides = new Dictionary<string, ThemeTagData>();

			for (int i = 0; i < overrides.Length; i++) {
				// The first override for a theme wins. Later duplicates are ignored.
				if (!_themeTagOverrides.ContainsKey(overrides[i]._theme)) {
					_themeTagOverrides.Add(overrides[i]._theme, new ThemeTagData((int)overrides[i]._primaryTag, (int)overrides[i]._secondaryTag));
				}
			}
		}
	}


    
	#region Constant Memory Management

	public void ForceChangeMemoryTier(MemoryTier newTier) {
		StartCoroutine(ForceChangeMemoryTierCor(newTier));
	}

	IEnumerator ForceChangeMemoryTierCor(MemoryTier newTier) {
		_deviceMemoryTier = newTier;
		DataPersister.instance._log.mt = newTier;

		// The rebuild must finish before SecondaryBuild. Otherwise the secondary trigger would be
		// enabled on tiles that are about to be destroyed.
		yield return StartCoroutine(RebuildLobby());

		if(newTier == MemoryTier.Maximum || newTier == MemoryTier.Medium) { //A maximum tier needs more tiles, and the Medium tier needs to not be throttled
			SecondaryBuild(null);
		}
	}

	#endregion

	#region Build & Modify State
	
	public void OnDataLoaded(TuningData data) {
		UaTrackerWrapper._instance.ProcessConversionData(null);
		ResetTags(false);
	}

    //If the Lobby has a theme that can be played immediately after jumping to it, it enters that theme after build
    public void ApplyNextThemeToPlay() {
		SelectTheme(_nextThemeToPlay, _hasThemeToPlay);
    }

    public void Build() {
        //We want to keep track of which tile we're on
        int lastCenteredTheme = -1;
        // A pending jump takes priority over the default centering. On the first build, the tiles
        // may not be laid out yet, so the jump is deferred by a coroutine.
        if (_nextThemeToPlay.IsNotEmpty()) {
            if (!_firstBuild) {
                ApplyNextThemeToPlay();
            } else {
                //We need to wait a frame for the tiles to be instantiated before trying to jump to a theme.
                StartCoroutine(JumpToThemeAfterBuildCor());
            }
        } else {
            if (QuestManager.instance.ShowQuestsInLobby()) {
				_tilesGridRectT.anchoredPosition = new Vector2(0, _tilesGridRectT.anchoredPosition.y);
			} else {
                if (_firstBuild) {
                    Canvas.ForceUpdateCanvases();
                    //Jump to first theme in the list that isn't locked, if we're on a platform that jumps.
                    if (!GameSettings.instance._isSegaOrAtlanta) {
                        lastCenteredTheme = SelectTheme(HelperMethods.GetLastMachineOrHighestPlayable(), false, 0f, false, true);
						_lastThemeIndex = lastCenteredTheme;
					} else {
						_lastThemeIndex = -1;
                    }
                } else {
                    if (_lastThemeIndex >= 0) {
                        if (GameSettings.instance._useInfiniteLobby) {
                            // In the infinite lobby, the jump targets the tile before the
                            // remembered one. Index 0 wraps to the last tile. The loading trigger
                            // is then pushed one cell right to match the intro animation, which
                            // slides the grid one cell left.
                            int centerIndex = _lastThemeIndex - 1;
                            if (centerIndex < 0) centerIndex = _tiles.Count - 1;
                            JumpToTheme(centerIndex);
                            _loadingTrigger.transform.localPosition = new Vector3(_loadingTrigger.transform.localPosition.x + _tilesGrid.cellSize.x, 0, 0);
                        } else {
                            JumpToTheme(_lastThemeIndex);
                        }
                        lastCenteredTheme = _lastThemeIndex;
                    }
                }
            }
        }

		//Infinite lobby settings
		if (GameSettings.instance._useInfiniteLobby) {
			//Disable the layout group to stop our juggling from happening too frequently
			_tilesGrid.enabled = false;
			_loadingTrigger._triggerInfiniteScroll = true;
            if (lastCenteredTheme >= 0 && _firstBuild) {
                if (_tiles[lastCenteredTheme]._theme._DlLobby)
                    DownloadManager.instance.DownloadLobbyCard(_tiles[lastCenteredTheme]._theme._id, DownloadRequestSource.Dummy, null);
                // Preload the centered card and both neighbours. The modulo and the wrap keep
                // indexes valid at both ends of the loop.
                int next = (lastCenteredTheme + 1) % _tiles.Count;
                int prev = lastCenteredTheme - 1 >= 0 ? lastCenteredTheme - 1 : _tiles.Count - 1;
                if (_tiles[next]._theme._DlLobby)
                    DownloadManager.instance.DownloadLobbyCard(_tiles[next]._theme._id, DownloadRequestSource.Dummy, null);
                if (_tiles[prev]._theme._DlLobby)
                    DownloadManager.instance.DownloadLobbyCard(_tiles[prev]._theme._id, DownloadRequestSource.Dummy, null);
            }
		}
		_loadingTrigger.gameObject.SetActive(true);
		//Check if we need to add a promo tile
		if (!GameSettings.instance._isClassic && !GameSettings.instance._isSlotsVacation && GameSettings.instance._lobby._hasPromo) {
			if (_uiPromoTiles == null || _uiPromoTiles.Count == 0) {
				//Create tile instance & add it to the top of the lobby
				CreatePromoTile(0, "lobbycard-promos2", null, null);
				if (_promoTileOnlyPromos != null && _promoTileOnlyPromos.Count > 0) {
					ShowPromoTiles(_promoTileOnlyPromos);
				}
			}
		}
        
		_loaded = true;
		_locked = false;

		//Setup rotation and animations
		if (_deviceMemoryTier == MemoryTier.Medium || (_deviceMemoryTier == MemoryTier.Maximum && !_addedPromoClosedCallback)) {
			//This can happen if the user presses the lobby button before closing a promo tile
			_addedPromoClosedCallback = true; //Lobby build firstbuild logic will take this into account, and will wait for the promo tile to close
		} else if (!_config._disableCardsAnimationRotations) {
			//Right now this doesn't seem like it's necessary, but in the future we may need to have this as well
			SetUpAnimationRotation();
		}
	}

	IEnumerator CheckReadyForSecondaryBuild() {
		// This waits until the scroll rect has reached its shown y and Brain reports fully loaded
		// before enabling the secondary loading trigger.
		while(_scrollRectTransform.localPosition.y != _scrollRectShownPos.y || !Brain.FullyLoaded) {
			yield return null;
		}
		SecondaryBuild(null);
		_waitForSecondaryBuildCor = null;
	}

	void SecondaryBuild(PromoV2 promo) {
		if(_addedPromoClosedCallback) {
			_addedPromoClosedCallback = false;
		}

		_secondaryLoadingTrigger.gameObject.SetActive(true);

		//Setup rotation and animations
		if (!_config._disableCardsAnimationRotations) {
			//Right now this doesn't seem like it's necessary, but in the future we may need to have this as well
			SetUpAnimationRotation();
		}
	}

	//Called by the Editor Button OnDemand tool
	public void UpdateLobbyData() {
		if(_tiles == null || _themes == null) { //Checking required vars
			return;
		}

		var newThemesOrder = GameSettings.instance.LobbyThemes;
		bool isNewOrderDifferent = false;
		bool isTotallyDifferent = false;
		// Themes are compared by reference, position by position. A change in length forces a full
		// rebuild.
		if(newThemesOrder.Length == _themes.Length) { //New data keeps same amount of themes
			for(int i = 0, slen = newThemesOrder.Length; i < slen; ++i) {
				if(newThemesOrder[i] != _themes[i]) { //New themes order is different from ours
					isNewOrderDifferent = true;
					break;
				}
			}
		} else { //New data has different amount of themes
			isNewOrderDifferent = true;
			isTotallyDifferent = true;
		}

		//Analyze how new data is
		if(isNewOrderDifferent) { //New data has different order
			if(isTotallyDifferent) {
				FC.Debug.Log("UILobby.UpdateLobbyData: New data is totally different, rebuilding lobby");
			} else {
				FC.Debug.Log("UILobby.UpdateLobbyData: New data has new lobby order, rebuilding lobby");
			}

			//Rebuild lobby
			if(gameObject.activeSelf) {
				StartCoroutine(RebuildLobby());
			} else {
				DestroyCurrentTiles(); //Destroy all lobby tiles

				//Recreate internal lobby data
				SetUpInitialThemeData();
				SetUpThemeTagOverrides();
			}
		} else { //New data keeps same order
			//Update tag overrides
			SetUpThemeTagOverrides();

			//Reset tags
			if(gameObject.activeSelf) {
				//Recalculate internal data and positions
				FC.Debug.Log("UILobby.UpdateLobbyData: Resetting tags for new lobby data");
				ResetTags(true);

				//Enable tiles
				if(!QuestManager.instance.ShowQuestsInLobby()) {
					int count = _tiles.Count;
					for(int i = 0; i < count; ++i) {
						if(_tiles[i] != null) {
							_tiles[i].gameObject.SetActive(true);
						}
					}
				}
			}
		}
	}

	IEnumerator RebuildLobby() {
		FC.Debug.Log("UILobby.RebuildLobby");

		if(_tileSlideCor != null) {
			StopCoroutine(_tileSlideCor);
			_tileSlideCor = null;
		}

		if(_addedPromoClosedCallback) {
			_addedPromoClosedCallback = false;
		}

		if(_waitForSecondaryBuildCor != null) {
			StopCoroutine(_waitForSecondaryBuildCor);
			_waitForSecondaryBuildCor = null;
		}

		if(_instantiatingTiles) {
            if(_instantiatingTilesCor != null) {
            	StopCoroutine(_instantiatingTilesCor);
            }
            _instantiatingTiles = false;
            _instantiatingTilesCor = null;
		}

		_loadingTrigger._active = true;
        _loadingTrigger.gameObject.SetActive(false);
		_secondaryLoadingTrigger.gameObject.SetActive(false);

		DestroyCurrentTiles();
        _tilesLoaded = 0;

		SetUpThemeTagOverrides();

		//Important to wait a couple frames here so the current tiles can get destroyed
        yield return null;
        yield return null;

        yield return StartCoroutine(DownloadManager.WaitForAssetBundleUnloaded());

        if (GameSettings.instance._useInfiniteLobby) {
            //Disable the layout group to stop our juggling from happening too frequently
            _tilesGrid.enabled = true;
            _loadingTrigger._triggerInfiniteScroll = false;
        }
        SetUpInitialThemeData();
		Canvas.ForceUpdateCanvases();
		OnSiblingOrderChanged();

		// This is cleared before Build, so a rebuild never auto-enters a theme left over from an
		// earlier jump.
		_nextThemeToPlay = string.Empty;
		_hasThemeToPlay = false;

		Build();
	}

	public void CheckQuestStatus() {
		if (QuestManager.instance.ShowQuestsInLobby()) {
			int activeTiles = 0;
			string activeTileThemeId = string.Empty;
			if (_tiles != null && _tiles.Count > 0) {
				for (int i = 0; i < _tiles.Count; i++) {
					Quest quest = QuestManager.instance.GetQuestForThemeAtCurrentLevel(_tiles[i]._theme._id);
					_tiles[i]._quest = quest;
					// A pending tournament entry keeps every tile visible even without a quest.
					if (quest != null || _tryEnterTournament != null) {
						_tiles[i].gameObject.SetActive(true);
						activeTiles++;
						activeTileThemeId = _tiles[i]._theme._id;
					} else {
						_tiles[i].gameObject.SetActive(false);
					}
				}
				// Exactly one available quest auto-selects that theme to play immediately.
				if (activeTiles == 1) {
					SetNextThemeToPlay(activeTileThemeId, true);
				}
			}
		} else if(QuestManager.instance.IsMaxLevel()) {
			if (_tiles != null && _tiles.Count > 0) {
				for (int i = 0; i < _tiles.Count; i++) {
					if (_tiles[i]._quest != null) {
						_tiles[i]._quest = null;
						_tiles[i].ResetQuestLine();
					}
					_tiles[i].ResetLockedStatus();
					if(!_tiles[i]._isLocked) {
						_tiles[i].gameObject.SetActive(true);
					} else {
						_tiles[i].gameObject.SetActive(false);
					}
				}
			}
		}
	}
	#endregion

	#region Promo Tiles

    private void CreatePromoTile(int index,string promoName = "promos", DownloadRequest promoDl = null, PromoInfo info = null) {
        if (_uiPromoTiles == null) _uiPromoTiles = new List<UITileNew>();

        var uiTile = Instantiate(_tilePrefab);
        uiTile.transform.SetParent(_tilesGrid.transform, false);

		uiTile.SetupPromoTile(info);

		// When a docked promo exists, it sits outside the grid and is not one of its children, so
		// sibling indexes are one lower than list indexes. Mathf.Max keeps index 0 from going
		// negative.
		uiTile.transform.SetSiblingIndex(Mathf.Max(0, index + (_dockedPromoTile == null ? 0 : -1)));

        if (promoDl != null) {
            uiTile.SetPromoTileArt(promoDl, index, info);
            if (info != null && info.CheckType(PromoInfo.PromoType.DockedTile)) {
                PromoTileManager.instance.MoveToScrollView(uiTile);
            }
        } else {
            uiTile.SetPromoTileArt(promoName, index);
        }
        _uiPromoTiles.Add(uiTile);

        //Disable tagline for promo tiles
        LobbyTileBorder border = uiTile.GetComponent<LobbyTileBorder>();
        if (border != null) {
            border.ToggleTagline(false);
        }

        // _tiles keeps promo tiles at their list index even after the docked one is reparented.
        // Code that walks _tiles must skip _isPromo entries.
        _tiles.Insert(index, uiTile);
        // Index 0 becomes the new docked card. Any previously docked card is moved back into the
        // grid at the front before the new one takes its place, so only one card is ever docked.
        if (index == 0) {
            if (_dockedPromoTile != null) {
                _dockedPromoTile.transform.SetParent(_tilesGrid.transform, false);
                _dockedPromoTile.transform.SetSiblingIndex(index);
            }
            _dockedPromoTile = uiTile;
            uiTile.transform.SetParent(_dockedTilesParent, false);
			SetupMaskForDockedCard();
        }
    }

	public void SetupMaskForDockedCard() {
		if(_dockedPromoTile == null) { //clear position
			_scrollRectTransform.anchoredPosition = Vector2.zero;
			//http://answers.unity3d.com/questions/593214/ugui-stretching-rects-horizontally-with-anchors.html
			_scrollRectTransform.offsetMin = Vector2.zero;
			_scrollRectTransform.offsetMax = Vector2.zero;
			return;
		}
		RectTransform tagRt = _dockedPromoTile.GetComponent<RectTransform>();
		tagRt.anchorMax = new Vector2(0.0f, 0.5f);
		tagRt.anchorMin = new Vector2(0.0f, 0.5f);
		float lwsAdjusment = 0.0f;
		// t is 0 at a 16:9 aspect (1.777...) and reaches 1 at 1.333... (4:3), since 1.777 - 0.444
		// = 1.333. The shift lerps from 150 down to 130 between those aspects and is clamped
		// outside them. For example, at aspect 1.5, t is about 0.625 and shiftRight is about
		// 137.5.
		float t = (1.7777777777777777777777777777778f - Brain._aspectRatio) / 0.44444442f;
		float shiftRight = Mathf.Lerp(150f, 130f, Mathf.Clamp01(t)) + lwsAdjusment;
		tagRt.anchoredPosition = new Vector2(shiftRight, _tilesGridRectT.anchoredPosition.y);
		_scrollRectTransform.anchoredPosition = Vector2.zero;
		// The scroll view's left edge is pushed past the docked card, a fixed 150 plus the shift,
		// so the scrolling tiles do not pass under it.
		_scrollRectTransform.offsetMin = new Vector2(150f + shiftRight, 0.0f);
		_scrollRectTransform.offsetMax = Vector2.zero;
	}

    private void CreateFeaturedTile(UITileNew original) {
        int index = 0;
        //Place featured tiles after non centered promo tiles
        if (_uiPromoTiles != null && _uiPromoTiles.Count > 0) {
            var count = _uiPromoTiles.Count(pt => !pt.IsDocked() && !pt.HasCustomIndex());
            index = count;
        }

        var uiTile = Instantiate(_tilePrefab);
        uiTile.transform.SetParent(_tilesGrid.transform, false);
        uiTile.transform.SetSiblingIndex(index);

        uiTile.SetTileInitial(original._theme, original._settings, -1);
        uiTile.SetThemeTileArt();

        _featuredTiles.Add(uiTile);
    }

    //Takes in the asset bundle name to activate, of the form promo-xxxx (will find a _t if it exists)
    public void AddPromoTileToLobby(string promoName = "promos", DownloadRequest promoDl = null, PromoInfo info = null) {
        if (_uiPromoTiles != null && _uiPromoTiles.Count > 0) {
            var count = _uiPromoTiles.Count(pt => (pt.IsDocked() || pt.HasCustomIndex()));
            // The new promo goes after the undocked promos without a custom index. For example, 3
            // promos with 1 docked or custom give index 3 - 1 + 1 = 3; the +1 accounts for the
            // slot taken by the docked card in _tiles.
            CreatePromoTile(_uiPromoTiles.Count - count + 1, promoName, promoDl, info);
        } else {
            CreatePromoTile(0, promoName, promoDl, info);
        }

        MovePromoTiles();
    }

    private void MovePromoTiles() {
        if (_uiPromoTiles != null) {
            UITileNew[] customSortedTiles = _uiPromoTiles.Where(pt => pt.HasCustomIndex())
                .OrderBy(pt => pt._promoTile.GetCustomIndex())
                .ToArray();

            foreach (var feat in _featuredTiles) {
                feat.transform.SetAsLastSibling();
            }

            //target tiles with custom index are pushed to the back...
            foreach (var pt in customSortedTiles) {
                pt.transform.SetAsLastSibling();
            }

            /// ...and set back again to their correct index.
            foreach (var pt in customSortedTiles) {
                pt.transform.SetSiblingIndex(pt._promoTile.GetCustomIndex());
            }

            // Featured tiles are packed right after the plain undocked promos, at sibling indexes
            // count, count+1, and so on.
            var count = _uiPromoTiles.Count(pt => !pt.IsDocked() && !pt.HasCustomIndex());
            for (int i = 0; i < _featuredTiles.Count; i++) {
                _featuredTiles[i].transform.SetSiblingIndex(count + i);
            }
        }

		Canvas.ForceUpdateCanvases();
        if (OnSiblingOrderChanged != null) OnSiblingOrderChanged();
    }

	#endregion

	void DestroyCurrentTiles() {
        //Destroy each on and take it from the lobby
        for (int i = 0; i < _tiles.Count; i++) {
            Destroy(_tiles[i].gameObject);
        }

        for(int i = 0; i < _featuredTiles.Count; i++) {
            Destroy(_featuredTiles[i].gameObject);
        }

        _tiles.Clear();
        if (_uiPromoTiles != null) _uiPromoTiles.Clear();
		_featuredTiles.Clear();
    }

	IEnumerator InstantiateTileQueue() {
        _instantiatingTiles = true;

		int i = 0;
        bool atEnd = false;
        bool atStart = false;
		// The loop walks outward from the centered theme, one step right then one step left, until
		// both ends are passed. It pauses one second after each card whose art was started, to
		// spread the loading cost. At i = 0 the centered index is visited twice.
		while(!atEnd || !atStart) {
            int next = _currentCenteredTheme + i;
            if (next < 0){
                FC.Debug.LogError("UiLobby.InstantiateTileQueue: next = " + next + ", _currentCenteredTheme = " + _currentCenteredTheme + ", i = " + i);
            }
            if (next < _tiles.Count) {
                if (_tiles[next]._addToQueue && _tiles[next].SetThemeTileArt()) {
                    yield return new WaitForSeconds(1f);
                }
            } else {
                atEnd = true;
            }

            int prev = _currentCenteredTheme - i;
            if (prev > _tiles.Count){
                FC.Debug.LogError("UiLobby.InstantiateTileQueue: prev = " + prev + ", _currentCenteredTheme = " + _currentCenteredTheme + ", i = " + i);
            }
            if (prev >= 0) {
                if (_tiles[prev]._addToQueue) {
                    _tiles[prev].SetThemeTileArt();
                    yield return new WaitForSeconds(1f);
                }
            } else {
                atStart = true;
            }
            i++;
        }

		// Once every theme's art is loaded on a device with 800 MB or more, the secondary trigger
		// is no longer needed.
		if(_tilesLoaded == _themes.Length) {
			if(SystemInfo.systemMemorySize >= MED_SPEC_MEM_MAX) {
				_secondaryLoadingTrigger.gameObject.SetActive(false); //Make sure this is turned off
			}
		}
		_instantiatingTiles = false;
	}
#region Updates
	void Update() {
		_speed = Math.Abs(_scrollRect.velocity.magnitude);
		if (_speed < _movementSettings._thresholdSpeedForDecelerationRateChange) {
			_scrollRect.decelerationRate = _movementSettings._decelerationRateWhenMovingSlow;
		} else {
			_scrollRect.decelerationRate = _movementSettings._normalDecelerationRate;
		}

		// Update restarts the queue whenever the secondary trigger is active and no queue is
		// running. This repeats until the trigger is turned off.
		if (!_instantiatingTiles && _secondaryLoadingTrigger.gameObject.activeInHierarchy) 
			_instantiatingTilesCor = StartCoroutine(InstantiateTileQueue());

		//Animation system
		if (!_config._disableCardsAnimationRotations && _timeCurrentAnimationRotationStarted >= 0.0f) {
			// The rotation advances when no card is animating or the loop time (animation time
			// multiplied by loop count) has passed. _cardsPerAnimationRotation must be non-zero
			// here or the modulo throws.
			if (_currentlyAnimatingTiles.Count == 0 || Time.unscaledTime > _timeCurrentAnimationRotationStarted + _totalAnimTime) {
				_currentAnimationRotationIndex = (_currentAnimationRotationIndex + 1) % _cardsPerAnimationRotation;
				if (OnAnimationIndexChanged != null) {
					OnAnimationIndexChanged(_currentAnimationRotationIndex);
				}
				_timeCurrentAnimationRotationStarted = Time.unscaledTime;
			}
		}
	}

	#endregion

	#region Animation Rotation

	void SetUpAnimationRotation() {
		_timeCurrentAnimationRotationStarted = Time.unscaledTime;
		_totalAnimTime = GameSettings.instance._lobby._cardAnimationTime * GameSettings.instance._lobby._cardAnimationLoopNumber;
		UITileNew centerTile = null;
		if (GameSettings.instance._useInfiniteLobby) {
			// In the infinite lobby, _tiles order no longer matches the on-screen order, so the
			// center is read from the grid's current children instead.
			UITileNew[] tiles = _tilesGrid.GetComponentsInChildren<UITileNew>();
			if (tiles != null && tiles.Length > _currentCenteredTheme) {
				centerTile = tiles[_currentCenteredTheme];
			}
		} else if (_currentCenteredTheme < _tiles.Count) {
			centerTile = _tiles[_currentCenteredTheme];
		}
		//Start an anim timer and set the current animation index to where our current card is
		if (centerTile != null && centerTile._rotator != null) {
			_currentAnimationRotationIndex = centerTile._rotator._index;
		} else {
			_currentAnimationRotationIndex = 0;
		}
		_currentlyAnimatingTiles = new List<UITileNew>();
		if (OnAnimationIndexChanged != null) {
			OnAnimationIndexChanged(_currentAnimationRotationIndex);
		}
	}

	#endregion

	public bool CheckForInitialTilesLoaded() {
		if (GameSettings.instance._useInfiniteLobby) { 
			//Make sure we had tiles in the loading trigger, and that enough tiles have been created
			if (_initialTilesInLoadingTrigger > 0 && _tilesLoaded >= _initialTilesInLoadingTrigger) {
				return true;
			} else if (Time.time - _extraTimeToLoadTilesStart > 3.5f){
				return true;
			}
		} else {
			return true;
		}
		return false;
	}

	#region Tile Loading differing functionality
	public void GetVisibleTilesForSlideIn() {
		//Start at the index that was in the center, and iterate forward til we find the first tile off screen
		bool topPassed = false;
		bool botPassed = false;
		int starting = 0;
		int i = 0;
		int tilesLength = _tiles.Count;
		while (!botPassed) {
			var index = _currentCenteredTheme + i;
			if (index < tilesLength) {
				if (_tiles[index].IsTileOffScreen()) {
					botPassed = true;
					starting = index - 1;
				} else {
					_tiles[index].SetUpForSlideIn();
				}
			} else {
				botPassed = true;
				starting = index - 1;
			}
			i++;
		}

		//iterate backwards to find the off screen tile in the away direction
		i = 0;
		while (!topPassed) {
			var index = _currentCenteredTheme - i;
			if (index >= 0) {
				if (_tiles[index].IsTileOffScreen()) {
					topPassed = true;
					_slideStartIndex = index + 1;
				} else {
					_tiles[index].SetUpForSlideIn();
				}
			} else {
				topPassed = true;
				_slideStartIndex = index + 1;
			}
			i++;
		}

		// The slide covers the contiguous on-screen range from _slideStartIndex to starting,
		// inclusive. For example, a center of 5 with tiles 3 to 7 visible gives 7 + 1 - 3 = 5
		// tiles.
		_totalTilesToSlide = starting + 1 - _slideStartIndex;
	}

	public IEnumerator SlideInVisibleTiles() {
		float animTime = 0.3f;

		if (GameSettings.instance._isSlotsVacation) {
			animTime = 0.1f;
		}

		for (int i = 0; i < _totalTilesToSlide; i++) {
			// Only the last sliding tile is told it is the final one.
			if (i == _totalTilesToSlide - 1) {
				_tiles[_slideStartIndex + i].SlideIn(animTime, true);
			} else {
				_tiles[_slideStartIndex + i].SlideIn(animTime, false);
			}
			yield return new WaitForSeconds(animTime);
		}
		_tileSlideCor = null;
	}
	#endregion


	/// <summary>
	/// Sets the theme to jump to after closing UILobby.
	/// </summary>
	/// <param name="nextTheme">Next theme.</param>
	/// <param name="playImmediately">If set to <c>true</c> play immediately.</param>
	/// <param name="fromTournament">If set to <c>true</c> from tournament.</param>
	public void SetNextThemeToPlay(string nextTheme, bool playImmediately = true, bool fromTournament = false) {
		_nextThemeToPlay = nextTheme;
		_hasThemeToPlay = playImmediately;
		_fromTournament = fromTournament;
	}
	#region Select Theme

	public int SelectTheme(string theme, bool startPlaying = false, float time = 0f, bool fromPromo = false, bool fromBuild = false, bool instantScroll = false, Action<int> downloadStatusUpdated = null) {

		int tilesCount = _tiles.Count;

		//Check the generic lobby tiles
		for (int i = 0; i < tilesCount; i++) {
			UITileNew checkedTile = _tiles[i];
			if (checkedTile._isPromo) {
				continue;
			}
            if (checkedTile._theme._id == theme) {
                if (!checkedTile.gameObject.activeSelf) {
                    //The theme is inactive when it has no quest, and we're trying to jump to it, so we don't jump to it
                    FC.Debug.Log("UILobby: SelectTheme: No quest on theme: " + theme + ", so not jumping");
                    return -1;
                }
                //Jump to the correct tile. If it's the last or first tile, we need to jump differently when we're in infinite lobby
                if (instantScroll) {
                    //Fix for the bug where formerly vacation themes show a backflip without card art. They require that we actually load the card
					if (checkedTile.IsCleared) {
						FC.Debug.Log("UILobby: SelectTheme: Theme is cleared, loading art.");
						checkedTile.SetThemeTileArt();
					}
					checkedTile._onDownloadStatusUpdated = downloadStatusUpdated;
					checkedTile._fromTimedEventQuest = true;
					checkedTile.SetVisibleStatus(true);
					checkedTile.OnPointerClick(null);
					FC.Debug.Log("UILobby.SelectTheme: " + theme + " startPlaying=" + startPlaying + ", no jump");
                } else {
                    if (GameSettings.instance._useInfiniteLobby && fromBuild) {
                        // Same infinite-lobby offset as in Build: center on the previous tile,
                        // wrapping 0 to Count - 1.
                        int centerIndex = i - 1;
                        if (centerIndex < 0) centerIndex = _tiles.Count - 1;
                        JumpToTheme(centerIndex, startPlaying);
                    } else {
                        JumpToTheme(i, startPlaying, time);
                        FC.Debug.Log("UILobby.SelectTheme: " + theme + " startPlaying=" + startPlaying);
                    }
                }

				return i;
			}
		}
		FC.Debug.Log("UILobby.SelectTheme: error! couldn't find theme. " + theme + " tilesCount=" + tilesCount);
		return -1;
	}

	void JumpToTheme(int index, bool startPlaying = false, float time = 0f) {
		float x = Brain.GetMiddleScreenPosition().x - _tiles[index]._t.position.x;

		if (!GameSettings.instance._useInfiniteLobby) { //Can't use the canvases method if we're on infinite lobby, since the canvases for the center tiles are off screen sometimes.
			Vector3[] localCorners = new Vector3[4];
			Vector3[] scrollViewCorners = new Vector3[4];

			// Corner order from GetWorldCorners is bottom-left, top-left, top-right, bottom-right.
			// Index 1 and index 2 give the content's left and right x.
			_tilesGridRectT.GetWorldCorners(localCorners); //Don't add anything to this method call or the corner indexes will change
			_scrollRect.gameObject.GetComponent<RectTransform>().GetWorldCorners(scrollViewCorners);

			//Not sure if the corner indices are always going to be correlated, but that might help us simplify this
			var cornerIndex = x > 0 ? 1 : 2;
			//Get the distance from scrollview to content. if the content would be shifted too far to the right or left, don't shift it that far, shift it just a little bit
			var overDistance = scrollViewCorners[cornerIndex].x - localCorners[cornerIndex].x; //Index 1 is the bot left corner, index 2 is the top left corner
			// This clamps the shift so the content edge stops at the scroll view edge instead of
			// leaving empty space past the first or last tile.
			if (Math.Abs(x) > Math.Abs(overDistance)) {
				x = overDistance;
			}	
		}

		var newX = _tilesGrid.transform.position.x + x;

		// A time of 0 jumps instantly. Any other time tweens with OutCubic and enters the theme
		// only when the tween completes.
		if (time == 0f) {
			//Discrete jump to the correct center
			_tilesGrid.transform.position = new Vector3(newX, _tilesGrid.transform.position.y, 0f);
            if (startPlaying) {
                _enterOnUnlock = _tiles[index];
                SetLockStatus(false);
            }
		} else {
			//dotween tile to spot
			_tilesGrid.transform.DOMoveX(newX, time).SetEase(Ease.OutCubic).OnComplete(() => {
                if (startPlaying) {
                    _enterOnUnlock = _tiles[index];
                    SetLockStatus(false);
                }
				Canvas.ForceUpdateCanvases();
			});
        }
    }

	#endregion

	#region Feature Tag Settings
	public void ResetTags(bool forceResetData = false) {
		if(!gameObject.activeSelf) {
			return;
		}
		if (_tiles == null) return;

		//SECOND SECTION -  Disabling featured tiles if themes are locked.
		//1.) Featured Tiles Verification loop - checks to see if any themes are locked, removes any tiles that are (shouldn't really happen, but just in case)
		for (int i = _featuredTiles.Count - 1; i >= 0; i--) {
			UITileNew checkingTile = _featuredTiles[i];
			if (!PromoManager.IsThemeUnlocked(checkingTile._theme._id)) {
				// 1.1.) Reset settings to actual tag now if tile is unlocked
				checkingTile._theme._priorityTag = ThemeSelectorTags.TagType.None;
				// 1.2.) Destroy and then remove tile from the featured tiles list
				Destroy(checkingTile.gameObject);
				_featuredTiles.RemoveAt(i);
			}
		}

		//2.) Find out the correct tag for the theme, apply chosen tag settings if needed
		bool unlockThemesPerLevel = GameSettings.instance._unlockThemesByLevel;
		int levelOffset = 0;
		for (int i = 0; i < _tiles.Count; i++) {
			UITileNew checkedTile = _tiles[i];
			
			if (checkedTile._isPromo) {
                continue;
            }

            checkedTile.gameObject.SetActive(true);
			if (forceResetData) {
				if (unlockThemesPerLevel) {
						// With per-level unlocking, settings are looked up by position among
						// non-promo tiles (levelOffset), not by theme id. This is why promos are
						// skipped without incrementing the offset.
						checkedTile._settings = GameSettings.instance.GetThemeSettings(levelOffset);
				} else {
						checkedTile._settings = GameSettings.instance.GetThemeSettings(checkedTile._theme._id);
				}
			}

			//Apply featured setting settings to the tile theme and create featured tile for it if unlocked
			if (checkedTile._theme != null) {
				var createNewFeaturedTile = true;

				// One featured copy per theme: a theme that already has a featured tile keeps it
				// and its tag.
				foreach (var featuredTile in _featuredTiles) {
					if(featuredTile._theme._id == checkedTile._theme._id) {
						createNewFeaturedTile = false;
						break;
					}
				}

				if(createNewFeaturedTile) { //!= featured tile
					if (PromoManager.IsThemeUnlocked(checkedTile._theme._id)) {
						checkedTile._theme._priorityTag = ThemeSelectorTags.TagType.Featured;
						CreateFeaturedTile(checkedTile);
					} else {
						checkedTile._theme._priorityTag = ThemeSelectorTags.TagType.None;
					}
				}
			}

			checkedTile.ResetLockedStatus();
			checkedTile.SetMasteryStars();
			checkedTile.ResetTag();

            checkedTile.ResetQuestLine();
            
			levelOffset++;
        }

		if (OnResetTags != null) {
			OnResetTags();
		}
    }

	/// <summary>
	/// Sets the theme unlock promo. This is really here for the entire purpose of unlocking a promo bypass, locked thing, but in the middle of the lobby loading so that the tiles dont get remapped.
	/// </summary>
    public void SetThemeUnlockPromo() {
		ResetTags();
    }

    #endregion
	
    public void SetLockStatus(bool locked) {
        _locked = locked;
		if (_enterOnUnlock != null && !locked) {
			// Any non-null _tryEnterTournament marks the entry as coming from a tournament.
			_enterOnUnlock._fromTournament = (_tryEnterTournament == null) ? false : true;
			// A tile whose art was cleared is flagged to enter once the art loads. Clicking it now
			// would enter without card art.
			if(_enterOnUnlock.IsCleared) {
				//Need to wait the art to load before entering theme
				_enterOnUnlock._enterAfterArtLoad = true;
			} else {
				_enterOnUnlock.OnPointerClick(null);
			}
			_enterOnUnlock = null;
        }
    }

    public void Reset() {
        ResetTags();
		if (!GameSettings.instance._isSegaOrAtlanta) {
			SelectTheme(UiManager.GetFirstTheme());
        }
    }

	//used to stop scroll specifically on in app debug tiles being spun
	public void LockScrolling(bool lockScrolling) {
		var grController = _scrollRect.GetComponent<CanvasGroup>();
		if(grController == null) {
			FC.Debug.LogError("There's no canvas group on the scroll rect! Something is VERY WRONG!");
			return;
		}

		grController.blocksRaycasts = !lockScrolling;
	}

	public void ClearTiles(string activeThemeId) {
		for (int i = 0, icount = _tiles.Count; i < icount; i++) {
			var tile = _tiles[i];
			if (tile != null) {
				if (tile._theme != null) {
					if (tile._theme._id != activeThemeId) {
						tile.ClearTile();
					}
				} else {
					FC.Debug.LogError("Tile is null");
				}
			} else {
				FC.Debug.LogError("Tile is null");
			}
		}
		for (int i = 0, icount = _featuredTiles.Count; i < icount; i++) {
			var tile = _featuredTiles[i];
			if (tile != null) {
				if (tile._theme != null) {
					if (tile._theme._id != activeThemeId) {
						tile.ClearTile();
					}
				} else {
					FC.Debug.LogError("Tile is null");
				}
			} else {
				FC.Debug.LogError("Tile is null");
			}
		}
	}

	public void Hide() {
		if(BrainForPausing._appIsQuitting) {
			return;
		}

		// Hide always clears any pending jump, even when the lobby is already hidden, so the next
		// Show does not reuse a stale target.
		_firstBuild = false;
        _nextThemeToPlay = string.Empty;
        _hasThemeToPlay = false;
           
		if (!gameObject.activeSelf) {
			return; //Don't do anything if we're already hidden
		}
		_loadingTrigger._active = true;
		_secondaryLoadingTrigger.gameObject.SetActive(false);		//This gets turned off by default like _loadingTrigger, which is turned off by UI Event Trigger Debug -> HideActive 
        
		//cleanup if needed (in case loading panel is open when back is pressed)
		if(_hideCleanup != null) {
			_hideCleanup();
			_hideCleanup = null;
		}

		//turn off background
		DOTween.ToAlpha(() => _backgroundImage.color, x => _backgroundImage.color = x, 0, 0.1f);
		
		for (int i = 0; i < _tiles.Count; i++) {
            _tiles[i].ClearTile(true, true);
		}

        for(int i = 0; i < _featuredTiles.Count; i++) {
            _featuredTiles[i].ClearTile(true, true);
        }

        if (_uiPromoTiles != null) {
            for (int p = 0, pc = _uiPromoTiles.Count; p < pc; p++) {
                var t = _uiPromoTiles[p];
                // Promo tiles are removed from _tiles and destroyed on every hide. The next Build
                // recreates the default promo when the list is empty.
                _tiles.Remove(t);
                t.ClearTile(false, true);
                Destroy(t.gameObject);
            }
            _uiPromoTiles.Clear();
			if (OnSiblingOrderChanged != null) OnSiblingOrderChanged();
        }
        
		//close loading panel if needed
        UiManager.instance.HideBackToLobbyLoading(SHOW_PROMO_TILES_BLOCK);

		//then hide lobby
		gameObject.SetActive(false);

		_instantiatingTiles = false;

		_backgroundImage.sprite = null;

		//Reset animations
		_timeCurrentAnimationRotationStarted = -1.0f; //This is a flag I set up for the update loop to know the anim is finished
		if (_addedPromoClosedCallback) {
			_addedPromoClosedCallback = false;
		}

		//Unload everything
		UiManager.instance.UnloadAssets(0f);
	}


	#region Show
	public void Show() {
        FC.Debug.Log("UiLobby.Show");

		gameObject.SetActive(true);

		if (_firstBuild) {
			SetUpInitialThemeData();
			SetUpThemeTagOverrides();
			CreateGameSpecificObject();
		}

		//turn on background
		DOTween.ToAlpha(() => _backgroundImage.color, x => _backgroundImage.color = x, 1, 0.1f);

		LockScrolling(false);

		Build();

		_firstBuild = false;

        if (_onAfterShow != null) _onAfterShow();
	}

	private IEnumerator JumpToThemeAfterBuildCor() {
        yield return null;
        // This waits at least one frame, then until tiles exist. The jump is dropped if it was
        // cleared or scrolling is disabled meanwhile.
        while (_tiles.Count == 0) {
            yield return null;
        }
        if (_nextThemeToPlay.IsNotEmpty() && _scrollRect.enabled) {
            ApplyNextThemeToPlay();
        }
    }
	#endregion

	#region Game specific settings
	void CreateGameSpecificObject() {
		if(GameSettings.instance._footprint.tiledLobbyGameSpecificObject != string.Empty) {
			GameObject o = Resources.Load(GameSettings.instance._footprint.tiledLobbyGameSpecificObject) as GameObject;
			if(o != null) {
				_gameSpecificObject = GameObject.Instantiate(o);
			}
			if(_gameSpecificObject != null) {
				_gameSpecificObject.transform.parent = transform;
				_gameSpecificObject.transform.position = Vector3.zero;
			}
		}
	}

	void DestroyGameSpecificObject() {
		if(_gameSpecificObject != null) {
			Destroy(_gameSpecificObject);
		}
	}
	#endregion

	#region this allows the left and right arrows to work on the tiled lobby

	/// <summary>
	/// Using this so that we can move tiles to the opposite end, allows us to use an infinite lobby.
	/// </summary>
	/// <param name="movingFirstSibling">If set to <c>true</c> first to back, otherwise last to front.</param>
	public void MoveFirstOrLastSiblingToOtherEnd(bool movingFirstSibling) {
        var firstChild = _tilesGrid.transform.GetChild(0);
        // This assumes the grid's children are exactly the _tiles entries. The last child is taken
        // at _tiles.Count - 1, not at childCount - 1.
        var lastChild = _tilesGrid.transform.GetChild(_tiles.Count - 1);
        if (movingFirstSibling) {
            //Move it to the opposite end
            firstChild.transform.position = new Vector3(lastChild.transform.position.x + (_tilesGrid.cellSize.x + _tilesGrid.spacing.x) * _tilesGrid.transform.localScale.x, lastChild.transform.position.y, 0f);
            firstChild.SetAsLastSibling();
        } else {
            lastChild.transform.position = new Vector3(firstChild.transform.position.x - (_tilesGrid.cellSize.x + _tilesGrid.spacing.x) * _tilesGrid.transform.localScale.x, firstChild.transform.position.y, 0f);
            lastChild.SetAsFirstSibling();
        }

		OnSiblingOrderChanged();
    }

	public void InfiniteLobbyIntroAnimation() {
		if (_lastThemeIndex >= 0) {

			_tilesGrid.transform.DOMoveX(_tilesGrid.transform.position.x - (_tilesGrid.cellSize.x + _tilesGrid.spacing.x), 1.5f).SetEase(Ease.OutExpo).SetDelay(1).OnComplete(() => {
				UiManager.instance._enteringLobbyAnimationsPlaying = false;
            });

			_loadingTrigger.transform.DOLocalMoveX(0, 1.5f);
		} else {
			UiManager.instance._enteringLobbyAnimationsPlaying = false;
		}
	}
	#endregion

	public IEnumerator TileClicked(UITileNew tile) {
		float animationScale = 0.25f; //percent of a second //Might make this configurable
		float timeOne = animationScale * 0.25f;
		float timeTwo = animationScale - timeOne;

		_scrollRect.enabled = false;
		if(_container != null) {
			_container.ToggleCloseButton(false);
		}

		//Slide our selected tile to the center
		var content = _scrollRect.content;
		var startContentPos = content.anchoredPosition;
		var contentOffset = content.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x;
		var tileX = tile.GetComponent<RectTransform>().anchoredPosition.x;
		// The target x puts the tile where the first child sits, measured relative to the first
		// child and scaled by the content's scale.
		var desiredX = (tileX - contentOffset) * -1 * content.localScale.x;

		FC.Debug.Log("TileCLicked: contentOffset=" + contentOffset.ToString("N2") + ", tileX=" + tileX.ToString("N2") + ", desiredX=" + desiredX.ToString("N2"));

		content.DOAnchorPosX(desiredX, animationScale)
			.SetEase(Ease.InCubic);
		//Fade out other tiles
		var tileT = tile._t;
		for(int i = 0, icount = content.childCount; i < icount; ++i) {
			var other = content.GetChild(i);
			if(other == tileT) {
				continue;
			}

			var canvasGroup = other.GetComponent<CanvasGroup>();
			canvasGroup.DOFade(0f, animationScale);
		}
		var difficultyButtons = GetComponentInChildren<QuestStarSelect>().GetComponentsInChildren<Button>();
		for (int l = 0; l < difficultyButtons.Length; l++) {
			difficultyButtons[l].interactable = false;
		}
		//Wait a bit then show
		yield return new WaitForSeconds(timeOne);
		var loadingAnim = _loadingPanel.GetComponent<ThemeSelectorAnimation>();
		loadingAnim.Fill(tile._theme);
		var loadingPanelCG = _loadingPanel.GetComponent<CanvasGroup>();
		loadingPanelCG.alpha = 0f;
		_loadingPanel.SetActive(true);
		loadingPanelCG.DOFade(1f, timeTwo);

		yield return new WaitForSeconds(timeTwo);

		loadingAnim.PlayAnimation(tile.transform, tile._theme);
		//queue cleanup when screen hides
		_hideCleanup = () => {
			_scrollRect.enabled = true;
			content.anchoredPosition = startContentPos;
			for(int i = 0, icount = content.childCount; i < icount; ++i) {
				var other = content.GetChild(i);
				var cgroup = other.GetComponent<CanvasGroup>();
				cgroup.alpha = 1f;
			}
			_loadingPanel.SetActive(false);
			_loadingPanel.GetComponent<CanvasGroup>().alpha = 0f;

			for (int l = 0; l < difficultyButtons.Length; l++) {
				difficultyButtons[l].interactable = true;
			}
            if (_container != null) {
				_container.ToggleCloseButton(true);
            }
		};

		// Any yielded value, including 1, makes a Unity coroutine wait one frame.
		while (!loadingAnim._loaded) {
			yield return 1;
		}
	}

	public bool AllPromoTilesLoaded() {
		// A lobby without a promo tile (its config's _hasPromo off) has made no tile list.
		if (_promoTileOnlyPromos != null && _uiPromoTiles != null) {
			// This is not ready until the expected number of promo tiles exist and none still has
			// cleared art. With no promo list set, it always reports ready.
			if (_uiPromoTiles.Count < _totalPromoTiles) {
				return false;
			} else {
				for (int i = 0, icount = _uiPromoTiles.Count; i < icount; i++) {
					if (_uiPromoTiles[i].IsCleared) {
						return false;
					}
				}
			}
		}
		return true;
	}

	//Set the promo tiles and start downloading 'em if we already inited. Promo V3
	public void SetPromoTiles(List<PromoInfo> promos) {
		_promoTileOnlyPromos = promos;
		if (_uiPromoTiles != null && _uiPromoTiles.Count > 0) {
			ShowPromoTiles(promos);
		}
	}

    #region May not need

    /// Sends a button click to whichever promo tile is active (if the event id is valid)
    public void SendClickToPromoTile(string eventId) {
        foreach (var promoTile in _uiPromoTiles) {
            if (promoTile._timedEventPromo != null && promoTile._timedEventPromo.eventName == eventId) {
                promoTile.OnPointerClick(null);
                break;
            }
        }
    }

    //Need to ID the promos with promos
	void ShowPromoTiles(List<PromoInfo> promoInfos) {
        var newTiles = 0;
		var oldTiles = _uiPromoTiles.Count;
		for (int i = 0; i < promoInfos.Count; i++) {
			var promo = promoInfos[i];

            //Don't download if it's past our end time, or invalid
			var serverTime = ServerTimeManager.instance.GetServerTimeUtcNow(false);
			// Promos that have expired by server time, or whose actions fail validation, are
			// skipped without downloading.
			if (serverTime >= promo._endDateUTC || !PromoTile.ValidateActions(promo)) {
				continue;
			}

			bool foundOldCopy = false;
			for (int j = 0; j < _uiPromoTiles.Count; j++) {
				// A promo is matched to an existing tile by bundle name to avoid downloading the
				// same tile twice.
				if (promo._tileUrl == _uiPromoTiles[j].GetPromoAssetBundleName()) {
					foundOldCopy = true;
					break;
				}
			}
			if (!foundOldCopy) {
				DownloadTile(promo);
				newTiles++;
			}
		}
        //Wait for the tile's art to load before closing this
        _totalPromoTiles = oldTiles + newTiles;
        FC.Debug.Log("UILobby.ShowPromoTiles: Making new promo tiles. New tiles: " + newTiles + ", old count: " + oldTiles);
        if (newTiles > 0 && GameLoadingManager._allLoadingDone) {
			UiManager.instance.AddHideBackToLobbyBlock(SHOW_PROMO_TILES_BLOCK);
			StartCoroutine(WaitForPromoTilesLoadedCor(_totalPromoTiles));
		}
    }

	IEnumerator WaitForPromoTilesLoadedCor(int totalPromos) {
        while (!AllPromoTilesLoaded()) {
            yield return null;
        }
		UiManager.instance.HideBackToLobbyLoading(SHOW_PROMO_TILES_BLOCK);
	}

	public void DestroyPromoTile(UITileNew promo) {
		if (_uiPromoTiles.Contains(promo)) {
			_uiPromoTiles.Remove(promo);
			_tiles.Remove(promo);
			Destroy(promo.gameObject);

			if (PromoTileManager.instance != null) PromoTileManager.instance.RefreshPager();
		}
	}
#endregion

		
	void DownloadTile(PromoInfo info) {
		string url = info._tileUrl;

		//Setup the callback
		DownloadRequestCallbackGroup cbGroup = new DownloadRequestCallbackGroup();

		cbGroup._successCb = (request) => {
			FC.Debug.Log("PromoTileManager.OnTileDownloaded: success! tile " + request._userData + ", " + request._path);

            // The bundle is only loaded while the lobby is visible. OnTileBundleLoaded releases it
            // if the lobby has hidden meanwhile.
            if (gameObject.activeSelf) {
                request.LoadAssetBundle(DownloadRequestSource.ThemeSelector);
            }
            return true;
        };
		cbGroup._assetBundleLoadedCb = (request) => {
			OnTileBundleLoaded(request, info);
		};
		cbGroup._errorCb = (request) => {
			FC.Debug.Log("PromoTileManager.OnTileDownloadError: tile " + request._userData);
		};

		//Download the tile
		DownloadManager.instance.DownloadPromo(url, DownloadRequestSource.ThemeSelector, cbGroup, 0, url);
	}

    void OnTileBundleLoaded(DownloadRequest request, PromoInfo info) {
        if (gameObject.activeSelf) {
			FC.Debug.Log("UILobby.OnTileBundleLoaded: Asset bundle loaded, creating tile for: " + request._userData);
			AddPromoTileToLobby(string.Empty, request, info);
        } else {
			// The bundle is released here so it is not held while no tile uses it.
			request.DoneWithAssetBundle(DownloadRequestSource.ThemeSelector);
		}
    }
	#region Slot Machine Callbacks

	//Called in the animator if we're unlocked and ready to start entering a theme
	public void OnLoadSlotMachine(SlotMachineLobbyConfig theme) {
		_locked = true;
		if (_onLoadSlotMachine != null) {
			_onLoadSlotMachine(theme);
		}
	}
	#endregion
}
