/*
 * Builds and runs a paged pay table window for the current slot machine. When the window is shown,
 * a coroutine sorts the theme's visible symbols into buckets: multi-symbol pages, group payouts,
 * expanding, whole-screen, tall, high, mid and low. It then creates prefab pages for each bucket
 * in a fixed order, yielding a frame after every step that produced pages. Every page is appended
 * to _pages, and its index there is the page number used by the pager bullets, the back and
 * forward buttons, swipes and the scroll snap. A request for a page by layout made before setup is
 * stored and replayed once all pages exist. Hiding the window re-enables the reels and off-screen
 * animations that showing it disabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;
public class Paytable : WindowV2
{
	/// <summary>
	/// When true, Wild, Bonus and Scatter each get a described page from CreateSpecialSymbolsPages;
	/// when false, the high bucket is paged in a grid like mid and low symbols.
	/// </summary>
	public bool _oneSpecialSymbolPerPage = true;
	/// <summary>
	/// Chunk size for CreatePaylinesPages; for example, 50 paylines at 30 per page give pages of 30
	/// and 20.
	/// </summary>
	public int _maxNumberOfPaylinesPerPage = 30;
	/// <summary>
	/// Chunk size used by CreateTallSymbolsPages.
	/// </summary>
	public int _tallSymbolsPerPage = 2;
	/// <summary>
	/// Default chunk size for CreateSymbolsPages; any symbol hint with a positive _symbolsPerPage
	/// overrides it for that whole list.
	/// </summary>
	public int _symbolsPerPage = 6;
	/// <summary>
	/// Template for the ways-to-pay page; FormatWaysToPayText replaces the %MIN_BET%,
	/// %PAYLINES_LITERAL%, %SPECIAL% and %BASEBET% tokens.
	/// </summary>
	[Multiline]
	public string _waysToPayText = "Playing ways to pay machine.";
	/// <summary>
	/// Format pattern whose {0} receives 243 or 1024, depending on the reel configuration.
	/// </summary>
	public string _waysToPayCaption = "{0} WAYS TO WIN";
	/// <summary>
	/// Fallback header used by SetCaption and SetSymbolsCaption whenever a caption is empty.
	/// </summary>
	public string _defaultCaptionText = "PAY TABLE";
	/// <summary>
	/// When set, the reels holder is deactivated after the pages load and reactivated in
	/// OnAfterHide.
	/// </summary>
	public bool _hideReelsAfterShow = true;
	/// <summary>
	/// Pages in creation order; an index into this list is the page number everywhere in this
	/// class.
	/// </summary>
	private List<PaytablePage> _pages = new List<PaytablePage>();
	/// <summary>
	/// Starts at -1 so the first SyncShowPage call never returns early.
	/// </summary>
	private int _currentPage = -1;
	/// <summary>
	/// Searched by _layout in CreatePage, where the first prefab with a matching layout is used.
	/// </summary>
	public PaytablePage[]
		_pagePrefabs;
	public PaytableSymbol
		_symbolPrefab;
	public PaytablePayline
		_paylinePrefab;
	public Transform
		_backButton;
	public Transform
		_forwardButton;
	public SwipeListener
		_swipeListener;
	public Pager
		_pager;
	public Canvas
		_canvas;
	public RectTransform
		_panelMain;
	public Transform
		_rootPages;
	public TextBoxProxy
		_caption;
	public TextBoxProxy
		_captionDetails;
	public bool
		_themeStart;
	/// <summary>
	/// Page shown after setup when there is no scroll snap; it stays 0 unless SetPageToLayout finds
	/// a page.
	/// </summary>
	private int _startPage;
	/// <summary>
	/// Holds a SetPageToLayout call made before setup finished; it is invoked once at the end of
	/// LoadPagesCor.
	/// </summary>
	private Action _setStartPage;
	/// <summary>
	/// Becomes true only after all pages and pager bullets exist, and gates SetPageToLayout.
	/// </summary>
	private bool _isSetup = false;
	public SlotMachine
		_slotMachine
	{
		get;
		private set;
	}
	/// <summary>
	/// Assigned in OnBeforeShow, so it refers to the most recently shown pay table.
	/// </summary>
	public static Paytable
		instance;
	/// <summary>
	/// Raised by CreatePage, so the coroutine yields a frame only after steps that actually created
	/// pages; it is cleared after each yield.
	/// </summary>
	private bool
		_pageCreated;

	#region SwipeThroughPages
	/// <summary>
	/// When present, paging is driven by the scroll snap and Update keeps only neighbouring pages
	/// active; it is enabled only at the very end of LoadPagesCor.
	/// </summary>
	public UnityEngine.UI.Extensions.HorizontalScrollSnap
		_scrollSnap;

	/// <summary>
	/// Without a swipe listener, only the buttons change pages.
	/// </summary>
	public void Start()
	{
		if (_swipeListener == null) return;
		_swipeListener.OnSwipe += OnSwipe;
	}
	#endregion
	#region Show/Hide
	/// <summary>
	/// Caches the machine instance that every page builder reads and points the canvas at the UI
	/// camera; a missing machine is only logged.
	/// </summary>
	protected override void OnBeforeShow()
	{
		instance = this;
		_slotMachine = SlotMachine.instance;
		if (_canvas != null)
		{
			_canvas.worldCamera = CameraLocator.instance._ui;
		}
		if (_slotMachine == null)
		{
			FC.Debug.LogError("SlotMachine is null.");
			return;
		}
	}
	/// <summary>
	/// Page creation runs in a coroutine so it can be spread over several frames after the window
	/// is visible.
	/// </summary>
	protected override void OnAfterShow()
	{
		StartCoroutine(LoadPagesCor());
	}
	private IEnumerator
		LoadPagesCor()
	{
		List<Symbol> symbols = new List<Symbol>(_slotMachine._themeConfig.GetSymbols(true));
		List<PayoutTable.Entry> groups = _slotMachine._spinResolver._payoutTable.GetGroupPayouts();
		var wholeScreenSymbols = new List<Symbol>();
		var tallSymbols = new List<Symbol>();
		var expandingSymbols = new List<Symbol>();
		var highSymbols = new List<Symbol>();
		var midSymbols = new List<Symbol>();
		var lowSymbols = new List<Symbol>();
		var multiSymbolPageSymbols = new List<List<Symbol>>();
		// One list per configured multi-symbol page, index-aligned with _multiSymbolPages so
		// CreateMultiSymbolsWithDescPages can pair them by index.
		if (_slotMachine._themeConfig._useMultiSymbolsPageWithDescLayout)
		{
			for (int i = 0, n = _slotMachine._themeConfig._multiSymbolPages.Length; i < n; i++)
			{
				multiSymbolPageSymbols.Add(new List<Symbol>());
			}
		}

		foreach (var s in symbols)
		{
			// Hidden symbols get no page at all, not even on the special-symbol pages.
			if (s._paytableHints._hidden)
				continue;
			// Once a symbol is marked as added, it is kept out of the tall and value buckets
			// below.
			bool added = false;
			if (_slotMachine._themeConfig._useMultiSymbolsPageWithDescLayout)
			{
				for (int i = 0, n = _slotMachine._themeConfig._multiSymbolPages.Length; i < n; i++)
				{
					var mPage = _slotMachine._themeConfig._multiSymbolPages[i];
					var symbolsForPage = mPage._symbolsForMultiSymbolPage;
					// A symbol listed on a multi-symbol page is claimed by it, unless that page
					// sets _addToNormalPages, in which case it also reaches the normal buckets;
					// the break leaves only the inner loop, so one symbol can join several such
					// pages.
					for (int j = 0, m = symbolsForPage.Length; j < m; j++)
					{
						if (s._value == symbolsForPage[j])
						{
							multiSymbolPageSymbols[i].Add(s);
							if (!mPage._addToNormalPages)
							{
								added = true;
								break;
							}
						}
					}
				}
			}

			// An unclaimed symbol that belongs to any group payout is left to CreateGroupsPages
			// and gets no bucket here.
			var symbolInGroup = false;
			if (!added)
			{
				foreach (var g in groups)
				{
					if (g._source._symbols.Contains(s._value))
					{
						symbolInGroup = true;
						break;
					}
				}
			}

			if (symbolInGroup) continue;

			// The expanding test does not check added, so a symbol already claimed by a
			// multi-symbol page still gets an expanding page.
			if (s._paytableHints._isExpandingSymbol)
			{
				expandingSymbols.Add(s);
				added = true;
			}
			else if (s._paytableHints._wholeScreen && !added)
			{
				wholeScreenSymbols.Add(s);
				// With _duplicateInAllList, a whole-screen symbol also falls through to the tall
				// or value bucket below.
				if(s._paytableHints._duplicateInAllList)
				{
					added = false;
				}
				else
				{
					added = true;
				}
			}

			if (added) continue;
			// Bucketing relies on SymbolValue ordering. Tall symbols come first. Values up to Low7
			// go to low unless hinted mid, values up to Mid7 go to mid unless hinted low, and
			// anything above goes to high.
			if (s._paytableHints._isTallSymbol)
				tallSymbols.Add(s);
			else if (s._value <= SymbolValue.Low7)
			{
				if (s._paytableHints._isMidSymbol)
					midSymbols.Add(s);
				else
					lowSymbols.Add(s);
			}
			else if (s._value <= SymbolValue.Mid7)
			{
				if (s._paytableHints._isLowSymbol)
					lowSymbols.Add(s);
				else
					midSymbols.Add(s);
			}
			else
				highSymbols.Add(s);
		}

		// SymbolSort puts higher SymbolValue first.
		wholeScreenSymbols.Sort(SymbolSort);
		tallSymbols.Sort(SymbolSort);
		highSymbols.Sort(SymbolSort);
		midSymbols.Sort(SymbolSort);
		lowSymbols.Sort(SymbolSort);

		// Unity treats a yielded value that is not a known instruction as a wait of one frame;
		// every later yield 1 works the same way.
		yield return 1; // make sure that all symbols spawned already

		// if theme haven't explicitly defined the order show high symbols in a specific order
		// hi_wild->hi_scatter->hi_bonus
		var hiDesiredOrder = new List<SymbolValue>()
		{
			SymbolValue.Hi_Wild,SymbolValue.Hi_Scatter,SymbolValue.Hi_Bonus
		};
		// A theme-defined order replaces the default list entirely rather than extending it.
		if (_slotMachine._model._themeConfig._paytableInfo._highSymbolsOrder != null)
		{
			hiDesiredOrder = _slotMachine._model._themeConfig._paytableInfo._highSymbolsOrder;
		}

		// Whole-screen symbols are reordered only when _isSegaOrAtlanta is set; otherwise the
		// empty list leaves them in descending value order.
		var wholeDesiredOrder = new List<SymbolValue>();
		if (GameSettings.instance._isSegaOrAtlanta)
		{
			// if theme haven't explicitly defined the order show high symbols in a specific order
			// hi_wild->hi_scatter->hi_bonus
			wholeDesiredOrder = new List<SymbolValue>()
			{
				SymbolValue.Hi_Wild,SymbolValue.Hi_Scatter,SymbolValue.Hi_Bonus
			};
			if (_slotMachine._model._themeConfig._paytableInfo._wholePageSymbolsOrder != null)
			{
				wholeDesiredOrder = _slotMachine._model._themeConfig._paytableInfo._wholePageSymbolsOrder;
			}
		}

		// Example: a high list holding Hi_Bonus, Hi_Wild and Hi_Scatter in any order ends up as
		// Wild, Scatter, Bonus, ahead of the other high symbols.
		SymbolSortDesired(ref highSymbols, hiDesiredOrder);
		SymbolSortDesired(ref wholeScreenSymbols, wholeDesiredOrder);

		// This first pass creates theme pages not flagged _orderBeforeGroupPages; any _singlePage
		// entry among them stops every generated page except the tournament page.
		bool skipOtherPages = false;
		CreateThemeSpecificPages(ref skipOtherPages);
		if (_pageCreated)
		{
			yield return 1;
			_pageCreated = false;
		}

		// The order of these steps fixes the page numbers. With _isSegaOrAtlanta set, tall pages
		// follow whole-screen pages and multi-symbol pages come before groups; otherwise tall
		// pages come first and multi-symbol pages follow the low symbols.
		if (!skipOtherPages)
		{
			if (!_oneSpecialSymbolPerPage)
			{
				CreateSymbolsPages(highSymbols);
				if (_pageCreated)
				{
					yield return 1;
					_pageCreated = false;
				}
			}

			if (_oneSpecialSymbolPerPage)
			{
				// This receives the full symbol list rather than a bucket, and
				// CreateSpecialSymbolsPages picks out Wild, Bonus and Scatter itself.
				CreateSpecialSymbolsPages(symbols);
				if (_pageCreated)
				{
					yield return 1;
					_pageCreated = false;
				}
			}

			if (!GameSettings.instance._isSegaOrAtlanta)
			{
				CreateTallSymbolsPages(tallSymbols);
				if (_pageCreated)
				{
					yield return 1;
					_pageCreated = false;
				}
			}

			CreateWholeScreenSymbolsPages(wholeScreenSymbols);
			if (_pageCreated)
			{
				yield return 1;
				_pageCreated = false;
			}

			if (GameSettings.instance._isSegaOrAtlanta)
			{
				CreateTallSymbolsPages(tallSymbols);
				if (_pageCreated)
				{
					yield return 1;
					_pageCreated = false;
				}
			}

			CreateExpandingSymbolsPages(expandingSymbols);
			if (_pageCreated)
			{
				yield return 1;
				_pageCreated = false;
			}
			if (GameSettings.instance._isSegaOrAtlanta)
			{
				CreateMultiSymbolsWithDescPages(multiSymbolPageSymbols, _slotMachine._themeConfig._multiSymbolPages);
				if (_pageCreated)
				{
					yield return 1;
					_pageCreated = false;
				}
			}
			// Second pass: theme pages flagged _orderBeforeGroupPages are placed just before the
			// group pages.
			CreateThemeSpecificPages(ref skipOtherPages, true);
			if (_pageCreated)
			{
				yield return 1;
				_pageCreated = false;
			}

			CreateGroupsPages(groups);
			if (_pageCreated)
			{
				yield return 1;
				_pageCreated = false;
			}

			CreateSymbolsPages(midSymbols);
			if (_pageCreated)
			{
				yield return 1;
				_pageCreated = false;
			}

			CreateSymbolsPages(lowSymbols);
			if (_pageCreated)
			{
				yield return 1;
				_pageCreated = false;
			}
			if (!GameSettings.instance._isSegaOrAtlanta)
			{
				CreateMultiSymbolsWithDescPages(multiSymbolPageSymbols, _slotMachine._themeConfig._multiSymbolPages);
				if (_pageCreated)
				{
					yield return 1;
					_pageCreated = false;
				}
			}
			CreatePaylinesPages();
			if (_pageCreated)
			{
				yield return 1;
				_pageCreated = false;
			}
		}

		// The tournament page is added even when skipOtherPages is set, and the yield is
		// unconditional because CreateTournamentPage always creates a page.
		if (TournamentDataManager.instance.TournamentActive())
		{
			CreateTournamentPage();
			yield return 1;
			_pageCreated = false;
		}

		// Bullets are added only after every page exists, so bullet i matches _pages[i].
		if (_pager != null)
		{
			for (int i = 0; i < _pages.Count; i++)
			{
				_pager.AddBullet();
			}
		}

		// This must be set before _setStartPage runs; otherwise the replayed SetPageToLayout would
		// just store itself again.
		_isSetup = true;
		if (_setStartPage != null)
		{
			_setStartPage();
		}

		// With a scroll snap, Update handles visibility; otherwise _startPage is shown, and if the
		// replayed request already showed it, SyncShowPage returns early.
		if (_scrollSnap == null)
		{
			SyncShowPage(_startPage);
		}
		if (_pager != null)
		{
			CanvasGroup cg = _pager.GetComponent<CanvasGroup>();
			if (cg != null)
			{
				// Fades the pager's CanvasGroup to full opacity over 0.3 seconds using DOTween.
				cg.DOFade(1.0f, 0.3f);
			}
		}

		if (_hideReelsAfterShow && _slotMachine._reelsHolder != null)
		{
			_slotMachine._reelsHolder.gameObject.SetActive(false);
		}

		// The off-screen animation root stays off while the pay table is open and is restored in
		// OnAfterHide.
		OffScreenCameras.instance._animationsRoot.gameObject.SetActive(false);
		if (_scrollSnap != null)
		{
			_scrollSnap.enabled = true;
		}
	}

	/// <summary>
	/// Reverses the visibility changes made at the end of LoadPagesCor and notifies the UI manager.
	/// </summary>
	protected override void OnAfterHide()
	{
		if (_hideReelsAfterShow && _slotMachine._reelsHolder != null)
		{
			_slotMachine._reelsHolder.gameObject.SetActive(true);
		}

		OffScreenCameras.instance._animationsRoot.gameObject.SetActive(true);
		UiManager.instance.PaytableClosed();
	}
	#endregion

	/// <summary>
	/// Each frame with an enabled scroll snap, only the current page and its neighbours stay
	/// active. For example, with 5 pages on screen 0, next is 1 and prev clamps to 0, so only pages
	/// 0 and 1 are active.
	/// </summary>
	void Update()
	{
		if (_scrollSnap != null && _scrollSnap.enabled)
		{
			int currScreen = _scrollSnap.CurrentScreen();
			int next = Mathf.Clamp(currScreen + 1, 0, _pages.Count - 1);
			int prev = Mathf.Clamp(currScreen - 1, 0, _pages.Count - 1);

			for (int i = 0; i < _pages.Count; i++)
			{
				if (i == currScreen || i == next || i == prev)
				{
					_pages[i]._page.SetActive(true);
				}
				else
				{
					_pages[i]._page.SetActive(false);
				}
			}
		}
	}

	#region CreatePages
	/// <summary>
	/// Called twice, with beforeGroups false and then true, so each theme page is created in
	/// exactly one pass. The layout is GenericPage when _pageInfo is set and CustomPage otherwise.
	/// skipOtherPages is only ever raised here, never cleared.
	/// </summary>
	private void CreateThemeSpecificPages(ref bool skipOtherPages, bool beforeGroups = false)
	{
		var pages = _slotMachine._themeConfig._paytablePages;
		if (pages == null || pages.Length == 0)
			return;

		foreach (var p in pages)
		{
			if (p._orderBeforeGroupPages != beforeGroups) continue;

			if (p._singlePage)
				skipOtherPages = true;
			var page = CreatePage(p._pageInfo != null
				? PaytablePage.Layout.GenericPage
				: PaytablePage.Layout.CustomPage);
			page.SetData(this, p);
			page.SetCaption(p._captionText, p._detailsText);
		}
	}

	/// <summary>
	/// Pairs configs[i] with multiSymbolPageSymbols[i] and creates one page per config, even when
	/// its symbol list is empty. With _showGroupPayouts, the last group whose name matches
	/// _groupName is attached; otherwise group stays null.
	/// </summary>
	private void CreateMultiSymbolsWithDescPages(List<List<Symbol>> multiSymbolPageSymbols, MultiSymbolPaytablePageConfig[] configs)
	{
		if (configs == null || multiSymbolPageSymbols == null || multiSymbolPageSymbols.Count == 0)
			return;

		for (int i = 0, n = configs.Length; i < n; i++)
		{
			PayoutTable.Entry group = null;
			if (configs[i]._showGroupPayouts)
			{
				var groups = _slotMachine._spinResolver._payoutTable.GetGroupPayouts();
				for (int j = 0, m = groups.Count; j < m; j++)
				{
					if (groups[j]._source._name == configs[i]._groupName)
					{
						group = groups[j];
					}
				}
			}
			var page = CreatePage(PaytablePage.Layout.MultipleSymbolsWithDescription);
			page.SetData(this, multiSymbolPageSymbols[i], _symbolPrefab, configs[i], group);
			page.SetCaption(configs[i]._paytableInfoForMultiSymbolPage._caption, string.Empty);
		}
	}

	/// <summary>
	/// Chunks symbols into pages. For example, 8 symbols at 6 per page give a page of 6 at i = 5
	/// and a page of 2 at i = 7. When several hints give _symbolsPerPage, the last positive one
	/// wins.
	/// </summary>
	private void CreateSymbolsPages(List<Symbol> symbols)
	{
		if (symbols.Count == 0) return;
		int symbolsPerPage = _symbolsPerPage;
		foreach (var s in symbols)
		{
			if (s._paytableHints._symbolsPerPage > 0)
			{
				symbolsPerPage = s._paytableHints._symbolsPerPage;
			}
		}

		var page = new List<Symbol>();
		for (int i = 0; i < symbols.Count; i++)
		{
			page.Add(symbols[i]);
			if ((i + 1) % symbolsPerPage == 0 || (i == symbols.Count - 1)) // no more symbols left
			{
				if (page.Count == 0) continue;
				var newPage = CreatePage(PaytablePage.Layout.Symbols);
				newPage.SetData(this, page, _symbolPrefab);
				string caption = string.Empty;
				// Each page's caption is the last non-empty hint caption among its symbols; with
				// none, SetSymbolsCaption falls back to the default caption.
				foreach (var s in page)
				{
					if (!string.IsNullOrEmpty(s._paytableHints._caption))
					{
						caption = s._paytableHints._caption;
					}
				}
				SetSymbolsCaption(newPage, caption);
				page.Clear();
			}
		}
	}

	/// <summary>
	/// An empty list creates no pages. The TallSymbols layout is used only when the theme's tall
	/// symbol height is above 2; otherwise the plain Symbols layout is used.
	/// </summary>
	private void CreateTallSymbolsPages(List<Symbol> symbols)
	{
		var page = new List<Symbol>();
		for (int i = 0; i < symbols.Count; i++)
		{
			page.Add(symbols[i]);
			if ((i + 1) % _tallSymbolsPerPage == 0 || (i == symbols.Count - 1)) // no more symbols left
			{
				if (page.Count == 0) continue;
				var newPage = CreatePage(_slotMachine._themeConfig._tallSymbolHeight > 2
					? PaytablePage.Layout.TallSymbols
					: PaytablePage.Layout.Symbols);
				newPage.SetData(this, page, _symbolPrefab);
				SetSymbolsCaption(newPage);
				page.Clear();
			}
		}
	}

	/// <summary>
	/// Creates one page per group payout, skipping null entries and groups named by any
	/// multi-symbol page, because that page already shows them. Groups with more than three found
	/// symbols use the horizontal layout.
	/// </summary>
	private void CreateGroupsPages(List<PayoutTable.Entry> groups)
	{
		var symbolsWithPageOfTheirOwn = new List<string>();
		if (_slotMachine._themeConfig._multiSymbolPages != null && _slotMachine._themeConfig._multiSymbolPages.Length > 0)
		{
			for (int i = 0, n = _slotMachine._themeConfig._multiSymbolPages.Length; i < n; i++)
			{
				if (_slotMachine._themeConfig._multiSymbolPages[i]._groupName.IsNotEmpty())
					symbolsWithPageOfTheirOwn.Add(_slotMachine._themeConfig._multiSymbolPages[i]._groupName);
			}
		}

		for (int i = 0; i < groups.Count; i++)
		{
			PayoutTable.Entry entry = groups[i];
			if (entry == null) continue;
			if (symbolsWithPageOfTheirOwn.Count > 0 && symbolsWithPageOfTheirOwn.Contains(entry._source._name))
				continue;

			// Symbols are looked up by value in the model's symbol collection; values with no
			// match are dropped, and the first match for each value is used.
			List<Symbol> groupSymbols = new List<Symbol>();
			foreach (var sv in entry._source._symbols)
			{
				foreach (var symbol in _slotMachine._model._symbolCollectionManagerModel._symbols)
				{
					if (symbol._value == sv)
					{
						groupSymbols.Insert(0, symbol); //reserve the order so that group symbols are added in the over way they are shown in "all payouts"
						break;
					}
				}
			}

			PaytablePage page;
			if (groupSymbols.Count > 3)
				page = CreatePage(PaytablePage.Layout.GroupSymbolsHorizontal);
			else
				page = CreatePage(PaytablePage.Layout.GroupSymbols);
			page.SetData(this, groupSymbols, _symbolPrefab, entry);
			SetSymbolsCaption(page);
		}
	}

	/// <summary>
	/// Always creates exactly one page, choosing progressive or regular tournament texts and
	/// layout.
	/// </summary>
	private void CreateTournamentPage()
	{
		string
			caption,
			details;
		PaytablePage.Layout
			layout = PaytablePage.Layout.None;

		if (TournamentDataManager.instance.ProgressiveTournamentActive())
		{
			caption = "Progressive Jackpot";
			details = "Massive JACKPOT! Bet BIG to Win!";
			layout = PaytablePage.Layout.ProgressiveTournament;
		}
		else
		{
			caption = "TOURNAMENT BONUS!";
			details = "Bet BIG for a chance to win extra BONUS coins and BONUS experience!";
			layout = PaytablePage.Layout.Tournament;
		}
		var page = CreatePage(layout);
		page.SetData(this);
		page.SetCaption(caption, details);
	}

	/// <summary>
	/// Builds details such as "This game plays 25 lines." with an optional bet sentence appended.
	/// The count comes from GetNumPaylines, while the choice between line and lines depends on the
	/// resolver's _numPayLines; ways mode always says ways.
	/// </summary>
	private void SetSymbolsCaption(PaytablePage page, string caption = "")
	{
		int numPaylines = _slotMachine._themeConfig.GetNumPaylines();
		string wayString = "ways";
		if (!_slotMachine._themeConfig._use1024Paylines)
		{
			wayString = _slotMachine._spinResolver._numPayLines == 1
				? "line"
				: "lines";
		}
		string paytableBet = string.Empty;
		if (_slotMachine._themeConfig._usePaytableBet)
		{
			paytableBet = string.Format(" Pays are based on a bet of {0}.", _slotMachine._themeConfig._paytableBet);
		}
		string details = string.Format("This game plays {0} {1}.{2}", numPaylines, wayString, paytableBet);

		page.SetCaption(caption == string.Empty
			? _defaultCaptionText
			: caption, details);
	}

	/// <summary>
	/// Creates one page per expanding symbol; a symbol's own _captionDetails overrides the default
	/// expand text.
	/// </summary>
	private void CreateExpandingSymbolsPages(List<Symbol> symbols)
	{
		for (int i = 0; i < symbols.Count; i++)
		{
			var page = CreatePage(PaytablePage.Layout.ExpandingSymbol);
			var symbol = symbols[i];
			page.SetData(this, symbol, _symbolPrefab);
			page.SetCaption(GetSymbolCaption(symbol), GetSymbolCaptionDetails(symbol, "Chance to EXPAND making its entire reel WILD!"));
		}
	}

	/// <summary>
	/// Creates one page for the primary hints plus one per additional hint set. The layout for
	/// every copy is chosen from the primary hints.
	/// </summary>
	private void CreateWholeScreenSymbolsPages(List<Symbol> symbols)
	{
		foreach (var symbol in symbols)
		{
			var hintCopies = new List<Symbol.PaytableHints>();
			hintCopies.Add(symbol._paytableHints);
			if (symbol._additionalPaytableHints != null && symbol._additionalPaytableHints.Length > 0)
				hintCopies.AddRange(symbol._additionalPaytableHints);

			foreach (var hints in hintCopies)
			{
				var layout = PaytablePage.Layout.None;
				if (symbol._paytableHints._isTallSymbol)
				{
					layout = PaytablePage.Layout.TallSymbolWithDescription;
				}
				else if (symbol._paytableHints._useHorizontalWholePage)
				{
					layout = PaytablePage.Layout.SymbolWithDescriptionHorizontal;
				}
				else
				{
					layout = PaytablePage.Layout.SymbolWithDescription;
				}
				var page = CreatePage(layout);
				page.SetData(this, symbol, _symbolPrefab, hints);
				page.SetCaption(GetSymbolCaption(symbol), GetSymbolCaptionDetails(symbol));
			}
		}
	}

	/// <summary>
	/// Creates pages only for Hi_Wild, Hi_Bonus and Hi_Scatter, in the order of the incoming list
	/// rather than the desired high order. Expanding and hidden symbols are skipped.
	/// </summary>
	private void CreateSpecialSymbolsPages(List<Symbol> symbols)
	{
		foreach (var symbol in symbols)
		{
			if (symbol._paytableHints._hidden)
				continue;

			Symbol specialSymbol = null;
			if (symbol._paytableHints._isExpandingSymbol)
				continue;

			switch (symbol._value)
			{
				case SymbolValue.Hi_Wild:
					specialSymbol = symbol;
					break;
				case SymbolValue.Hi_Bonus:
					specialSymbol = symbol;
					break;
				case SymbolValue.Hi_Scatter:
					specialSymbol = symbol;
					break;
			}

			if (specialSymbol != null)
			{
				var hintCopies = new List<Symbol.PaytableHints>();
				hintCopies.Add(symbol._paytableHints);
				if (symbol._additionalPaytableHints != null && symbol._additionalPaytableHints.Length > 0)
					hintCopies.AddRange(symbol._additionalPaytableHints);

				foreach (var hints in hintCopies)
				{
					bool isTall = specialSymbol._paytableHints._isTallSymbol;
					var page = CreatePage(isTall
						? PaytablePage.Layout.TallSymbolWithDescription
						: PaytablePage.Layout.SymbolWithDescription);
					// Tall pages use the SetData overload without hints, so every hint copy of a
					// tall symbol receives the same data.
					if (isTall)
						page.SetData(this, symbol, _symbolPrefab);
					else
						page.SetData(this, symbol, _symbolPrefab, hints);
					page.SetCaption(GetSymbolCaption(symbol), GetSymbolCaptionDetails(symbol));

				}
			}
		}
	}

	/// <summary>
	/// In ways mode, a single page is created and its caption doubles as the details text.
	/// Otherwise paylines are chunked and each page's start index is i / max * max; for example,
	/// with max 30 and i = 49 the page starts at 30. Every page shows the total payline count.
	/// </summary>
	private void CreatePaylinesPages()
	{
		if (_slotMachine._themeConfig._use1024Paylines)
		{
			var page = CreatePage(PaytablePage.Layout.Paylines1024);
			page.SetData(this, FormatWaysToPayText(_waysToPayText));
			int numPaylines = _slotMachine._themeConfig._reelConfigId == ReelsConfig.ReelsConfiguration.Config3x5 ? 243 : 1024;
			string caption = string.Format(_waysToPayCaption, numPaylines);
			page.SetCaption(caption, caption);
		}
		else
		{
			var fewPaylines = new List<int[]>();
			var allPaylines = SlotMachine.instance._spinResolver._payLines;
			int numPaylines = allPaylines.Count;
			for (int i = 0; i < numPaylines; i++)
			{
				int[] payline = allPaylines[i];
				fewPaylines.Add(payline);
				if ((i + 1) % _maxNumberOfPaylinesPerPage == 0 || (i == numPaylines - 1)) // no more paylines left
				{
					var page = CreatePage(PaytablePage.Layout.Paylines);
					page.SetData(this,
						fewPaylines,
						i / _maxNumberOfPaylinesPerPage * _maxNumberOfPaylinesPerPage,
						_slotMachine._themeConfig._reelConfigId,
						_paylinePrefab);
					string details = "All pays left to right";
					var sm = SlotMachine.instance._model;
					// When a scatter payout mechanic exists, the details name the first Hi_Scatter
					// symbol found in the model.
					if (sm.CustomMechanicsExists<CustomScatterPayout>())
					{
						var scatter = sm.GetCustomMechanics<CustomScatterPayout>();
						var scatterSymbol = new List<Symbol>(_slotMachine._model._symbolCollectionManagerModel._symbols)
							.Where(s => s._value == SymbolValue.Hi_Scatter)
							.ToArray();
						if (scatterSymbol != null && scatterSymbol.Length > 0)
						{ details += " except " + scatterSymbol[0]._name.ToUpper() + " which pays ANY"; };
					}
					page.SetCaption(string.Format("{0} PAY LINES", numPaylines), details);
					fewPaylines.Clear();
				}
			}
		}
	}
	#endregion

	#region helpers

	/// <summary>
	/// A non-empty hint caption always wins; otherwise the caption is derived from the symbol
	/// value.
	/// </summary>
	private string GetSymbolCaption(Symbol symbol)
	{
		if (symbol._paytableHints._caption != string.Empty)
			return symbol._paytableHints._caption;

		switch (symbol._value)
		{
			case SymbolValue.Hi_Bonus:
				return GetBonusGameName().ToUpper() + " BONUS";
			case SymbolValue.Hi_Scatter:
				return "FREE SPINS";
			case SymbolValue.Hi_Wild:
				// Example: a symbol named "Wild" gives "WILD SYMBOL", while a symbol named "Joker"
				// gives "WILD JOKER".
				if (symbol._name.ToUpper() == "WILD")
					return (symbol._name + " symbol").ToUpper();
				else
					return "WILD " + symbol._name.ToUpper();
			default:
				return (symbol._name + " symbol").ToUpper();
		}
	}

	/// <summary>
	/// Variant whose fallback text comes from the caller; expanding pages use it.
	/// </summary>
	private string GetSymbolCaptionDetails(Symbol symbol, string defValue)
	{
		if (symbol._paytableHints._captionDetails != string.Empty)
			return symbol._paytableHints._captionDetails;

		return defValue;
	}

	/// <summary>
	/// A non-empty hint detail wins; otherwise the text comes from the symbol value, and the bonus
	/// text also depends on the theme's bonus game type. Other values return empty text, which
	/// SetCaption treats as hiding the details line.
	/// </summary>
	private string GetSymbolCaptionDetails(Symbol symbol)
	{
		if (symbol._paytableHints._captionDetails != string.Empty)
			return symbol._paytableHints._captionDetails;

		switch (symbol._value)
		{
			case SymbolValue.Hi_Bonus:
				switch (_slotMachine._themeConfig._bonusGameType)
				{
					case SlotMachineBonusGameType.OldBonus:
					case SlotMachineBonusGameType.Pachinko:
						return "WIN BIG with 10 FREE Pachinko Balls!";
					case SlotMachineBonusGameType.ProgressivePick:
						return "Find the PRIZE to WIN BIG!";
					default:
						return "WIN BIG with the " + _slotMachine._themeConfig._name + " BONUS GAME!";
				}
			case SymbolValue.Hi_Scatter:
				return "Go for BIG WINS with " + GetFreeSpinsAmount() + " FREE SPINS!";
			case SymbolValue.Hi_Wild:
				return "Substitutes for ALL symbols except " + GetBonusAndScatterNames() + ".";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Pachinko and OldBonus types return "pachinko". Otherwise the text is the non-empty _name of
	/// the mini-game prefab's MiniGameBase, falling back to the theme name.
	/// </summary>
	public static string GetBonusGameName()
	{
		SlotMachine sm = SlotMachine.instance;
		if (sm._themeConfig._bonusGameType == SlotMachineBonusGameType.Pachinko ||
			sm._themeConfig._bonusGameType == SlotMachineBonusGameType.OldBonus)
		{
			return "pachinko";
		}
		else
		{
			if (sm._themeConfig._genericMiniGamePrefab != null)
			{
				var miniGame = sm._themeConfig._genericMiniGamePrefab.GetComponent<MiniGameBase>();
				if (miniGame != null && miniGame._name != string.Empty)
				{
					return miniGame._name;
				}
			}
		}
		return sm._themeConfig._name;
	}

	/// <summary>
	/// Returns "5" without a CustomFreeSpins mechanic, "up to N" when _on5Amount differs from
	/// _on2Amount, and _on2Amount otherwise.
	/// </summary>
	public static string GetFreeSpinsAmount()
	{
		SlotMachine sm = SlotMachine.instance;
		var customMech = sm._model.GetCustomMechanics<CustomFreeSpins>();
		if (customMech == null)
		{
			return 5.ToString();
		}
		else if (customMech._on5Amount != customMech._on2Amount)
		{
			return "up to " + customMech._on5Amount;
		}
		return customMech._on2Amount.ToString();
	}

	/// <summary>
	/// Instantiates the first prefab whose _layout matches, under _rootPages with unit scale and
	/// zero local position. It appends the page to _pages and raises _pageCreated, which the
	/// coroutine uses to decide whether to yield.
	/// </summary>
	private PaytablePage CreatePage(PaytablePage.Layout layout)
	{
		// find the layout in prefabs
		PaytablePage layoutPage = null;
		foreach (PaytablePage page in _pagePrefabs) // Layout knows which prefab needs to be created
		{
			if (page._layout == layout)
			{
				layoutPage = page;
				break;
			}
		}

		if (layoutPage == null)
		{
			FC.Debug.LogError("Paytable Error: couldn't find page for layout: " + layout + ". you may have to convert old flow. talk to alex or check out PaytablePage.Layout.cs");
		}

		PaytablePage page2 = Instantiate(layoutPage);
		page2.transform.SetParent(_rootPages, false); //Set child to be under _Content, but keep its original size by setting last arg to false
		page2.transform.localScale = Vector3.one;
		page2.transform.localPosition = Vector3.zero;

		_pages.Add(page2);
		_pageCreated = true;
		return page2;
	}
	#endregion
	#region PagerLogic
	/// <summary>
	/// Activates only the target page, copies its caption texts into the header and moves the
	/// pager; it returns early when that page is already current.
	/// </summary>
	private void SyncShowPage(int pageIndex)
	{
		if (_currentPage == pageIndex)
		{
			return;
		}
		pageIndex = Mathf.Clamp(pageIndex, 0, _pages.Count);
		for (int i = 0; i < _pages.Count; i++)
		{
			if (i == pageIndex)
			{
				_pages[i]._page.SetActive(true);
				SetCaption(_pages[i]._captionText, _pages[i]._detailsText);
				_currentPage = pageIndex;
			}
			else
			{
				_pages[i]._page.SetActive(false);
			}
		}
		if (_pager != null)
		{
			_pager.Show(pageIndex);
		}
	}

	/// <summary>
	/// Hides back on the first page and forward on the last.
	/// </summary>
	private void SyncButtonsState()
	{
		_backButton.gameObject.SetActive(!(_currentPage == 0));
		_forwardButton.gameObject.SetActive(!(_currentPage == _pages.Count - 1));
	}

	/// <summary>
	/// An empty caption shows the default caption; empty details hide the details box instead of
	/// showing blank text.
	/// </summary>
	public void SetCaption(string caption, string details)
	{
		if (_caption != null)
			_caption.text = (caption != string.Empty) ? caption : _defaultCaptionText;

		if (_captionDetails != null)
		{
			if (details != string.Empty)
			{
				_captionDetails.gameObject.SetActive(true);
				_captionDetails.text = details;
			}
			else
			{
				_captionDetails.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Wraps around, so going back from page 0 shows the last page.
	/// </summary>
	public void BackOnClick()
	{
		int pageIndex = _currentPage - 1;
		if (pageIndex < 0)
			pageIndex = _pages.Count - 1;
		SyncShowPage(pageIndex);
	}

	/// <summary>
	/// Wraps around, so going forward from the last page shows page 0.
	/// </summary>
	public void ForwardOnClick()
	{
		int pageIndex = _currentPage + 1;
		if (pageIndex > _pages.Count - 1)
			pageIndex = 0;
		SyncShowPage(pageIndex);
	}

	/// <summary>
	/// A left swipe advances a page and a right swipe goes back; other directions are ignored.
	/// </summary>
	private void OnSwipe(SwipeListener.Direction direction)
	{
		if (direction == SwipeListener.Direction.Left)
			ForwardOnClick();
		else if (direction == SwipeListener.Direction.Right)
			BackOnClick();
	}

	/// <summary>
	/// numPageSkips chooses which page of that layout to show, with 0 meaning the first; for
	/// example, matching pages at 3 and 7 with skips 1 give page 7. Before setup, the call is
	/// stored and replayed. With a scroll snap, it only records _startPage.
	/// </summary>
	public void SetPageToLayout(PaytablePage.Layout layout, int numPageSkips)
	{
		if (!_isSetup)
		{
			// wait until setup to goto custom page
			_setStartPage = delegate()
			{
				SetPageToLayout(layout, numPageSkips);
			};
			return;
		}
		// find the page
		for (int i = 0; i < _pages.Count; i++)
		{
			if (_pages[i]._layout == layout)
			{
				if (numPageSkips-- == 0)
				{
					_startPage = i;

					if (_scrollSnap == null)
					{
						SyncShowPage(i);
					}
					return;
				}
			}
		}
		FC.Debug.LogError("Paytable.SetPageToLayout Error: page not found");
	}

	#endregion

	#region helpers
	/// <summary>
	/// Descending comparer, so higher SymbolValue entries sort first.
	/// </summary>
	private int SymbolSort(Symbol x, Symbol y)
	{
		if (x._value > y._value)
			return -1;
		if (x._value < y._value)
			return 1;
		return 0;
	}

	/// <summary>
	/// Walks the desired list backwards and moves each value's first match to the front, so the
	/// front of the list ends in desired order. For example, desired [Wild, Scatter] moves Scatter
	/// and then Wild to the front. Symbols not listed keep their relative order behind them.
	/// </summary>
	private void SymbolSortDesired(ref List<Symbol> list, List<SymbolValue> desired)
	{
		for (int i = desired.Count - 1; i >= 0; i--)
		{
			SymbolValue sv = desired[i];
			var s = list.Find(x => x._value == sv);
			if (s != null)
			{
				list.Remove(s);
				list.Insert(0, s);
			}
		}
	}

	/// <summary>
	/// Plain token replacement; tokens absent from the template leave it unchanged. The minimum bet
	/// is formatted with thousands separators and no decimals.
	/// </summary>
	private string FormatWaysToPayText(string input)
	{
		string output = input;
		output = output.Replace("%MIN_BET%", _slotMachine._model._minBetAmount.ToString("N0"));
		output = output.Replace("%PAYLINES_LITERAL%", GetNumberOfPaylinesLiteral());
		output = output.Replace("%SPECIAL%", GetSpecialSymbolNames());
		output = output.Replace("%BASEBET%", GetBaseBet());
		return output;
	}

	/// <summary>
	/// Gives a spelled-out count for the 3x5 and 4x5 reel configurations in ways mode, and empty
	/// text in every other case.
	/// </summary>
	private string GetNumberOfPaylinesLiteral()
	{
		if (_slotMachine._themeConfig._use1024Paylines)
		{
			if (_slotMachine._themeConfig._reelConfigId == ReelsConfig.ReelsConfiguration.Config3x5)
			{
				return "two hundred and forty-three";
			}
			else if (_slotMachine._themeConfig._reelConfigId == ReelsConfig.ReelsConfiguration.Config4x5)
			{
				return "one thousand and twenty-four";
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Gives the base bet text for the 3x5 and 4x5 reel configurations in ways mode, and empty text
	/// in every other case.
	/// </summary>
	private string GetBaseBet()
	{
		if (_slotMachine._themeConfig._use1024Paylines)
		{
			if (_slotMachine._themeConfig._reelConfigId == ReelsConfig.ReelsConfiguration.Config3x5)
			{
				return 30.ToString();
			}
			else if (_slotMachine._themeConfig._reelConfigId == ReelsConfig.ReelsConfiguration.Config4x5)
			{
				return 100.ToString();
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Joins the upper-cased names of all symbols with these values, in array order, using " &amp;
	/// ", for example "A &amp; B". Every symbol sharing a value is included, and with no matches
	/// the result is empty.
	/// </summary>
	private string GetSpecialSymbolNames()
	{
		var symbols = new List<Symbol>(_slotMachine._model._symbolCollectionManagerModel._symbols);
		SymbolValue[] symbolDesiredOrder = { SymbolValue.Hi_Bonus, SymbolValue.Hi_Scatter, SymbolValue.Hi_Special1, SymbolValue.Xp_Star, SymbolValue.Tournament_Symbol };

		string toReturn = string.Empty;

		foreach (SymbolValue sv in symbolDesiredOrder)
		{
			foreach (Symbol s in symbols)
			{
				if (s._value == sv)
				{
					if (toReturn != string.Empty)
						toReturn += " & ";
					toReturn += s._name.ToUpper();
				}
			}
		}
		return toReturn;
	}

	/// <summary>
	/// Same joining rule limited to bonus and scatter; it feeds the wild symbol's details text.
	/// </summary>
	public static string GetBonusAndScatterNames()
	{
		var symbols = new List<Symbol>(SlotMachine.instance._model._symbolCollectionManagerModel._symbols);
		SymbolValue[] symbolDesiredOrder = { SymbolValue.Hi_Bonus, SymbolValue.Hi_Scatter };

		string toReturn = string.Empty;

		foreach (SymbolValue sv in symbolDesiredOrder)
		{
			foreach (Symbol s in symbols)
			{
				if (s._value == sv)
				{
					if (toReturn != string.Empty)
						toReturn += " & ";
					toReturn += s._name.ToUpper();
				}
			}
		}
		return toReturn;
	}
	#endregion

	/// <summary>
	/// Serializable page description. _singlePage and _orderBeforeGroupPages have the same meaning
	/// as the fields of those names read in CreateThemeSpecificPages.
	/// </summary>
	[System.Serializable]
	public class CustomPageInfo
	{
		public string _captionText;
		public string _detailsText;
		public Sprite _sprite;
		public bool _singlePage;
		public PaytableGenericPage _pageInfo;
		public bool _orderBeforeGroupPages;
	}
}
