/*
 * Full-screen dialog that offers a newer app version, dismissable only when the update is
 * optional. Awake hides both expandable sections and keeps the bottom one visible. Start shows or
 * hides the ways out according to _required. Update polls the connection check every 4.1 seconds.
 * Each button handler uploads a tracking event tagged required or optional, then acts: it closes
 * the dialog, opens a store link, or expands the hidden section with tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class NewVersionAvailableDialog: FullScreenWindow
{
	public static NewVersionAvailableDialog instance;
	public GameObject _hiddenSectionIos;
	public GameObject _hiddenSectionAndroid;
	/// <summary>
	/// Always the Android section, since Awake assigns it and nothing here selects the iOS one;
	/// ShowMoreCor reveals only this one.
	/// </summary>
	GameObject _hiddenSection;
	public GameObject _bottomSection;
	public GameObject _closeButton;
	

	public Transform _topText;
	public Transform _upgradeButton;
	public GameObject _noThanksButton;

	public bool _required = false;

	/// <summary>
	/// Time.time at which Update next polls; starting at 0 makes the first frame poll.
	/// </summary>
	public float _nextCheckTime = 0f;


	public override void Awake()
	{
		instance = this;

		_hiddenSectionAndroid.SetActive(false);
		_hiddenSectionIos.SetActive(false);
		_hiddenSection = _hiddenSectionAndroid;
		_bottomSection.SetActive(true);

		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		DoneLoading();

		// A required update hides both the no-thanks and close buttons, leaving upgrade as the
		// only path.
		if (!_required)
		{
			_noThanksButton.gameObject.SetActive(true);
			_closeButton.gameObject.SetActive(true);
		}
		else
		{
			_noThanksButton.gameObject.SetActive(false);
			_closeButton.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (Time.time >= _nextCheckTime)
		{
			// Re-assigning the static instance on each poll points it back at this dialog if it
			// was overwritten in between.
			instance = this;

			RemoteSaves.instance.CheckConnection(null);

			// With Time.time at 10, the next poll comes once Time.time reaches 14.1.
			_nextCheckTime = Time.time + 4.1f;
		}
	}

	/// <summary>
	/// Returns false only when no transition is running and the update is optional; otherwise it
	/// returns true.
	/// </summary>
	protected override bool Advance()
	{
		if (_inStateTransition) {return true;}

		if (!_required) {return false;}

		return true;
	}


	void QuitClicked()
	{
		UiManager.instance.QuitButtonPressed();
	}

	void FeedbackClicked()
	{

		// sub3 holds the version behind the dialog: the required one for a forced update, else the
		// optional one. txt_val records both versions against the literal 115, plus the device
		// model.
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug)
		                               {
			sub1 = TrackingEventSub1.download_update,
			sub2 = _required ? TrackingEventSub2.required : TrackingEventSub2.optional,
			sub3 = _required ? RemoteSaves.instance._versionRequired.ToString() : RemoteSaves.instance._versionOptional.ToString(),
			sub6 = TrackingEventSub6.feedback_click.ToString(),
			val = AppVersion.buildDateInt,
			txt_val = "req " + RemoteSaves.instance._versionRequired + " vs " + 115 + ", opt " + RemoteSaves.instance._versionOptional + ". " + SystemInfo.deviceModel,
			cnt = 1
		}, true);
		
		OptionsScreen.SendFeedback(string.Empty, "Upgrade Dialog: req " + RemoteSaves.instance._versionRequired + " vs " + 115 + ", opt " + RemoteSaves.instance._versionOptional);

	}


	void NoThanksButtonClicked()
	{
		Hide(true);

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug)
		                               {
			sub1 = TrackingEventSub1.download_update,
			sub2 = _required ? TrackingEventSub2.required : TrackingEventSub2.optional,
			sub3 = _required ? RemoteSaves.instance._versionRequired.ToString() : RemoteSaves.instance._versionOptional.ToString(),
			sub6 = TrackingEventSub6.close.ToString(),
			val = AppVersion.buildDateInt,
			cnt = 1
		}, true);

		// Stores the current optional version plus one, so an optional version of 120 stores 121.
		DataPersister.instance._log.nextOptionalVersionForDialog = RemoteSaves.instance._versionOptional + 1;
	}

	void UpgradeClicked()
	{

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug)
		                               {
			sub1 = TrackingEventSub1.download_update,
			sub2 = _required ? TrackingEventSub2.required : TrackingEventSub2.optional,
			sub3 = _required ? RemoteSaves.instance._versionRequired.ToString() : RemoteSaves.instance._versionOptional.ToString(),
			sub6 = TrackingEventSub6.click.ToString(),
			val = AppVersion.buildDateInt,
			txt_val = "req " + RemoteSaves.instance._versionRequired + " vs " + 115 + ", opt " + RemoteSaves.instance._versionOptional + ". " + SystemInfo.deviceModel,
			cnt = 1
		}, true);


		GoToAppStore();
	}

	public static void GoToAppStore()
	{
		// Upgrading stores the same threshold as declining and clears the static force flag before
		// leaving the app.
		DataPersister.instance._log.nextOptionalVersionForDialog = RemoteSaves.instance._versionOptional + 1;
		
		RemoteSaves._forceUpdate = false;
		
		ZENLANIX.Debug.Log("NewVersionAvailable: upgrade clicked");
		
		// The braces form a plain block with no platform test, so the URL is always the Android
		// store address plus a query parameter.
		string url = string.Empty;
		{
			url = RemoteSaves.ANDROID_STORE_URL;

			url += "&what=upgradeDialog";
		}
		
		Application.OpenURL(url);
	}


	void AlternateDownload()
	{
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug)
		                               {
			sub1 = TrackingEventSub1.download_update,
			sub2 = _required ? TrackingEventSub2.required : TrackingEventSub2.optional,
			sub3 = _required ? RemoteSaves.instance._versionRequired.ToString() : RemoteSaves.instance._versionOptional.ToString(),
			sub6 = TrackingEventSub6.alternate_download.ToString(),
			val = AppVersion.buildDateInt,
			txt_val = "req " + RemoteSaves.instance._versionRequired + " vs " + 115 + ", opt " + RemoteSaves.instance._versionOptional + ". " + SystemInfo.deviceModel,
			cnt = 1
		}, true);


		RemoteSaves._forceUpdate = false;
		
		ZENLANIX.Debug.Log("NewVersionAvailable: trying alternate link");
		
		// Unlike GoToAppStore, this path leaves nextOptionalVersionForDialog unchanged.
		Application.OpenURL(RemoteSaves.ANDROID_STORE_URL_ALTERNATE);
	}


	void ShowMore()
	{
		StartCoroutine(ShowMoreCor());
	}

	System.Collections.IEnumerator ShowMoreCor()
	{
		// The four 0.5-second tweens run at the same time, moving and shrinking the upgrade button
		// and the top text.
		HOTween.To(_upgradeButton, 0.5f, new TweenParms().Prop("localPosition", new Vector3(317,264,-2)).Ease(EaseType.EaseInOutQuad));

		HOTween.To(_upgradeButton, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.55f,0.6f,1)).Ease(EaseType.EaseInOutQuad));

		HOTween.To(_topText, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-447,264,-3)).Ease(EaseType.EaseInOutQuad));

		HOTween.To(_topText, 0.5f, new TweenParms().Prop("localScale", new Vector3(40,40,1)).Ease(EaseType.EaseInOutQuad));

		// Waiting 0.4 seconds lets the tweens mostly finish before no-thanks is hidden and the
		// hidden section replaces the bottom one.
		yield return new WaitForSeconds(0.4f);

		_noThanksButton.gameObject.SetActive(false);

		_hiddenSection.SetActive(true);
		_bottomSection.SetActive(false);
	}


}
