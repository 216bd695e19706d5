/*
 * Drives the top bar shared by the lobby and slot machine screens: it places the credit balance
 * and winner bonus bar for each mode, slides the bar in and out, raises chosen canvases above
 * others and gates admin debug tools. Awake sets up the singleton, event hooks and the first
 * winner bonus load. A coroutine then waits for saved data, the UI manager and tuning data before
 * showing the age gate or registering for push notifications. Machine load and disable events,
 * hooked by AddSlotMachineCallbacks, rebuild the winner bonus bar for game or lobby. Canvas
 * sorting changes are recorded so that matching restore calls can undo them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;

using FC;
using DG.Tweening;
public class LobbyTopBar : MonoBehaviour {
   /// <summary>
   /// Initial capacity of the two sorting-history stacks below; they still grow past it when Set
   /// calls nest deeper.
   /// </summary>
   private const int CREDITS_CANVAS_SORTING_SLOTS = 4;

   public UIComponent _mainScreenTop; // root object

   public CanvasGroup _rootCanvasGroup;
	public tk2dFcButtonWrapper[] _buttons;

	public tk2dFcButtonWrapper _backButton;
	public tk2dFcButtonWrapper _payButton;		// Correspond with the button in the top bar for paytable
	public tk2dFcButtonWrapper _buyButton;		// Correspond with the button in the top bar for buy screen (iOS only)
	public tk2dFcButtonWrapper _quitButton;

    public Transform _coinBankFlyTarget;            // Fly time target for Coin Bank flying coins

    public Transform _addCreditsButton;
    public UnityEngine.UI.Button _optionsButton;
    public UnityEngine.UI.Image _optionsButtonGraphic;
	public Transform _infoButton;
   public Transform _paytableButton;
   public Transform _collectionButton;
   public Transform _vipButton;
	public tk2dFcButtonWrapper _vipButtonW;

	public NotificationBadge _notifBadge;
        
	public tk2dSlicedSprite _background;
	public RelativePosition _bgRP;
	public SizedObject _bgSO;

	public GameObject _buyButtonSingleRoot;
	public GameObject _buyButtonDealRoot;

   public Transform _creditBalanceLobbyPos;
   public Transform _creditBalanceGamePos;
   public Transform _creditBalanceTournamentPos;
   public CreditBalance _creditBalance;
   public Canvas _creditBalanceCanvas;
   public Transform _coinHitFxPos;

   public Canvas _keyManagerCanvas;

   public Transform _winnerBonusRoot;
   public Vector3 _winnerBonusInGamePos;
   
   /* Piggy bank */
   public GameObject _piggyBankView;

   // timed events quests
   public Transform _timedEventQuestViewRoot;

   private RectTransform _winnerBonusPrefabT;

   public GameObject _debugPrizeWheelButton;
   public GameObject _debugTournamentButton;

   public Transform[] _uiSlots;

   public KeyManager _keyManager;
   public KeyManagerUI _keyManagerUI;

   public GameObject _mysteryGift;
   public SwappableTopBarSprites _spriteSwapper;
   public OrderedVfxTimer _vfxController;
   public GameObject[] _decorations;

    public UnityEngine.UI.LayoutElement _iPhoneXSpacerLeft;
    public UnityEngine.UI.LayoutElement _iPhoneXSpacerRight;

    Vector2 _innerBarOffsetMin;
    Vector2 _innerBarOffsetMax;
    public RectTransform _innerBar;

    public float _hideOffset = 100.0f;
    public float _showOrHideAnimTime = 0.7f;

   /// <summary>
   /// World position of the root, captured once the canvas auto scaler reports it is initialized.
   /// Show returns here and Hide offsets from it, and it stays at zero until that capture.
   /// </summary>
   Vector3 _shownPos;
	/// <summary>
	/// Set in Awake and used by other classes to reach the bar; a second instance's Awake replaces
	/// it.
	/// </summary>
	public static LobbyTopBar instance;

   /// <summary>
   /// Original sorting values for each canvas raised by MoveCanvasToTop, keyed by canvas and
   /// removed again by RestoreCanvas.
   /// </summary>
   private Dictionary<Canvas, CanvasValues> _canvasList;

   public UnityEngine.UI.Button _debugButton;
   public GameObject _debugButtons;
   public GameObject _debugButtonsPrefab;

	void Awake() {
		instance = this;

      if (_debugPrizeWheelButton != null) {
         _debugPrizeWheelButton.SetActive(false);
      }

      if (_debugTournamentButton != null) {
         _debugTournamentButton.SetActive(false);
      }

      if (_bgSO != null) {
			_bgSO._customModifiers = new Vector2(1.0f, 0.0f);
		}
      if (_bgRP != null) {
         _bgRP.UpdateValues();
      }

      // The coroutine waits for saved data, the UI manager and tuning data, so everything that
      // needs them runs from there instead of from Awake.
      StartCoroutine(DelayedStart());

		GetComponent<uGUICanvasAutoScaler>()._onInitialized += OnInitialize;

		_canvasList = new Dictionary<Canvas, CanvasValues>();

      // Loads the lobby variant of the winner bonus bar; it is swapped for the game variant when a
      // machine loads.
      CreateWinnerBonus(true);

      if (_piggyBankView != null) {
         _piggyBankView.SetActive(GameSettings.instance._usePiggyBank);
      }

      PromoManager._onCheckedForActivePromos += OnCheckedForActivePromos;

        // The inner bar's original offsets are cached once, so OnLetterBoxChange always adds
        // spacer widths to the base values instead of stacking them on each call. The initial call
        // applies the non-letterboxed layout.
        if (LetterboxWidescreen.IsEnabled)
        {
            _innerBarOffsetMin = _innerBar.offsetMin;
            _innerBarOffsetMax = _innerBar.offsetMax;
            LetterboxWidescreen._instance._onChangeState += OnLetterBoxChange;
            OnLetterBoxChange(false);
        }
    }

    /// <summary>
    /// With letterboxing on, the spacers hide and the inner bar returns to its cached offsets; with
    /// it off, the spacers show and the bar is inset by their preferred widths. Example: base
    /// offsetMin.x 0, offsetMax.x 0 and spacer widths of 44 give offsetMin.x 44 and offsetMax.x
    /// -44.
    /// </summary>
    void OnLetterBoxChange(bool state)
    {
        _iPhoneXSpacerLeft.gameObject.SetActive(!state);
        _innerBar.offsetMin = state ? _innerBarOffsetMin : _innerBarOffsetMin + new Vector2(_iPhoneXSpacerLeft.preferredWidth, 0.0f);
        _iPhoneXSpacerRight.gameObject.SetActive(!state);
        _innerBar.offsetMax = state ? _innerBarOffsetMax : _innerBarOffsetMax + new Vector2(-_iPhoneXSpacerRight.preferredWidth, 0.0f);
    }

    /// <summary>
    /// Unsubscribes itself, so the shown position is captured only on the first initialization.
    /// </summary>
    void OnInitialize() {
		_shownPos = _mainScreenTop.transform.position;
		GetComponent<uGUICanvasAutoScaler>()._onInitialized -= OnInitialize;
	}

   /// <summary>
   /// Each Set call pushes the canvas's previous layer and order, so nested Set/Reset pairs unwind
   /// in reverse order; both stacks always change together.
   /// </summary>
   private Stack<int> _originalCreditsCanvasLayer = new Stack<int>(CREDITS_CANVAS_SORTING_SLOTS);
   private Stack<int> _originalCreditsCanvasOrder = new Stack<int>(CREDITS_CANVAS_SORTING_SLOTS);
   private void SetCreditsCanvasSorting(int layerId, int orderInLayer) {
      _originalCreditsCanvasLayer.Push(_creditBalanceCanvas.sortingLayerID);
      _originalCreditsCanvasOrder.Push(_creditBalanceCanvas.sortingOrder);

      _creditBalanceCanvas.sortingLayerID = layerId;
      _creditBalanceCanvas.sortingOrder = orderInLayer;
      FC.Debug.Log("SetCreditsCanvasSorting: layer="+layerId+":"+orderInLayer+", queueCnt="+_originalCreditsCanvasLayer.Count);
   }

   /// <summary>
   /// Places the credit balance in another canvas's sorting layer, at that canvas's order plus
   /// orderMod; e.g. order 10 with orderMod 1 gives 11, drawing it just above.
   /// </summary>
   public void SetCreditsCanvasSorting(Canvas otherCanvas, int orderMod = 0) {
      SetCreditsCanvasSorting(otherCanvas.sortingLayerID, otherCanvas.sortingOrder+orderMod);
   }

   /// <summary>
   /// Must follow a matching SetCreditsCanvasSorting call: Pop on an empty stack throws
   /// InvalidOperationException.
   /// </summary>
   public void ResetCreditsCanvasSorting() {
      _creditBalanceCanvas.sortingLayerID = _originalCreditsCanvasLayer.Pop();
      _creditBalanceCanvas.sortingOrder = _originalCreditsCanvasOrder.Pop();
      FC.Debug.Log("ResetCreditsCanvasSorting: layer="+_creditBalanceCanvas.sortingLayerID+":"+_creditBalanceCanvas.sortingOrder+", queueCnt="+_originalCreditsCanvasLayer.Count);
   }

   /// <summary>
   /// An alpha of about zero also deactivates the decoration objects, and any other value
   /// reactivates them. A fade tween is used only when animTime is positive and the alpha actually
   /// changes; otherwise the value is set at once.
   /// </summary>
   public void SetUIAlpha(float alpha, float animTime = 0.0f) {
      if(Mathf.Approximately(alpha, 0.0f)) {
         FCUtils.GameObjectsSetActive(_decorations, false);
      }else {
         FCUtils.GameObjectsSetActive(_decorations, true);
      }

      if(_rootCanvasGroup != null) {
         if(animTime > 0.0f && _rootCanvasGroup.alpha != alpha) {
            _rootCanvasGroup.DOFade(alpha, animTime);
         }else {
            _rootCanvasGroup.alpha = alpha;
         }
      }

      if(_vfxController != null) {
         _vfxController.ToggleVfx(alpha, false);
      }
   }

   private IEnumerator DelayedStart() {
      // Polls once per frame until the persister exists and has finished loading saved data.
      while(DataPersister.instance == null || !DataPersister.instance._loadedData) {
         yield return null;
      }

      // The debug buttons are destroyed once saved data is in, so EnableDebugButtons finds them
      // null afterwards and does nothing.
      if(_debugPrizeWheelButton != null) {
         Destroy(_debugPrizeWheelButton);
      }

      if(_debugTournamentButton != null) {
         Destroy(_debugTournamentButton);
      }

      if(_keyManager != null) {
         _keyManager.DelayedStart();
      }

      while(UiManager.instance == null) { yield return null; }
      while(TuningDataManager.instance == null || !TuningDataManager.instance._tuningDataDownloaded) { yield return 1; }

      // Passes false, so the age gate shows only when the saved log says it has not been seen.
      ShowAgeScreen(false);
      Debug_InitOverlay();
   }

   /// <summary>
   /// Returns without doing anything until tuning data exists. With force true the gate opens
   /// regardless of the saved flag and its window is filled with Fill(true). Otherwise it opens
   /// only if the gate has not been seen; when it is skipped, the device registers for push
   /// notifications instead.
   /// </summary>
   public void ShowAgeScreen(bool force) {
      TuningData data = TuningDataManager._data;
      if(data == null) {
         return;
      }

      bool showAgeScreen = false;
      if(force) {
         showAgeScreen = true;
      }else if(!DataPersister.instance._log.seenAgeGateScreen) {
         showAgeScreen = true;
      }

      if(showAgeScreen) {
         Action<WindowV2> setup = null;
         if(force) {
            setup = delegate(WindowV2 w) {
               AgeGateScreen ags = w.GetComponent<AgeGateScreen>();
               if(ags != null) {
                  ags.Fill(true);
               }
            };
         }

         UiManager.instance.ShowAgeGateScreen(setup);
      }else {
         DeviceNotifs.RegisterForPushNotifications();
      }
   }


	/// <summary>
	/// A single Sale promo in the list is enough to show the deal buy button. An empty list, or one
	/// with no Sale promo, shows the single buy button, and exactly one of the two roots is active
	/// after each check.
	/// </summary>
	void OnCheckedForActivePromos(List<PromoInfo> activePromos) {
		bool containsValidPromo = false;
		foreach(PromoInfo pi in activePromos) {	
			if(pi._promoType == PromoInfo.PromoType.Sale) {
				containsValidPromo = true;
				break;
			}
		}

		_buyButtonDealRoot.SetActive(containsValidPromo);
		_buyButtonSingleRoot.SetActive(!containsValidPromo);
	}

	// Use this for initialization
	void Start() {
		if(_backButton != null) {
			_backButton.SetStatus(false);
      }
		if(_payButton != null) {
			_payButton.SetStatus(false);
      }
		if(_vipButtonW != null) {
			_vipButtonW.Show();
		}
		if(_quitButton != null) {
			_quitButton.SetStatus(false);
		}

		// Starts with the credit balance snapped to its lobby marker.
		MoveCreditBalanceToLobbyPos(true);
	}

   /// <summary>
   /// Always destroys the current bar first, so when the bonus is turned off the old bar is removed
   /// and none replaces it.
   /// </summary>
   void CreateWinnerBonus(bool inLobby) {
      if(_winnerBonusPrefabT != null) {
         Destroy(_winnerBonusPrefabT.gameObject);
      }

      if(WinnerBonusModel._bonusOff) {
         return;
      }

      //Load the prefab bundle here instead of in References so it doesn't conflict with all the other stuff we do on startup.  It's a lot of loading, and believe me we need to punt this one off to the asynchronous loader whenever possible
		string prefabName = GameSettings.instance._footprint.winnerBonusProgressBar;
      // Game screens prefer the in-game prefab name, and a tablet name overrides it when the
      // aspect ratio is under 1.6; e.g. 1.33 picks the tablet bar while 1.78 keeps the in-game
      // one. Empty names leave the earlier choice.
      if(!inLobby) {
         if(GameSettings.instance._footprint.winnerBonusProgressBarInGame.IsNotEmpty()) {
            prefabName = GameSettings.instance._footprint.winnerBonusProgressBarInGame;
         }

         if(GameSettings.instance._footprint.winnerBonusProgressBarInGameTablet.IsNotEmpty()) {
            if(Brain._aspectRatio < 1.6f) {
               prefabName = GameSettings.instance._footprint.winnerBonusProgressBarInGameTablet;
            }
         }
      }
      if(prefabName.IsNotEmpty()) {
         // The load finishes later. The callback keeps the new instance and moves it to the game
         // or lobby slot that matches the inLobby value captured here.
         AsynchronousLoadingManager._instance.RequestGameObjectLoad(prefabName, true,
            delegate(GameObject go) {
               if(go != null) {
                  _winnerBonusPrefabT = go.GetComponent<RectTransform>();

                  if(!inLobby) {
                     MoveWinnerBonusToGamePos();
                  }else {
				   MoveWinnerBonusToLobbyPos();
               }
            }
         }
         );
      }
   }

	/// <summary>
	/// Needs SlotMachine.instance to exist. The handlers switch the winner bonus bar between its
	/// game and lobby versions and keep the options button state current.
	/// </summary>
	public void AddSlotMachineCallbacks() {
       SlotMachine machine = SlotMachine.instance;
		machine.OnLoad += OnMachineLoad;
		machine.OnBeforeDisable += OnMachineBeforeDisable;
		machine.OnBeforeEndOfSpinSequence += OnBeforeEndOfSpinSequence;
		machine.OnEndMinigame += OnEndMinigame;
      if(_vfxController != null) {
         _vfxController.AddSlotMachineCallbacks();
      }
	}

   void RemoveSlotMachineCallbacks() {
	   SlotMachine machine = SlotMachine.instance;
		machine.OnLoad -= OnMachineLoad;
		machine.OnBeforeDisable -= OnMachineBeforeDisable;
		machine.OnBeforeEndOfSpinSequence -= OnBeforeEndOfSpinSequence;
	}

   /// <summary>
   /// Loading a machine rebuilds the winner bonus bar for the game screen and hides the mystery
   /// gift; disabling one restores the lobby bar and the gift.
   /// </summary>
   void OnMachineLoad(SlotMachineThemeConfig themeConfig) {
      CreateWinnerBonus(false);

      if(_mysteryGift != null) {
         _mysteryGift.SetActive(false);
      }
   }

   void OnMachineBeforeDisable() {
     CreateWinnerBonus(true);

     if(_mysteryGift != null) {
         _mysteryGift.SetActive(true);
     }
   }

	void OnEndMinigame(MiniGameBase miniGameBase, TreasurePrize treasurePrize, bool arg3) {
		SetOptionsButtonStatus(false);
	}

   void OnBeforeEndOfSpinSequence() {
		SetOptionsButtonStatus(false);
   }

	/// <summary>
	/// The options button is interactable only when there are no free spins or special spins and,
	/// when checkBonus is set, no minigame plays in the last spin result. Whenever it is disabled,
	/// the UI manager is also told not to show options at the end of the spin. Both callers here
	/// pass false, which skips the minigame check.
	/// </summary>
	void SetOptionsButtonStatus(bool checkBonus = true)	{
		SlotMachineModel model = SlotMachine.instance._model;

		if(model._numFreeSpins == 0
		&& model._numSpecialSpins == 0)	{
			if(!checkBonus
			|| model._currentSpinResultSummary._minigamePlays == 0)	{
				// We're not doing free spins or a bonus in a machine that uses bonuses
				_optionsButton.interactable = true;
			}else {
            // We got a bonus and spun into it.
				_optionsButton.interactable = false;
				UiManager.instance._showOptionsAtEndOfSpin = false;
			}
		}else {
         // We started a FS or special spin.
			_optionsButton.interactable = false;
			UiManager.instance._showOptionsAtEndOfSpin = false;
		}
	}

	public void UpdateCustomerSupportBadgeCount() {
	}

	/// <summary>
	/// Used on entering a machine: hides the back, paytable and VIP buttons and moves the credit
	/// balance and winner bonus bar to their in-game spots. Passing false for immediately tweens
	/// the credit balance instead of snapping it.
	/// </summary>
	public void SetupForSlots(bool immediately = true) {
		if(_backButton != null) {
			_backButton.SetStatus(false);
		}
		if(_payButton != null) {
			_payButton.SetStatus(false);
		}
		if(_vipButtonW != null) {
			_vipButtonW.SetStatus(false);
		}

		MoveCreditBalanceToGamePos(immediately);
		MoveWinnerBonusToGamePos(immediately);
	}

   /// <summary>
   /// Returns early until the async load has produced a bar and its view exists. If the machine UI
   /// or its in-game anchor is missing, the bonus boxes are hidden and an error is logged instead.
   /// </summary>
   private void MoveWinnerBonusToGamePos(bool immediately = true) {
      if(_winnerBonusPrefabT == null) {
         return;
      }

      if(_winnerBonusPrefabT.gameObject == null) {
         return;
      }

      if(WinnerBonusView.instance == null) {
         return;
      }

      if(SlotMachine.instance._uiManagerSlotMachine == null) {
		 WinnerBonusView.instance.HideBoxes();
         FC.Debug.LogError("LobbyTopBar.MoveWinnerBonusToGamePos: SlotMachine.instance._uiManagerSlotMachine is null!");
         return;
      }if(SlotMachine.instance._uiManagerSlotMachine._winnerBonusInGamePos == null) {
		 WinnerBonusView.instance.HideBoxes();
         FC.Debug.LogError("LobbyTopBar.MoveWinnerBonusToGamePos: SlotMachine.instance._uiManagerSlotMachine._winnerBonusInGamePos is null!");
         return;
      }

      // Reparents while keeping world position, then centres the anchors and zeroes the anchored
      // position so the bar sits at the centre of the in-game anchor.
      _winnerBonusPrefabT.SetParent(SlotMachine.instance._uiManagerSlotMachine._winnerBonusInGamePos, true);
      _winnerBonusPrefabT.anchorMin = new Vector2(0.5f, 0.5f);
      _winnerBonusPrefabT.anchorMax = new Vector2(0.5f, 0.5f);
      _winnerBonusPrefabT.anchoredPosition = Vector2.zero;

      //Shift for the Tournament table
      if(TournamentGameUiFCE.instance != null && TournamentGameUiFCE.instance._movedReels) {
         // When the tournament UI has moved the reels, the bar shifts 30 units left of centre.
         _winnerBonusPrefabT.anchoredPosition = _winnerBonusPrefabT.anchoredPosition - new Vector2(30.0f, 0.0f);
      }
      _winnerBonusPrefabT.localScale = Vector3.one;

      _winnerBonusPrefabT.gameObject.SetActive(true);

		if(SlotMachine.instance._uiManagerSlotMachine._winnerBonusInGamePos.gameObject != null) {
			// Copies the anchor's layer onto the whole bar so that cameras rendering the machine
			// UI also render it.
			HelperMethods.ChangeLayersRecursively(_winnerBonusPrefabT, LayerMask.LayerToName(SlotMachine.instance._uiManagerSlotMachine._winnerBonusInGamePos.gameObject.layer));
		}

      WinnerBonusView.instance.HideBoxes();
   }

   /// <summary>
   /// In the lobby the bar is parked, centred, under _winnerBonusRoot with that root's layer and
   /// then deactivated, so it is not shown there.
   /// </summary>
   private void MoveWinnerBonusToLobbyPos(bool immediately = true) {
      if(_winnerBonusPrefabT == null) {
         return;
      }

      if(_winnerBonusRoot == null) {
         return;
      }

      _winnerBonusPrefabT.SetParent(_winnerBonusRoot, true);
      _winnerBonusPrefabT.anchorMin = new Vector2(0.5f, 0.5f);
      _winnerBonusPrefabT.anchorMax = new Vector2(0.5f, 0.5f);
      _winnerBonusPrefabT.anchoredPosition = Vector3.zero;

		HelperMethods.ChangeLayersRecursively(_winnerBonusPrefabT, LayerMask.LayerToName(_winnerBonusRoot.gameObject.layer));

         _winnerBonusPrefabT.gameObject.SetActive(false);

      WinnerBonusView.instance.HideBoxes();
   }

	/// <summary>
	/// Unlike SetupForSlots, the credit balance always snaps into place and the VIP button is
	/// shown. The winner bonus bar is only recentred within its current parent.
	/// </summary>
	public void SetupForLobby(bool immediately = true) {
		if(_backButton != null) {
			_backButton.SetStatus(false);
		}
		if(_payButton != null) {
			_payButton.SetStatus(false);
		}
		if(_vipButtonW != null) {
			_vipButtonW.SetStatus(true);
		}

		MoveCreditBalanceToLobbyPos(true);

      if(_winnerBonusPrefabT != null) {
         _winnerBonusPrefabT.anchoredPosition = Vector3.zero;
         WinnerBonusView.instance.HideBoxes();
      }
	}

	/// <summary>
	/// Show and Hide both use _showOrHideAnimTime when they animate.
	/// </summary>
	public void Show(bool immediately = false) {
		MoveGameObjectToPos(_mainScreenTop.transform, _shownPos, immediately, _showOrHideAnimTime);
	}

	public void Hide(bool immediately = false) {
		// The hidden position is the shown position raised by _hideOffset; e.g. a shown y of 300
		// with an offset of 100 gives 400.
		Vector3 distanceCalcShowPos = new Vector3(_shownPos.x, (_shownPos.y+_hideOffset), _shownPos.z);
		MoveGameObjectToPos(_mainScreenTop.transform, distanceCalcShowPos, immediately, _showOrHideAnimTime);
	}

	public void SetupTournamentMode() {
      // Scales the credit balance to the tournament marker's scale over 0.4 s, and
      // EndTournamentMode scales it back to 1 over 0.2 s. The collection button is hidden for the
      // tournament.
      HOTween.To(_creditBalance.transform, 0.4f, new TweenParms()
			.Prop("localScale", _creditBalanceTournamentPos.localScale)
			.Ease(EaseType.Linear)
		);

      if(_collectionButton != null) {
			_collectionButton.gameObject.SetActive(false);
      }
   }

	public void EndTournamentMode() {
      HOTween.To(_creditBalance.transform, 0.2f, new TweenParms()
			.Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f))
			.Ease(EaseType.Linear)
		);

      if(_collectionButton != null) {
			_collectionButton.gameObject.SetActive(true);
      }
   }

	/// <summary>
	/// Tracks the current state so the sorting layers are rewritten only on a change. When true,
	/// this canvas and the key manager canvas move to the "FSW" layer, otherwise to "default".
	/// </summary>
	public bool _aboveBlack;
	public void MoveAboveBlack(bool aboveBlack, bool moveXp = true) {
		if(aboveBlack != _aboveBlack) {
			_aboveBlack = aboveBlack;
			GetComponent<Canvas>().sortingLayerName = _aboveBlack ? "FSW" : "default";

			if(KeyManagerUI.instance != null) {
				KeyManagerUI.instance.GetComponent<Canvas>().sortingLayerName = _aboveBlack ? "FSW" : "default";
			}
		}
	}

   public void MoveCreditBalanceToGamePos(bool immediately = true) {
      if(_creditBalanceGamePos != null) {
         MoveGameObjectToPos(_creditBalance.transform, _creditBalanceGamePos.position, immediately);
      }
   }

   public void MoveCreditBalanceToLobbyPos(bool immediately = true) {
		// In classic mode the credit balance is left where it is in the lobby.
		if(!GameSettings.instance._isClassic && _creditBalanceLobbyPos != null) {
         MoveGameObjectToPos(_creditBalance.transform, _creditBalanceLobbyPos.position, immediately);
      }
   }

   public void MoveCreditBalanceToTop() {
      MoveCanvasToTop(_creditBalanceCanvas);
   }

   public void RestoreCreditBalance() {
      RestoreCanvas(_creditBalanceCanvas);
   }

   public void MoveKeyManagerToTop() {
      MoveCanvasToTop(_keyManagerCanvas);
   }

   public void RestoreKeyManager() {
      RestoreCanvas(_keyManagerCanvas);
   }

   /// <summary>
   /// Snapshots the canvas only the first time, so repeated raises keep the original values and a
   /// single RestoreCanvas returns it to its state before the first raise. Raised canvases use
   /// layer "FSW" at order 200.
   /// </summary>
   public void MoveCanvasToTop(Canvas c) {
      if(c != null) {
         if(!_canvasList.ContainsKey(c)) {
            _canvasList.Add(c, new CanvasValues(c));
		 }

         c.overrideSorting = true;
         c.sortingLayerName = "FSW";
         c.sortingOrder = 200;
      }
   }

   /// <summary>
   /// A canvas that was never raised here just has overrideSorting turned off, which drops any
   /// sorting it set itself.
   /// </summary>
   public void RestoreCanvas(Canvas c) {
      if(c != null) {
         if(_canvasList.ContainsKey(c)) {
            _canvasList[c].RestoreCanvas(ref c);
            _canvasList.Remove(c);
         }else {
            c.overrideSorting = false;
         }
      }
   }

   /// <summary>
   /// Moves in world space, either instantly or with a linear HOTween tween lasting animationTime
   /// seconds.
   /// </summary>
   private void MoveGameObjectToPos(Transform gameObject, Vector3 desiredPos, bool immediately = true, float animationTime = 0.4f) {
      if(immediately) {
         gameObject.position = desiredPos;
      }else {
         HOTween.To(gameObject, animationTime, new TweenParms()
				.Prop("position", desiredPos)
				.Ease(EaseType.Linear)
			);
		}
   }

	public void ShowPaytable() {
		UiManager.instance.ShowPaytable();
	}

	public void BackButtonPressed() {
		UiManager.instance.BackButtonPressed();
	}

   public void AddCreditsButton() {
      if(UiManager.instance != null) {
			UiManager.instance.AddCreditsButton(_addCreditsButton);
      }
   }

   public void AddGemsButton() {
      if(UiManager.instance != null) {
			// Makes the same UI manager call as AddCreditsButton, with its two extra flags set to
			// false and true.
			UiManager.instance.AddCreditsButton(_addCreditsButton, false, true);
      }
   }

	public void DealButton() {
      // Deal promos are not triggered while the machine is still handling the end of a spin.
      if(SlotMachine.instance._isHandlingEndOfSpin) {
         return;
      }
      PromoManager.TriggerPromo(PromoInfo.TriggerType.Active, PromoInfo.PromoType.Sale, true);
	}

	public void OptionsButtonPressed() {
		if(UiManager.instance != null) {
			UiManager.instance.OptionsButtonPressed();
		}
	}

	public void SidebarButtonPressed() {
		UiManager.instance.SidebarButtonPressed();
	}

   /// <summary>
   /// The options button is hidden while the close button is active and shown otherwise.
   /// </summary>
   public void ToggleCloseButton(bool active) {
      _optionsButton.gameObject.SetActive(!active);
   }

	public void VipButtonPressed(Button button) {
		UiManager.instance.ShowVipSubscriptionWindow();
	}

	public void QuitButtonPressed() {
		UiManager.instance.QuitButtonPressed();
	}

	public void ShowWIPDialogPressed() {
		UiManager.instance.ShowWIPDialog();
	}

   public void EnableDebugButtons(bool status) {
      // Non-admins always get the buttons turned off, whatever status is passed.
      if (!DataPersister.IsAdmin) {
         status = false;
      }

      if (_debugPrizeWheelButton != null) {
         _debugPrizeWheelButton.SetActive(status);
      }

      if (_debugTournamentButton != null) {
         _debugTournamentButton.SetActive(status);
      }
   }

   public void DebugTournamentButtonPressed() {
      TournamentDataManager.instance.LoadTournaments(false);
   }

   /// <summary>
   /// Snapshot of a canvas's sorting fields, taken by MoveCanvasToTop and written back by
   /// RestoreCanvas.
   /// </summary>
   public class CanvasValues
   {
      private bool _overrideSorting;
      private string _sortingLayerName;
      private int _sortingOrder;

      public CanvasValues(Canvas c)
      {
         _overrideSorting = c.overrideSorting;
         _sortingLayerName = c.sortingLayerName;
         _sortingOrder = c.sortingOrder;
      }

      public void RestoreCanvas(ref Canvas c)
      {
         c.overrideSorting = _overrideSorting;
         c.sortingLayerName = _sortingLayerName;
         c.sortingOrder = _sortingOrder;
      }
   }

   public void RunExpandAnimation(float duration = 0.5f) {
   }

   public void RunCollapseAnimation(float duration = 0.5f) {
   }

   /// <summary>
   /// 0 means the debug overlay is hidden, 1 that it is shown, and -1 that a show or hide animation
   /// is running, which Debug_ToggleOverlay ignores.
   /// </summary>
   private int _overlayStatus;

   public void Debug_ToggleOverlay() {
      if(_overlayStatus == 0) {
         Debug_ShowOverlay();
      }else if(_overlayStatus == 1) {
         Debug_HideOverlay();
      }
   }

   /// <summary>
   /// Starts with both debug objects off. Admins get the toggle button and a fresh copy of the
   /// debug buttons prefab under the hidden container; for everyone else both objects are
   /// destroyed.
   /// </summary>
   public void Debug_InitOverlay() {
      FCUtils.SafeSetStatus(_debugButtons, false);
      FCUtils.SafeSetStatus(_debugButton, false);

      if(DataPersister.IsAdmin) {
         FCUtils.SafeSetStatus(_debugButton, true);

         if(_debugButtonsPrefab != null && _debugButtons != null) {
            GameObject go = Instantiate(_debugButtonsPrefab);
            // Passing false for worldPositionStays keeps the prefab's own local layout under the
            // container.
            go.transform.SetParent(_debugButtons.transform, false);
         }
      }else {
         if(_debugButton != null) {
            Destroy(_debugButton.gameObject);
         }

         if(_debugButtons != null) {
            Destroy(_debugButtons);
         }
      }
   }

   /// <summary>
   /// Shows the container with every debug page's _mid object off, then grows it from zero height
   /// over 0.2 s. SetUpdate(true) keeps the tween running when the time scale is zero, and the
   /// status becomes 1 at the end.
   /// </summary>
   public void Debug_ShowOverlay() {
      _overlayStatus = -1; // Use the transition state to stop any double calls. -1 is not anything.

      FCUtils.SafeSetStatus(_debugButtons, true);

      if(_debugButtons != null) {
         DebugPage[] pages = _debugButtons.GetComponentsInChildren<DebugPage>();
         pages.Map(p => FCUtils.SafeSetStatus(p._mid, false));

         _debugButtons.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		 _debugButtons.transform.DOScaleY(1.0f, 0.2f).OnComplete(() => _overlayStatus = 1).SetUpdate(true);
	  }
   }

   /// <summary>
   /// Shrinks over 0.3 s, then deactivates the container and sets the status to 0.
   /// </summary>
   public void Debug_HideOverlay() {
      if(_debugButtons != null) {
         _overlayStatus = -1; // Use the transition state to stop any double calls. -1 is not anything.
         _debugButtons.transform.DOScaleY(0.0f, 0.3f).OnComplete(() => {
            FCUtils.SafeSetStatus(_debugButtons, false);
            _overlayStatus = 0;
         }).SetUpdate(true);
      }
   }
}
