/*
 * Builds a sliding FAQ window of three side-by-side panels: a list of category buttons, one page
 * of questions per category, and a question detail panel. Awake builds the buttons and pages from
 * the game settings FAQ data, then snaps to the first panel. Choosing a category shows only that
 * category's page and slides to the second panel. Choosing a question, or calling ShowPageWithTag,
 * fills the detail panel and rebuilds its link buttons. ContactUs opens an email composer with
 * client debug info, then uploads a tracking event and a log dump.
 */
using DG.Tweening;

public class FaqWindow : UnityEngine.MonoBehaviour {
	/// <summary>
	/// A question whose tag equals this value shows its body in the centered text box instead of
	/// the normal one.
	/// </summary>
	private const string CENTERED_TAG = "centered";
	[UnityEngine.SerializeField]
	private UnityEngine.RectTransform _faqHolder;

	[UnityEngine.SerializeField]
	private UnityEngine.RectTransform _buttonsRoot;

	[UnityEngine.SerializeField]
	private UnityEngine.RectTransform _pagesRoot;

	[UnityEngine.SerializeField]
	private FaqPage _faqPagePrefab;

	[UnityEngine.SerializeField]
	private LinkButton _linkButtonPrefab;

	[UnityEngine.SerializeField]
	private LinkButton _normalButtonPrefab;

	public FaqCategoryButton _faqButtonPrefab;

	public FaqCategoryButton _questionButtonPrefab;

	[UnityEngine.SerializeField]
	private UnityEngine.RectTransform _listView;

	[UnityEngine.SerializeField]
	private UnityEngine.RectTransform _linksRoot;

	[UnityEngine.SerializeField]
	private TextBoxProxy _quesitonTitle;

	[UnityEngine.SerializeField]
	private TextBoxProxy _questionBody;

	[UnityEngine.SerializeField]
	private TextBoxProxy _questionBodyCentered;

	/// <summary>
	/// One page per category, in data order. Pages are matched to a category by comparing their
	/// _userData reference.
	/// </summary>
	private System.Collections.Generic.List<FaqPage> _pages = new System.Collections.Generic.List<FaqPage> ();

	/// <summary>
	/// Link buttons of the question now shown. They are destroyed and replaced each time a question
	/// is shown.
	/// </summary>
	private System.Collections.Generic.List<LinkButton> _links = new System.Collections.Generic.List<LinkButton> ();

	/// <summary>
	/// Data is built first, then the view snaps to panel 0 with no tween.
	/// </summary>
	public void Awake ()
	{
		this.Init (GameSettings.instance._footprint.faqData);
		this.ScrollToPage (0, true);
	}

	public void Pressed_ContactUs ()
	{
		FaqWindow.ContactUs ("Please add feedback below:");
	}

	/// <summary>
	/// The body is debug info, then extraText, separated by blank lines. The subject gains a suffix
	/// only when the player is a payer.
	/// </summary>
	public static void ContactUs (string extraText = "Please add feedback below:")
	{
		string body = HelperMethods.GetClientDebugInfo () + "\n\n" + extraText + "\n\n";
		string subject = "Casino Slots" + ((!Brain.instance.IsPayer ()) ? string.Empty : " [Verified]");
		string address = "help@slots-support.example";
		FC.Debug.Log ("Sidebar: Clicked_GetHelp");

		TrackingEngine.UploadEvent (new TrackingEvent (TrackingEventCategory.debug, TrackingEventType.get_help), true);
		EtceteraAndroid.showEmailComposer(address, subject, body, false);

		ConsoleLog.instance.SendLogDump (false, RemoteSaves.LogDumpType.GenericError);
	}

	/// <summary>
	/// Finds the first part, searching categories in order, whose tag equals the given tag. It
	/// shows only that category's page and jumps straight to the question panel. If nothing
	/// matches, the view is left unchanged.
	/// </summary>
	public void ShowPageWithTag (string tag)
	{
		foreach (FaqData.Category cat in GameSettings.instance._footprint.faqData._categories) {
			foreach (FaqData.SectionPart part in cat._parts) {
				if (part._tag != tag) {
					continue;
				}
				foreach (FaqPage page in _pages) {
					if (page._userData == cat) {
						page.gameObject.SetActive (true);
					} else {
						page.gameObject.SetActive (false);
					}
				}
				ShowQuestion (part, true);
				return;
			}
		}
	}

	private void Init (FaqData data)
	{
		this.CreateCategoryButtons (data);
		this.CreatePages (data);
	}

	private void CreateCategoryButtons(FaqData data)
	{
		foreach (FaqData.Category category in data._categories)
		{
			FaqCategoryButton button = UnityEngine.Object.Instantiate<FaqCategoryButton>(_faqButtonPrefab);
			button.gameObject.SetActive(true);
			UITools.ParentToStretched(button.transform, _buttonsRoot);
			button.Init(category);
			button.OnClick += this.CategoryOnClick;
		}
	}

	private void CreatePages(FaqData data)
	{
		foreach (FaqData.Category data2 in data._categories)
		{
			this.CreateCategory(data2);
		}
	}

	/// <summary>
	/// Each page is active only while it is parented and initialised. Every page starts hidden
	/// until a category is chosen.
	/// </summary>
	private void CreateCategory (FaqData.Category cat)
	{
		FaqPage page = UnityEngine.Object.Instantiate<FaqPage>(this._faqPagePrefab);
		page.gameObject.SetActive (true);
		UITools.ParentToStretched (page.transform, this._pagesRoot);
		page.Init (this, cat);
		page.OnClick += this.CategoryButtonOnClick;
		page.gameObject.SetActive (false);
		this._pages.Add (page);
	}

	/// <summary>
	/// Each question button on a page carries its SectionPart in _userData. The question is shown
	/// with the animated scroll.
	/// </summary>
	private void CategoryButtonOnClick(FaqPage page, FaqCategoryButton button)
	{
		FaqData.SectionPart part = (button._userData as FaqData.SectionPart);
		this.ShowQuestion (part, false);
	}

	private void CategoryOnClick (FaqCategoryButton button)
	{
		FaqData.Category category = button._userData as FaqData.Category;
		foreach (FaqPage page in _pages) {
			if (page._userData == category) {
				page.gameObject.SetActive (true);
			} else {
				page.gameObject.SetActive (false);
			}
		}

		this.ScrollToPage (1, false);
	}

	/// <summary>
	/// Exactly one of the two body boxes is left active, chosen by the part's tag.
	/// </summary>
	private void ShowQuestion (FaqData.SectionPart part, bool immediate = false)
	{
		this.ScrollToPage (2, immediate);
		this._quesitonTitle.text = part._title;
		TextBoxProxy textBoxProxy = null;

		if (part._tag == CENTERED_TAG)
		{
			textBoxProxy = this._questionBodyCentered;
			this._questionBody.gameObject.SetActive(false);
		}
		else
		{
			textBoxProxy = this._questionBody;
			this._questionBodyCentered.gameObject.SetActive(false);
		}
		textBoxProxy.gameObject.SetActive (true);
		textBoxProxy.text = part._body;
		this.CreateLinks (part);
	}

	/// <summary>
	/// The list view's width spans three panels, so panel n sits at x = -width/3·n. For example, a
	/// width of 2400 and index 2 give x = -1600. The animated path first kills any tween with this
	/// instance's id, so rapid clicks never leave two tweens moving the view, then tweens over 0.3
	/// seconds.
	/// </summary>
	private void ScrollToPage (int pageIndex, bool immediate = false)
	{
		if (immediate) {
			this._listView.anchoredPosition = new UnityEngine.Vector2 (-this._listView.sizeDelta.x / 3f * pageIndex, 0f);
		} else {
			DG.Tweening.DOTween.Kill (base.GetInstanceID (), false);
			this._listView.DOAnchorPos (new UnityEngine.Vector2 (-this._listView.sizeDelta.x / 3f * pageIndex, 0f), 0.3f, false).SetId (base.GetInstanceID ());
		}
	}

	public void QuestionBackOnClick ()
	{
		this.ScrollToPage (1, false);
	}

	public void CategoryBackOnClick ()
	{
		this.ScrollToPage (0, false);
	}

	/// <summary>
	/// Buttons with style Normal use the normal prefab, and every other style uses the link prefab.
	/// SetParent with false keeps the prefab's local layout rather than its world position.
	/// </summary>
	private void CreateLinks (FaqData.SectionPart part)
	{
		foreach (LinkButton link in _links) {
			UnityEngine.Object.Destroy (link.gameObject);
		}

		_links.Clear ();

		foreach (LinkButton.Data data in part._links) {
			LinkButton prefab = _linkButtonPrefab;
			switch (data._style) {
			case LinkButton.Data.Style.Normal:
				prefab = _normalButtonPrefab;
				break;
			}

			LinkButton button = UnityEngine.Object.Instantiate (prefab);
			button.gameObject.SetActive (true);
			button.transform.SetParent (_linksRoot, false);

			button.Init (data, this);

			_links.Add (button);
		}
	}
}
