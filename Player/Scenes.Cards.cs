// Part of the start: the trophy card collection's buttons (back, the star chest page, the tutorial,
// the recycle and the admin's free cards, an admin's only) and the windows they open: the tutorial
// (TrophyCardTutorialWindow, the footprint's trophyCardTutorial) with its pages, and the recycle
// (TrophyCardRecycleScreen, the footprint's trophyCardRecycleWindow), where duplicate cards, a row for
// each, are picked and added to the star chest; the grant window's extra sprites (the card pack, the
// completed trophy's and the season's backgrounds and logo) and its star chest. Placeholders holding
// the game's own components and the fields their code reads.
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
	public static partial class Scenes
	{
		// The tutorial's pages.
		const int CARD_TUTORIAL_PAGES = 3;

		// The host's part: the admin's free cards button shows, as the game's admin tools do, only on
		// an admin device, which the save says after the templates are built, so each copy decides
		// as it wakes.
		class AdminOnly : MonoBehaviour
		{
			void Awake()
			{
				gameObject.SetActive(DataPersister.IsAdmin);
			}
		}

		/// <summary>
		/// The collection's buttons: back (from a trophy to the list, else closed), the star chest
		/// page, the tutorial and the recycle windows, and the admin's five free cards (an admin's
		/// only).
		/// </summary>
		static void CollectionButtons(GameObject go, CollectableCardTrophyWindow window)
		{
			UiButton(go, "Back").onClick.AddPersistentListener(window.BackButtonPressed);
			UiButton(window._allTrophiesRoot, "StarChest").onClick.AddPersistentListener(window.ShowStarChestPage);
			UiButton(go, "Tutorial").onClick.AddPersistentListener(window.ShowTutorialWindow);
			UiButton(go, "Recycle").onClick.AddPersistentListener(window.ShowRecycleWindow);
			Button cards = UiButton(go, "DebugGetCards");
			cards.onClick.AddPersistentListener(window.DebugGetCards);
			cards.gameObject.AddComponent<AdminOnly>();
		}

		/// <summary>
		/// The trophy cards' tutorial: its pages, one shown at a time with its dot, turned by its
		/// arrows or a swipe, the first showing a card, and its close button.
		/// </summary>
		static GameObject TrophyCardTutorialPrefab()
		{
			GameObject go = Template("TrophyCardTutorial", typeof(RectTransform));
			TrophyCardTutorialWindow window = go.AddComponent<TrophyCardTutorialWindow>();
			window._swipeListener = go.AddComponent<SwipeListener>();
			window._panels = new GameObject[CARD_TUTORIAL_PAGES];
			window._pageDots = new GameObject[CARD_TUTORIAL_PAGES];
			for (int i = 0; i < CARD_TUTORIAL_PAGES; i++)
			{
				window._panels[i] = Child(go, "Page" + i);
				window._pageDots[i] = Child(go, "Dot" + i);
			}
			window._cards = new[] { CardParts(Child(window._panels[0], "Card", typeof(CanvasGroup))) };
			window._cardNums = new[] { 0 };
			window._leftArrow = UiButton(go, "Last").gameObject;
			window._leftArrow.GetComponent<Button>().onClick.AddPersistentListener(window.ShowLastPage);
			window._rightArrow = UiButton(go, "Next").gameObject;
			window._rightArrow.GetComponent<Button>().onClick.AddPersistentListener(window.ShowNextPage);
			UiButton(go, "Close").onClick.AddPersistentListener(window.CloseButton);
			return go;
		}

		/// <summary>
		/// The recycle: a row for each card held more than once, the stars they would add, the star
		/// chest's progress, Add and Add all, the tooltip with its button, the text shown when there
		/// are no duplicates, and its close button.
		/// </summary>
		static GameObject TrophyCardRecyclePrefab(CollectableCardPrefab card)
		{
			GameObject go = Template("TrophyCardRecycle", typeof(RectTransform));
			TrophyCardRecycleScreen window = go.AddComponent<TrophyCardRecycleScreen>();
			window._cardGrid = Child(go, "Grid").transform;
			window._starCountText = Text(go, "Stars");
			GameObject bar = Child(go, "ProgressBar");
			window._progressBar = ProgressBar(bar);
			window._progressBarText = Text(bar, "Text");
			window._addButton = UiButton(go, "Add");
			window._addButton.onClick.AddPersistentListener(window.AddButtonPressed);
			window._addAllButton = UiButton(go, "AddAll");
			window._addAllButton.onClick.AddPersistentListener(window.AddAllButtonPressed);
			UiButton(go, "TooltipButton").onClick.AddPersistentListener(window.ToggleTooltip);
			Button tooltip = UiButton(go, "Tooltip");
			tooltip.onClick.AddPersistentListener(window.Tooltip_OnClick);
			tooltip.gameObject.SetActive(false);
			window._toolTip = tooltip.transform;
			window._noDupsText = Child(go, "NoDuplicates");
			window._noDupsText.SetActive(false);
			window._fullBarAnimWait = 0.5f;
			UiButton(go, "Close").onClick.AddPersistentListener(window.CloseButton);

			GameObject row = Template("CardRecycle", typeof(RectTransform));
			CardRecyclePrefab recycle = row.AddComponent<CardRecyclePrefab>();
			recycle._cardPrefab = card.transform;
			recycle._cardRoot = Child(row, "Card").transform;
			recycle._countText = Text(row, "Count");
			recycle._plusButton = UiButton(row, "Plus");
			recycle._plusButton.onClick.AddPersistentListener(recycle.IncreaseCount);
			recycle._minusButton = UiButton(row, "Minus");
			recycle._minusButton.onClick.AddPersistentListener(recycle.DecreaseCount);
			UiButton(row, "All").onClick.AddPersistentListener(recycle.AddAll);
			window._cardRecyclePrefab = row.transform;
			return go;
		}

		/// <summary>
		/// The grant window's sprites: the card pack, the completed trophy's background, and the
		/// season's lower background and logo (blank placeholders).
		/// </summary>
		static GameObject TrophyCardsExtraSpritesPrefab()
		{
			GameObject go = Template("TrophyCardsExtraSprites");
			TrophyCardsExtraSprites sprites = go.AddComponent<TrophyCardsExtraSprites>();
			sprites._cardPackSprite = Resources.Load<Sprite>("CardPack");
			sprites._completeSpriteBackground = Resources.Load<Sprite>("TrophyCompleteBackground");
			sprites._lowerBackgroundLayer = Resources.Load<Sprite>("SeasonLowerBackground");
			sprites._trophyCardLogo = Resources.Load<Sprite>("TrophyCardLogo");
			return go;
		}

		/// <summary>
		/// The star chest the grant window shows once the spare cards' stars fill it: its closed and
		/// open tops, and how long it takes to grow in.
		/// </summary>
		static GameObject StarChestTemplate()
		{
			GameObject go = Template("StarChest", typeof(RectTransform));
			StarChestPrefab chest = go.AddComponent<StarChestPrefab>();
			chest._topClosed = Child(go, "TopClosed");
			chest._topOpen = Child(go, "TopOpen");
			chest._showAnimTime = 0.3f;
			chest._openDelay = 0.3f;
			return go;
		}
	}
}
