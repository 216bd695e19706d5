// Part of the start: the system dialogs (cloud sync, device guid conflict, downloading and error,
// the version check's update dialog, the location gate, the loading screen's progress bar), the
// options' screens (the age gate and its ranges form, the FAQ with its data, about), the review
// questionnaire (rateUs) with the classic machine's step that asks for it (ReviewPopupFlow), and
// the options window's admin panel (OptionsScreenDebugButtons with its DebugButtonsHandler, pages,
// buttons and page arrows, and the panels its buttons open), which the top bar's admin overlay also
// holds. Placeholders holding the game's own components and the fields their code reads; the game
// opens each by its footprint name.
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GamePlayer
{
	public static partial class Scenes
	{
		/// <summary>
		/// The age that the player at the device gives the age gate, which a first start asks for
		/// (LobbyTopBar) before it goes on; null (the Player's default without --age) leaves the gate
		/// waiting.
		/// </summary>
		public static string AgeGateAnswer;

		// The player at the device: once the age gate has shown, types AgeGateAnswer on its keypad
		// and presses OK.
		class AgeGatePlayer : MonoBehaviour
		{
			static void Press(Component window, string button)
			{
				window.transform.Find(button).GetComponent<Button>().onClick.Invoke();
			}

			void Update()
			{
				AgeGateScreen gate = AgeGateScreen.instance;
				if (AgeGateAnswer != null && gate != null && gate._isShown && !DataPersister.instance._log.seenAgeGateScreen)
				{
					foreach (char digit in AgeGateAnswer)
					{
						Press(gate, "Digit" + digit);
					}
					Press(gate, "Ok");
				}
			}
		}

		static void RegisterSettings(PrefabFootprintConfig footprint)
		{
			footprint.cloudSync = Window(CloudSyncPrefab());
			footprint.deviceGuidConflict = Window(DeviceGuidConflictPrefab());
			footprint.downloadingAndError = Window(DownloadingAndErrorPrefab());
			footprint.update = Window(UpdateDialogPrefab());
			footprint.locationGate = Window(LocationGatePrefab());
			footprint.progressLoadingBar = Window(Template("ProgressLoadingBar", typeof(RectTransform), typeof(Slider)));
			footprint.ageGate = Window(AgeGatePrefab("AgeGate", false));
			footprint.ageGateRanges = Window(AgeGatePrefab("AgeGateRanges", true));
			footprint.faq = Window(FaqPrefab());
			footprint.faqData = FaqContents();
			footprint.about = Window(Template("About", typeof(RectTransform), typeof(WindowV2)));
			footprint.rateUs = Window(ReviewQuestionnairePrefab());
			Register(DebugUIPrefab());
			// The classic machine's step that asks for the review after a big win, after the quests'.
			GameObject flow = Resources.Load<GameObject>("slot machine - " + ClassicMachine.ID).GetComponent<SlotMachineThemeConfig>()._themeSpecificUIObjectPrefab;
			Child(flow, "Review", typeof(ReviewPopupFlow)).GetComponent<FlowMechanics>().executionOrder = 40;
		}

		/// <summary>
		/// The loading screen's holder of its progress bar.
		/// </summary>
		static void LoadingBarRoot(LoadingBackgroundController loading)
		{
			loading._sliderRoot = Child(loading.gameObject, "SliderRoot").GetComponent<RectTransform>();
		}

		/// <summary>
		/// One of the options' buttons, calling its handler.
		/// </summary>
		static GameObject OptionsButton(GameObject options, string name, UnityEngine.Events.UnityAction handler)
		{
			Button button = UiButton(options, name);
			button.onClick.AddPersistentListener(handler);
			return button.gameObject;
		}

		static GameObject CloudSyncPrefab()
		{
			GameObject go = Template("CloudSync", typeof(RectTransform));
			CloudSyncDialog dialog = go.AddComponent<CloudSyncDialog>();
			dialog._bodyText1 = Tmp(go, "Body1");
			dialog._bodyText2 = Tmp(go, "Body2");
			UiButton(go, "Yes").onClick.AddPersistentListener(dialog.YesButtonClicked);
			UiButton(go, "No").onClick.AddPersistentListener(dialog.NoButtonClicked);
			return go;
		}

		/// <summary>
		/// The device guid conflict: its Retry makes this device the guid's.
		/// </summary>
		static GameObject DeviceGuidConflictPrefab()
		{
			GameObject go = Template("DeviceGuidConflict", typeof(RectTransform));
			UiButton(go, "Retry").onClick.AddPersistentListener(go.AddComponent<DeviceGuidConflictDialog>().Retry);
			return go;
		}

		/// <summary>
		/// One dialog for downloading, no internet and errors: a progress bar, one or two buttons
		/// and their texts; its root is a canvas that the loading screen puts on top.
		/// </summary>
		static GameObject DownloadingAndErrorPrefab()
		{
			GameObject go = Template("DownloadingAndError", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
			DownloadingAndErrorDialog dialog = go.AddComponent<DownloadingAndErrorDialog>();
			dialog._title = Text(go, "Title");
			dialog._mainText = Text(go, "Main");
			dialog._errorText = Text(go, "Error");
			dialog._progressBar = Child(go, "Progress", typeof(Image)).GetComponent<Image>();
			dialog._allButtons = Child(go, "Buttons");
			dialog._oneButtons = Child(dialog._allButtons, "One");
			Button one = UiButton(dialog._oneButtons, "Button");
			one.onClick.AddPersistentListener(dialog.OnPress1Button);
			dialog._oneButtonText = Text(one.gameObject, "Text");
			dialog._twoButtons = Child(dialog._allButtons, "Two");
			Button two1 = UiButton(dialog._twoButtons, "Button1");
			two1.onClick.AddPersistentListener(dialog.OnPress2Button1);
			dialog._twoButtonText1 = Text(two1.gameObject, "Text");
			Button two2 = UiButton(dialog._twoButtons, "Button2");
			two2.onClick.AddPersistentListener(dialog.OnPress2Button2);
			dialog._twoButtonText2 = Text(two2.gameObject, "Text");
			dialog._closeButtonX = UiButton(go, "Close").gameObject;
			dialog._closeButtonX.GetComponent<Button>().onClick.AddPersistentListener(dialog.HideImmediately);
			return go;
		}

		static GameObject UpdateDialogPrefab()
		{
			GameObject go = Template("Update", typeof(RectTransform));
			UpdateDialog dialog = go.AddComponent<UpdateDialog>();
			dialog._bodyText = Text(go, "Body");
			dialog._closeButton = UiButton(go, "Close").gameObject;
			dialog._closeButton.GetComponent<Button>().onClick.AddPersistentListener(dialog.CloseButton);
			dialog._noThanksButton = UiButton(go, "NoThanks").gameObject;
			dialog._noThanksButton.GetComponent<Button>().onClick.AddPersistentListener(dialog.NoThanksClicked);
			UiButton(go, "Upgrade").onClick.AddPersistentListener(dialog.UpgradeClicked);
			return go;
		}

		/// <summary>
		/// The location gate: the player's guid with its copy button, and the requests of a
		/// refund and of the device's whitelisting.
		/// </summary>
		static GameObject LocationGatePrefab()
		{
			GameObject go = Template("LocationGate", typeof(RectTransform));
			LocationGateScreen gate = go.AddComponent<LocationGateScreen>();
			gate._guid = Text(go, "Guid");
			UiButton(go, "CopyGuid").onClick.AddPersistentListener(gate.CopyGuid);
			UiButton(go, "RequestRefund").onClick.AddPersistentListener(gate.RequestRefund);
			UiButton(go, "RequestWhitelist").onClick.AddPersistentListener(gate.RequestWhitelist);
			return go;
		}

		/// <summary>
		/// The age gate: a keypad of the ten digits with OK and clear, or, in its ranges form, a
		/// button for each age range holding the range's lowest age; the close button that the
		/// options' age button shows, and the error panel.
		/// </summary>
		static GameObject AgeGatePrefab(string name, bool ranges)
		{
			GameObject go = Template(name, typeof(RectTransform));
			AgeGateScreen gate = go.AddComponent<AgeGateScreen>();
			Set(gate, "_useAgeRanges", ranges);
			Set(gate, "_ageText", Text(go, "Age"));
			var digits = new System.Collections.Generic.List<AgeGateScreen.DigitButton>();
			foreach (string digit in ranges ? new[] { "1", "13", "18" } : new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" })
			{
				digits.Add(new AgeGateScreen.DigitButton { _digit = digit, _button = UiButton(go, "Digit" + digit) });
			}
			Set(gate, "_digitButtons", digits);
			Set(gate, "_okButton", UiButton(go, "Ok"));
			Set(gate, "_clearButton", UiButton(go, "Clear"));
			Button close = UiButton(go, "Close");
			close.gameObject.SetActive(false);
			close.onClick.AddPersistentListener(gate.CloseButton);
			Set(gate, "_closeButton", close);
			RectTransform error = Child(go, "Error").GetComponent<RectTransform>();
			error.gameObject.SetActive(false);
			Set(gate, "_errorPanel", error);
			Set(gate, "_errorText", Text(error.gameObject, "Text"));
			Set(gate, "_errorMessage", "Please enter your age.");
			Set(gate, "_errorMessageUnderage", "Sorry, you are not old enough to play.");
			return go;
		}

		/// <summary>
		/// The FAQ: three panels side by side (categories, a category's questions, the answer with
		/// its links and its back button), with the prefabs of the category and question buttons,
		/// the page (held inactive in the window, its back button paging back to the categories)
		/// and the links.
		/// </summary>
		static GameObject FaqPrefab()
		{
			GameObject go = Template("Faq", typeof(RectTransform), typeof(WindowV2));
			FaqWindow faq = go.AddComponent<FaqWindow>();
			RectTransform list = Child(go, "ListView").GetComponent<RectTransform>();
			list.sizeDelta = new Vector2(2400f, 0f);
			Set(faq, "_listView", list);
			Set(faq, "_faqHolder", go.GetComponent<RectTransform>());
			Set(faq, "_buttonsRoot", Child(list.gameObject, "Categories").GetComponent<RectTransform>());
			Set(faq, "_pagesRoot", Child(list.gameObject, "Pages").GetComponent<RectTransform>());
			GameObject answer = Child(list.gameObject, "Answer");
			Set(faq, "_quesitonTitle", Text(answer, "Title"));
			Set(faq, "_questionBody", Text(answer, "Body"));
			Set(faq, "_questionBodyCentered", Text(answer, "BodyCentered"));
			Set(faq, "_linksRoot", Child(answer, "Links").GetComponent<RectTransform>());
			UiButton(answer, "Back").onClick.AddPersistentListener(faq.QuestionBackOnClick);

			GameObject page = Child(go, "FaqPage");
			page.SetActive(false);
			FaqPage p = page.AddComponent<FaqPage>();
			Set(p, "_title", Text(page, "Title"));
			Button back = UiButton(page, "Back");
			back.onClick.AddPersistentListener(faq.CategoryBackOnClick);
			Set(p, "_backButton", back);
			Set(p, "_buttonsRoot", Child(page, "Questions").GetComponent<RectTransform>());
			Set(faq, "_faqPagePrefab", p);
			faq._faqButtonPrefab = FaqButtonPrefab("FaqCategoryButton");
			faq._questionButtonPrefab = FaqButtonPrefab("FaqQuestionButton");
			Set(faq, "_linkButtonPrefab", LinkButtonPrefab("FaqLink"));
			Set(faq, "_normalButtonPrefab", LinkButtonPrefab("FaqNormalLink"));
			return go;
		}

		static FaqCategoryButton FaqButtonPrefab(string name)
		{
			GameObject go = Template(name, typeof(RectTransform));
			FaqCategoryButton button = go.AddComponent<FaqCategoryButton>();
			Set(button, "_button", go.AddComponent<Button>());
			Set(button, "_text", Text(go, "Text"));
			Set(button, "_description", Text(go, "Description"));
			return button;
		}

		static LinkButton LinkButtonPrefab(string name)
		{
			GameObject go = Template(name, typeof(RectTransform), typeof(Image), typeof(Button));
			LinkButton link = go.AddComponent<LinkButton>();
			Set(link, "_text", Text(go, "Text"));
			return link;
		}

		/// <summary>
		/// The FAQ's data: one category whose question's link is the window's own contact handler.
		/// </summary>
		static FaqData FaqContents()
		{
			FaqData data = ScriptableObject.CreateInstance<FaqData>();
			FaqData.SectionPart contact = new FaqData.SectionPart { _title = "How do I contact support?", _body = "Tap Contact Us to write to us." };
			contact._links.Add(new LinkButton.Data { _caption = "Contact Us", _message = "Pressed_ContactUs", _style = LinkButton.Data.Style.Normal });
			FaqData.Category support = new FaqData.Category { _title = "Support" };
			support._parts.Add(contact);
			data._categories.Add(support);
			return data;
		}

		/// <summary>
		/// The review questionnaire: a start page with its answers, the overall rating (the page
		/// whose rating under five hides the store's review area) with its five stars and submit,
		/// and the finish page that pays, whose store's review area holds the review button; each
		/// page with its progress arrow.
		/// </summary>
		static GameObject ReviewQuestionnairePrefab()
		{
			GameObject go = Template("RateUs", typeof(RectTransform));
			ReviewQuestionnaireScreen screen = go.AddComponent<ReviewQuestionnaireScreen>();
			screen._titleText = Text(go, "Title");
			screen._coinReward = Text(go, "CoinReward");
			screen._chest = Child(go, "Chest").transform;
			var types = new[] { ReviewQuestionnaireScreen.QuestionnairePageType.Start, ReviewQuestionnaireScreen.QuestionnairePageType.Overall, ReviewQuestionnaireScreen.QuestionnairePageType.Finish };
			screen._pages = new ReviewQuestionnaireScreen.QuestionnairePage[types.Length];
			screen._arrows = new ReviewQuestionnaireProgressArrow[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				GameObject root = Child(go, types[i].ToString(), typeof(CanvasGroup));
				root.SetActive(i == 0);
				screen._pages[i] = new ReviewQuestionnaireScreen.QuestionnairePage { _pageRoot = root, _type = types[i] };
				GameObject arrow = Child(go, "Arrow" + i);
				ReviewQuestionnaireProgressArrow a = screen._arrows[i] = arrow.AddComponent<ReviewQuestionnaireProgressArrow>();
				a._number = Child(arrow, "Number");
				a._checkmark = Child(arrow, "Checkmark");
			}
			screen._appStoreFilterPage = 1;
			foreach (string answer in new[] { "Yes", "No" })
			{
				UiButton(screen._pages[0]._pageRoot, answer).onClick.AddPersistentListener(screen.SubmitAnswerAndMoveOn, answer.ToLowerInvariant());
			}
			for (int star = 1; star <= 5; star++)
			{
				UiButton(screen._pages[1]._pageRoot, "Star" + star).onClick.AddPersistentListener(screen.StarClicked, star.ToString());
			}
			UiButton(screen._pages[1]._pageRoot, "Submit").onClick.AddPersistentListener(screen.Submit);
			screen._appStoreReviewArea = Child(screen._pages[2]._pageRoot, "AppStoreReview");
			UiButton(screen._appStoreReviewArea, "Review").onClick.AddPersistentListener(screen.ReviewButtonPressed);
			return go;
		}

		/// <summary>
		/// The options window's admin panel, which it instantiates under its debug buttons holder
		/// for an admin: the buttons' handler, its pages and the button prefab, and its own buttons.
		/// </summary>
		static GameObject DebugButtonsPrefab()
		{
			GameObject go = Template("OptionsScreenDebugButtons", typeof(RectTransform));
			// Its Awake makes the buttons that the handler's Awake reads.
			OptionsScreenDebugButtons buttons = go.AddComponent<OptionsScreenDebugButtons>();
			go.AddComponent<DebugButtonsHandler>();
			buttons._server = Text(go, "Server");
			buttons._latestBoard = Text(go, "LatestBoard");
			buttons._versionNumber = Text(go, "Version");

			GameObject button = Template("DebugButton", typeof(RectTransform));
			buttons._buttonPrefab = button.AddComponent<DebugButton>();
			buttons._buttonPrefab._button = UiButton(button, "Button");
			buttons._buttonPrefab._text = Text(button, "Text");

			GameObject page = Template("DebugPage", typeof(RectTransform));
			buttons._pagePrefab = page.AddComponent<DebugPage>();
			buttons._pagePrefab._leftSide = Child(page, "Left").GetComponent<RectTransform>();
			buttons._pagePrefab._rightSide = Child(page, "Right").GetComponent<RectTransform>();
			buttons._pagePrefab._mid = Child(page, "Mid").GetComponent<RectTransform>();
			// The arrows that turn its pages.
			UiButton(go, "PreviousPage").onClick.AddPersistentListener(buttons.ChangePage, -1);
			UiButton(go, "NextPage").onClick.AddPersistentListener(buttons.ChangePage, 1);
			// Its own buttons: detach it from the window (again: close it), switch to the simple
			// quests, and the options window's hidden guid button, reached by message.
			UiButton(go, "Detach").onClick.AddPersistentListener(buttons.DettachOrClose);
			UiButton(go, "SimpleQuests").onClick.AddPersistentListener(buttons.ToggleSimpleQuests);
			UiButton(go, "Guid").onClick.AddPersistentListener<string>(buttons.DebugButtonPressed, "SuperSecretGuidButton");
			buttons._saveGamePrefab = SaveGamePrefab();
			buttons._finalBoardDebug = FinalBoardDebugPrefab();
			buttons._gameplayTrackerPrefab = GameplayTrackerPrefab();
			return go;
		}

		/// <summary>
		/// The admin's save game manager: the player's guid, the saved games (a node for each with
		/// its load button), and the buttons that save the game, start a new game, copy the guid
		/// (also on each node) and close the window.
		/// </summary>
		static GameObject SaveGamePrefab()
		{
			GameObject go = Template("SaveGameWindow", typeof(RectTransform), typeof(Canvas));
			SaveGameWindow window = go.AddComponent<SaveGameWindow>();
			window._guid = Tmp(go, "Guid");
			window._nodeRoot = Child(go, "Nodes").transform;
			UiButton(go, "Save").onClick.AddPersistentListener(window.SaveGame);
			UiButton(go, "Close").onClick.AddPersistentListener(window.Hide);
			UiButton(go, "NewGame").onClick.AddPersistentListener(window.NewGame);
			UiButton(go, "CopyGuid").onClick.AddPersistentListener(window.CopyGuidToClipboard);
			window._nodePrefab = Template("SaveGameNode", typeof(RectTransform));
			SaveGameNode node = window._nodePrefab.AddComponent<SaveGameNode>();
			node._guid = Tmp(window._nodePrefab, "Guid");
			node._timestamp = Tmp(window._nodePrefab, "Timestamp");
			node._credits = Tmp(window._nodePrefab, "Credits");
			node._level = Tmp(window._nodePrefab, "Level");
			node._slot = Tmp(window._nodePrefab, "Slot");
			UiButton(window._nodePrefab, "Load").onClick.AddPersistentListener(node.LoadGame);
			UiButton(window._nodePrefab, "CopyGuid").onClick.AddPersistentListener(window.CopyGuidToClipboard);
			return go;
		}

		/// <summary>
		/// The admin's final board panel: a column of symbol texts for each reel, and its buttons
		/// that fold the columns, make the panel see-through and close it.
		/// </summary>
		static GameObject FinalBoardDebugPrefab()
		{
			GameObject go = Template("FinalBoardDebug", typeof(RectTransform), typeof(Canvas));
			FinalBoardDebug board = go.AddComponent<FinalBoardDebug>();
			board._canvasGroup = go.AddComponent<CanvasGroup>();
			UiButton(go, "ExpandCollapse").onClick.AddPersistentListener(board.ToggleExpandCollapse);
			UiButton(go, "Transparent").onClick.AddPersistentListener(board.ToggleTransparent);
			board._contentRoot = Child(go, "Content").transform;
			board._reelPrefab = Template("FinalBoardReel", typeof(RectTransform));
			board._symbolPrefab = Template("FinalBoardSymbol", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(TextBoxProxy)).GetComponent<TextBoxProxy>();
			UiButton(go, "Close").onClick.AddPersistentListener(board.Hide);
			return go;
		}

		/// <summary>
		/// The admin's gameplay tracker: its output, a button for each bankroll run (in the order
		/// of the run types, which the buttons pass), its switches, each passed its label, the
		/// buttons that log the run's stats and reset the balance to the start coins, and its close
		/// button.
		/// </summary>
		static RectTransform GameplayTrackerPrefab()
		{
			GameObject go = Template("GameplayTracker", typeof(RectTransform));
			DebugGameplayTracker tracker = go.AddComponent<DebugGameplayTracker>();
			tracker._outputText = Text(go, "Output");
			string[] runs = System.Enum.GetNames(typeof(DebugGameplayTracker.BankrollType));
			tracker._buttonImages = new Image[runs.Length];
			for (int i = 0; i < runs.Length; i++)
			{
				Button run = UiButton(go, runs[i]);
				run.onClick.AddPersistentListener(tracker.ButtonPressed, i);
				tracker._buttonImages[i] = run.GetComponent<Image>();
			}
			UiButton(go, "Close").onClick.AddPersistentListener(tracker.Close);
			TrackerSwitch(go, "QuestFlow", tracker.QuestFlowButton);
			TrackerSwitch(go, "Bonus100", tracker.Bonus100Button);
			TrackerSwitch(go, "UpdateReels", tracker.UpdateReelsButton);
			TrackerSwitch(go, "DetailedOutput", tracker.DetailedOutputButton);
			UiButton(go, "LogStats").onClick.AddPersistentListener(tracker.LogStats);
			UiButton(go, "ResetCoinBalance").onClick.AddPersistentListener(tracker.ResetCoinBalance);
			return go.GetComponent<RectTransform>();
		}

		static void TrackerSwitch(GameObject tracker, string name, UnityEngine.Events.UnityAction<TextBoxProxy> flip)
		{
			Button button = UiButton(tracker, name);
			button.onClick.AddPersistentListener(flip, Text(button.gameObject, "Label"));
		}

		/// <summary>
		/// The admin's memory panel (the DebugUI resource): its summary, its close button and the
		/// button that shows its main panel: the buttons that list the loaded textures, audio clips,
		/// meshes or materials (a line each, whose button previews a texture), unload what is unused
		/// and switch the summary's updates, and the preview with its close button.
		/// </summary>
		static GameObject DebugUIPrefab()
		{
			GameObject go = Template("DebugUI", typeof(RectTransform), typeof(Canvas));
			DebugUI ui = go.AddComponent<DebugUI>();
			ui._infoText = Text(go, "Info");
			UiButton(go, "Close").onClick.AddPersistentListener(ui.Close);
			UiButton(go, "Toggle").onClick.AddPersistentListener(ui.Toggle);
			ui._mainPanel = Child(go, "Main");
			ui._mainPanel.SetActive(false);
			ui._root = Child(ui._mainPanel, "List").transform;
			ui._buttonsPanel = Child(ui._mainPanel, "Buttons");
			UiButton(ui._buttonsPanel, "Textures").onClick.AddPersistentListener(ui.UpdateTexturesList);
			UiButton(ui._buttonsPanel, "AudioClips").onClick.AddPersistentListener(ui.UpdateAudioClipsList);
			UiButton(ui._buttonsPanel, "Meshes").onClick.AddPersistentListener(ui.UpdateMeshesList);
			UiButton(ui._buttonsPanel, "Materials").onClick.AddPersistentListener(ui.UpdateMaterialList);
			UiButton(ui._buttonsPanel, "UnloadUnused").onClick.AddPersistentListener(ui.UnloadUnused);
			Toggle autoUpdate = Child(ui._buttonsPanel, "AutoUpdate", typeof(Toggle)).GetComponent<Toggle>();
			autoUpdate.isOn = true;
			autoUpdate.onValueChanged.AddPersistentListener(ui.ToggleAutoUpdate);
			ui._previewPanel = Child(ui._mainPanel, "Preview");
			ui._previewPanel.SetActive(false);
			ui._preivewPanelText = Text(ui._previewPanel, "Text");
			ui._previewPanelImage = Child(ui._previewPanel, "Image", typeof(Image)).GetComponent<Image>();
			UiButton(ui._previewPanel, "Close").onClick.AddPersistentListener(ui.HidePreview);

			GameObject line = Template("DebugUILine", typeof(RectTransform));
			ui._linePrefab = line.AddComponent<DebugUILine>();
			ui._linePrefab._text = Text(line, "Text");
			ui._linePrefab._button = UiButton(line, "Preview");
			ui._linePrefab._button.onClick.AddPersistentListener(ui._linePrefab.GUIOnClick);
			return go;
		}

		/// <summary>
		/// What the admin's Hide HUD fades: the top bar's root and the machine's bottom bar; and the
		/// top bar's admin overlay: its button, which shows and hides the holder where the bar puts
		/// an admin's copy of the options' admin panel.
		/// </summary>
		static void HudCanvasGroups()
		{
			LobbyTopBar bar = Resources.Load<GameObject>("LobbyTopBar").GetComponent<LobbyTopBar>();
			bar._rootCanvasGroup = bar.gameObject.AddComponent<CanvasGroup>();
			bar._debugButton = UiButton(bar.gameObject, "Debug");
			bar._debugButton.onClick.AddPersistentListener(bar.Debug_ToggleOverlay);
			bar._debugButtons = Child(bar.gameObject, "DebugButtons");
			bar._debugButtonsPrefab = Resources.Load<OptionsScreen>("Options")._debugButtonsPrefab;
			UiManagerSlotMachine ui = _templates.transform.Find("SlotMachineUi").GetComponent<UiManagerSlotMachine>();
			ui._rootCanvasGroup = ui.gameObject.AddComponent<CanvasGroup>();
		}
	}
}
