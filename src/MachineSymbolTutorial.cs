using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using ZENLANIX;
using System;
using UnityEngine;

public class MachineSymbolTutorial : FullScreenWindow {

	[SerializeField] private TextBoxProxy _titleText;
	/// <summary>
	/// Positions where the symbols have to go
	/// </summary>
	[SerializeField] private List<Transform> _helpItemPositions;
	/// <summary>
	/// Text that describes the symbol, one per help symbol in the order of REELS_WITH_HELP_SYMBOL
	/// </summary>
	public List<TextBoxProxy> _descriptions;
	/// <summary>
	/// The analogous symbol animation on the reels. Must be same order as _descriptions
	/// </summary>
	public List<SymbolLandAnimator> _symbolLandAnimators;
	/// <summary>
	/// The current available symbols. Symbols that are in SlotmachineThemeConfigSO.
	/// </summary>
	public List<SymbolEntry> _symbols { get; private set; }
	
	/// <summary>
	/// Spin button that spins the reels while the tutorial is shown
	/// </summary>
	public tk2dButton _spinButton;
	public bool _disallowBackButtonClose = false;
	public string _sortingLayer;

	public System.Action OnStartShow = null;
	public System.Action OnCancel = null;
	
	private bool _forceBack = false;
	private bool _symbolsMoved = false;
	private bool _titleShown = false;
	private bool _forceClosing = false;

	private List<GameObject> _runningLandAnimations = new List<GameObject>();

	/// <summary>
	/// Helps reel that may contain any help symbol. MUST AND MUST BE size of Slotmachine.instance._themeConfig._helpScreenSymbols or bad things will happen
	/// </summary>
	public static int[] REELS_WITH_HELP_SYMBOL = new int[] { 0, 2, 4};

	/// <summary>
	/// Start method, called before the first frame update
	/// </summary>
	public override void Start()
	{
		// Without an enabled slot machine the tutorial component removes itself and skips all
		// registration below.
		if (!SlotMachine.instance.enabled)
		{
			Destroy (this);
			return;
		}
		
		AddOnOpenCallback(OnOpen);
		AddOnCloseCallback(OnClose);
		
		// Any UI action force-closes the tutorial.
		UiManager.instance.AddOnMakeActionCallback(ForceClose);
		HideTexts ();
		Setup();
		
		_forceBack = false;
		if (_spinButton != null) _spinButton.ButtonDownEvent += ButtonSpinReels;
		
		// MISS TUTORIAL screen will be one in the middle only
		Vector3 pos = transform.position;
		// Centers the window horizontally on the reels while keeping its own y and z.
		pos.x = SlotMachine.instance._reelsHolder.position.x;
		
		transform.position = pos;
		
		base.Start();
		DoneLoading();
	}

	private void HideTexts()
	{
		if(_titleText != null)
		{
			Color c = _titleText.color;
			c.a = 0;
			_titleText.color = c;
		}

		for(int i=0; i<_descriptions.Count; i++)
		{
			if(_descriptions[i] != null)
			{
				_descriptions[i].gameObject.SetActive(false);
			}
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		if (_spinButton != null) _spinButton.ButtonDownEvent -= ButtonSpinReels;
		RevertButtons();
		
		RemoveOnOpenCallback(OnOpen);
		RemoveOnCloseCallback(OnClose);
		
		UiManager.instance.RemoveOnMakeActionCallback(ForceClose);
	}
	
	private void OnOpen() {
		
		// Once the reels have spun the tutorial closes instead of moving symbols.
		if (SlotMachine.instance._didSpin) {
			ForceClose();
			return;
		}
		
		// Don't run animation if screen no longer shown
		if (!_closing) {
			
			SetupButtons();

			// A subscriber to OnStartShow replaces the default move animation, and _symbolsMoved
			// stays false so close does not move symbols back.
			if (OnStartShow != null)
			{
				OnStartShow();
			}
			else
			{
				AnimationMoveToHelpPositions();
				_symbolsMoved = true;
			}
		}
	}
	
	private void OnClose() {
		_closing = true;
		RevertButtons();
		
		if(_symbolsMoved)
			AnimationMoveToStartPositions(_forceClosing);

		foreach(GameObject anim in _runningLandAnimations)
		{
			if(anim != null)
			{
				Destroy(anim);
			}
		}
		// Spawned land animations are destroyed on close so they do not stay on screen after the
		// window is gone.
		_runningLandAnimations.Clear();

		if (OnCancel != null)
		{
			OnCancel();
		}
	}
	
	private void ButtonSpinReels(tk2dButton source) {
		if (source == _spinButton) {
			UiManager.instance.SpinReels();
		}
	}
	
	private void ForceClose() {
		_forceClosing = true;
		HideImmediately();
		
		if (OnCancel != null)
		{
			OnCancel();
		}
	}
	
	/// <summary>
	/// Returns the z component of the first help position.
	/// The moment when they show up in the screen is determined by their z position
	/// </summary>
	public float HelpPositionZ() {
		return _helpItemPositions[0].position.z;
	}

	private void ShowTitle()
	{
		_titleShown = true;
		Color c = _titleText.color;
		c.a = 1;

		// The first description appears only after the title fade finishes, starting the chain of
		// descriptions.
		HOTween.To(_titleText, 0.25f, new TweenParms().Prop("color", c)
			.OnComplete(() => ShowDescription(0)));
	}

	public void ShowDescription(int descriptionNumber, bool animateNext = true)
	{
		if(descriptionNumber < 0 || descriptionNumber >= _descriptions.Count)
		{
			return;
		}

		TextBoxProxy newGameObj = _descriptions[descriptionNumber];

		if(newGameObj != null)
		{
			newGameObj.gameObject.SetActive(true);
			Color c = newGameObj.color;
			c.a = 1;
			HOTween.To(newGameObj, 0.25f, new TweenParms().Prop("color", c)
			           .OnComplete(() => { if(animateNext && descriptionNumber + 1 < _symbols.Count){ ShowDescription(descriptionNumber+1);} }));
		}

		// Land animators are used only when their count matches the descriptions, keeping both
		// index-aligned.
		if(_symbolLandAnimators != null &&
		   _symbolLandAnimators.Count == _descriptions.Count &&
		   _symbolLandAnimators[descriptionNumber] != null &&
		   !_closing)
		{
			// The land animation is spawned as a child of the moved symbol and then placed on its
			// help position.
			Transform newTransform = FCUtils.InstantiateAsChild(_symbolLandAnimators[descriptionNumber].transform, _symbols[descriptionNumber]._symbol.transform);
			newTransform.position = _helpItemPositions[descriptionNumber].position;
			HelperMethods.ChangeLayer(newTransform.gameObject, LayerMask.LayerToName(gameObject.layer));

			UITools.SetSortingLayer(_sortingLayer, newTransform.gameObject);
			SpriteRenderer spriteRender = newTransform.GetComponentInChildren<SpriteRenderer>();
			if(spriteRender != null)
			{
				// The first sprite renderer goes to the same "FSW" layer the spin button uses
				// while the tutorial is shown.
				spriteRender.sortingLayerName = "FSW";
			}

			_runningLandAnimations.Add(newTransform.gameObject);
		}
	}

	// helper method to check whether a reel contains a help symbol. If yes, it returns the array index otherwsie -1
	public static int ContainsHelpSymbol( int reelId)
	{
		// Index i maps a help symbol to REELS_WITH_HELP_SYMBOL[i]; e.g. reel 2 returns 1, reel 1
		// returns -1.
		for ( int i = 0; i < SlotMachine.instance._themeConfig._helpScreenSymbols.Length; i++ ) {
			if (i >= REELS_WITH_HELP_SYMBOL.Length) break;

			if ( REELS_WITH_HELP_SYMBOL[i] == reelId) {
				return i;
			}
		}
		return -1;
	}

	private void AnimationMoveToStartPositions(bool forceBack = false)
	{
		// After one forced restore, later restores are skipped so symbols are not moved a second
		// time.
		if (_forceBack)
			return;
		else if(!forceBack)
		{
			for(int i=0; i<_symbols.Count; i++)
			{
				SymbolEntry mtsirItem = _symbols[i];
				if(mtsirItem._symbol != null && mtsirItem._wasMoved)
				{
					mtsirItem._symbol.RestorePosition(true, 0.25f, LayerMask.LayerToName(mtsirItem._startLayer), "Default");
				}
			}
		}
		else
		{
			// A forced restore places symbols instantly with no tween.
			_forceBack = true;
			for (int i=0; i<_symbols.Count; i++)
			{
				SymbolEntry mtsirItem = _symbols[i];
				if (mtsirItem._symbol != null && mtsirItem._wasMoved)
				{
					mtsirItem._symbol.RestorePosition(false, 0, LayerMask.LayerToName(mtsirItem._startLayer), "Default");
				}
			}
		}
	}

	/*
	 * Description: This method will retrieves the latest state of the symbols, using the existing reel state.
	 */
	private bool Setup()
	{
		_symbols = new List<SymbolEntry>();
		_symbolLandAnimators = new List<SymbolLandAnimator>();
		SymbolLandAnimationContainer container = SlotMachine.instance.GetMechanicsView<SymbolLandAnimationContainer>();
		
		for( int reelId = 0; reelId < ReelManagerView.instance._NumReels; reelId++) {			
			// A reel maps to a help symbol index only if a matching description exists.
			int helpSymbolId = ContainsHelpSymbol(reelId);
			if ( helpSymbolId >= 0 && helpSymbolId < _descriptions.Count ) {
				
				TextBoxProxy description = _descriptions[helpSymbolId];
				ReelSymbol foundSymbol = GetHelpSymbolFromReel(reelId, helpSymbolId);
				
				// An entry is added even when no symbol is found, keeping _symbols aligned with
				// the help positions.
				SymbolEntry symbolEntry = new SymbolEntry { _symbol = foundSymbol };
				_symbols.Add(symbolEntry);
				
				if (foundSymbol != null) {					
					
					// For tall symbols the attached tall object's layer is what gets changed and
					// later restored.
					if(symbolEntry._symbol._AttachedTallSymbol != null)
					{
						symbolEntry._startLayer = symbolEntry._symbol._AttachedTallSymbol.gameObject.layer;
					}
					else
					{
						symbolEntry._startLayer = symbolEntry._symbol.gameObject.layer;
					}
					
					description.gameObject.SetActive(true);
					Color newDescriptionColor = description.color;
					newDescriptionColor.a = 0;
					description.color = newDescriptionColor;

					var symbol = SlotMachine.instance._model._symbolCollectionManagerModel.GetSymbolForSymbolId(symbolEntry._symbol._SymbolValue);
					string hint = symbol._hint;

					//To avoid the empty symbol description, some non obvious wilds depends of the machine. In case of miss is useful.
					if (string.IsNullOrEmpty(hint) && symbolEntry._symbol._SymbolValue == SymbolValue.Hi_Wild)
					{
						string symbolName = symbol._name;
						hint = symbolName.ToUpper() + " substitutes for other symbols!";
						if (!symbolName.ToUpper().Contains("WILD"))
						{
							hint = "WILD " + hint;
						}
					}

					description.text = hint;

					if(container != null)
					{
						SymbolLandAnimator landAnim = null;
						for (int i=0, n=container._animations.Count; i<n; i++)
						{
							SymbolLandAnimation.AnimationEntry animEntry = container._animations[i];
							if (animEntry._symbolValue == foundSymbol._SymbolValue && !animEntry._ignoreForMachineSymbolTutorial)
							{
								landAnim = animEntry._animation;
								break;
							}
						}
						// An entry is added even when no animation matches, so indices stay
						// aligned with the descriptions.
						_symbolLandAnimators.Add(landAnim);	
					}
				}
				else
				{
					description.gameObject.SetActive(false);
				}
			}
		}

		// Counts entries, including ones whose symbol was not found.
		bool allSymbolsAreSet = _symbols.Count == SlotMachine.instance._themeConfig._helpScreenSymbols.Length;

		if (!allSymbolsAreSet)
		{
			List<SymbolValue> symbolsFound = new List<SymbolValue>();
			
			for (int i=0, n=_symbols.Count; i<n; i++)
			{
				// Entries added without a symbol are skipped.
				if (_symbols[i]._symbol != null)
					symbolsFound.Add(_symbols[i]._symbol._SymbolValue);
			}

			IEnumerable<SymbolValue> symbolsNotFound = SlotMachine.instance._themeConfig._helpScreenSymbols.Except<SymbolValue>(symbolsFound);//HELP SCREEN SYMBOLS
			
			List<string> missingSymbols = new List<string>();
			//For some reason, its crashing if its not foreach (in Xcode)
			foreach(SymbolValue missingSymbol in symbolsNotFound)
			{
				missingSymbols.Add(missingSymbol.ToString());
			}

			if(!GameSettings.instance._isSegaOrAtlanta)
			{
				string error = "MachineSymbolTutorial: did not find all symbols! " + String.Join(", ", missingSymbols.ToArray());

				ZENLANIX.Debug.LogError(error);
			}
		}

		// More symbols than descriptions would leave ShowDescription unable to index some symbols.
		if (_symbols.Count > _descriptions.Count)
		{
			string error = string.Format("MachineSymbolTutorial: More symbols than description texts! Symbols: {0}, Descriptions: {1}.", _symbols.Count, _descriptions.Count);
			ZENLANIX.Debug.LogError (error);
		}
		
		return allSymbolsAreSet;
	}
	
	private void AnimationMoveToHelpPositions()
	{
		for(int i=0; i<_symbols.Count; i++)
		{
			_symbols[i]._wasMoved = true;
			// Symbol i goes to help position i, so the positions list needs at least as many
			// entries as _symbols.
			MoveToHelpPosition(_symbols[i]._symbol, _helpItemPositions[i]);
		}
	}

	private void MoveToHelpPosition(ReelSymbol symbol, Transform helpPosition) {

		Vector3 moveTo = helpPosition.position;

		// tall symbols have their own position( it should be from the topmost position )
		if (symbol != null && symbol._AttachedTallSymbol != null && symbol._TallSymbolHeight != 1)
			moveTo = new Vector3(moveTo.x, symbol.transform.position.y, moveTo.z);

		MoveToHelpPosition(symbol, moveTo);
	}
		
	private void MoveToHelpPosition(ReelSymbol symbol, Vector3 position)
	{
		if (symbol == null)
			return;

		// The title appears after the first symbol finishes moving; later moves see _titleShown
		// and skip it.
		symbol.MoveToPosition(position.z, position, 0.5f, () => { 
			if(!_titleShown)
				ShowTitle();
		});

		if (symbol._AttachedTallSymbol != null)
		{
			UITools.SetSortingLayer(_sortingLayer, symbol._AttachedTallSymbol.gameObject);
			HelperMethods.ChangeLayer(symbol._AttachedTallSymbol.gameObject, LayerMask.LayerToName(gameObject.layer));
		}
		else
		{
			UITools.SetSortingLayer(_sortingLayer, symbol.gameObject);
			HelperMethods.ChangeLayer(symbol.gameObject, LayerMask.LayerToName(gameObject.layer));
		}
	}
	
	public void SetupButtons()
	{		
		UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
		if( ui._spinButtonCanvas != null ) {
			ui._spinButtonCanvas.overrideSorting = true;
			ui._spinButtonCanvas.sortingLayerName = "FSW";
			// The spin button is drawn above the tutorial so the player can spin from it.
			ui._spinButtonCanvas.sortingOrder = 150;
		}
	}
	
	public void RevertButtons()
	{
		
		UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
		if( ui._spinButtonCanvas != null ) {
			ui._spinButtonCanvas.overrideSorting = true;
			ui._spinButtonCanvas.sortingLayerName = "Default";
			ui._spinButtonCanvas.sortingOrder = ui._spinButtonSortingOrder;
		}
	}

	// helper to get the help symbol from reel
	private ReelSymbol GetHelpSymbolFromReel( int reelId, int helpSymbolId) {
		if (ReelManagerView.instance == null)
			return null;

		ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(reelId);
		if (symbols == null)
			return null;
		
		for( int i = 0; i < symbols.Length; i++) {
			if (symbols[i] == null)
				continue;

			SymbolValue helpSymbol = SymbolValue.None;
			if (SlotMachine.instance != null && SlotMachine.instance._themeConfig != null)
			{
				if(helpSymbolId >= 0 && helpSymbolId < SlotMachine.instance._themeConfig._helpScreenSymbols.Length)
				{
					helpSymbol = SlotMachine.instance._themeConfig._helpScreenSymbols[helpSymbolId];
				}
			}
			if ( symbols[i]._SymbolValue == helpSymbol ) {		
				// For tall symbols, just return the Major Symbol
				if ( symbols[i]._AttachedTallSymbol == null && symbols[i]._TallPos >= 0 )
					continue;
				else
					return symbols[i];
			}
		}
		return null;
	}

	protected override bool Advance()
	{
		if (_disallowBackButtonClose)
		{
			// Returning true consumes the back button so the window stays open.
			return true;
		}
		else
		{
			return base.Advance();
		}
	}

	public class SymbolEntry
	{
		public ReelSymbol _symbol;
		public int _startLayer;
		public bool _wasMoved;
	}
}
