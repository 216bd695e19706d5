using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's client of its own server: cloud saves (and with them the guid, tuning data and
/// server time), version and connection checks, log dumps and user errors, receipts, gifts,
/// tournaments, win notifications and social network and device registration. Requests are form
/// posts built from PostData (or LeaderboardScore) through WWW; answers are JSON, and the messages
/// that carry a hash are checked before they are used.
/// The server's address comes from the GAME_SERVER_URL setting (this machine); the server switch
/// picks a path on it, and Local a machine set with _localIp.
/// </summary>
public class RemoteSaves : MonoBehaviour
{
	/// <summary>
	/// Prod is 3, the server a new log (PersistedDataLog.serverTypeOverride) starts on.
	/// </summary>
	public enum ServerType
	{
		Local,
		Dev,
		Stage,
		Prod
	}

	public enum LogDumpType
	{
		GenericError,
		Manual,
		OOS,
		StartupCrash
	}

	public enum RegisterSocialNetworkResponse
	{
		Error,
		FoundExistingGuid,
		RegisteredGuid
	}

	public static RemoteSaves instance;

	/// <summary>
	/// Where the game server runs; nothing but this machine is ever named.
	/// </summary>
	public const string SERVER_URL_SETTING = "GAME_SERVER_URL";
	const string DEFAULT_SERVER_URL = "http://127.0.0.1:8080";

	public static ServerType _server = ServerType.Prod;
	/// <summary>
	/// The address of the local server (the "local_ip" console command sets it); it listens on the
	/// game server's port.
	/// </summary>
	public static string _localIp = "127.0.0.1";
	public static int _localServerCounter;

	/// <summary>
	/// True until the first save has reached the server: no other save is made before it.
	/// </summary>
	public static bool _firstSave = true;
	/// <summary>
	/// Shows the update dialog on the next version check even when no newer version exists.
	/// </summary>
	public static bool _forceUpdate;
	/// <summary>
	/// Saves made during the first minute of play register this device for the save's guid, and
	/// find the guid this device played with before.
	/// </summary>
	public const float DEVICEID_GUID_REGISTER_GAME_START_TIME = 60f;

	const float GIFT_CHECK_INTERVAL = 300f;
	const int MAX_QUEUED_USER_ERRORS = 10;

	public bool _saving;
	public float _nextGiftCheckTime;
	public int _versionRequired;
	public int _versionOptional;

	List<UserError> _userErrors = new List<UserError>();

	class UserError
	{
		public string type;
		public string message;
		public DateTime date;
	}

	#region Hosts

	static string ServerUrl
	{
		get
		{
			string url = Environment.GetEnvironmentVariable(SERVER_URL_SETTING);
			return string.IsNullOrEmpty(url) ? DEFAULT_SERVER_URL : url.TrimEnd('/');
		}
	}

	public static string SAVE_HOST
	{
		get
		{
			if (_server == ServerType.Local)
			{
				Uri server = new Uri(ServerUrl);
				return string.Format("http://{0}:{1}/local", _localIp, server.Port);
			}
			return ServerUrl + "/" + _server.ToString().ToLowerInvariant();
		}
	}

	/// <summary>
	/// The downloads' server, which also knows the versions of the app.
	/// </summary>
	public static string VERSION_HOST { get { return SAVE_HOST + "/files"; } }
	public static ServerType _s3Server { get { return _server; } }
	public static string TOURNAMENTS_URL { get { return SAVE_HOST + "/Tournaments"; } }
	public static string USER_TRACKING_DATA_URL { get { return SAVE_HOST + "/Tracking"; } }
	public static string IAP_SUBSCRIPTION_URL { get { return SAVE_HOST + "/Subscriptions"; } }
	public static string ANDROID_STORE_URL { get { return "market://details?id=" + GameConsts.BUNDLE_ID; } }
	public static string ANDROID_STORE_URL_ALTERNATE { get { return "https://play.google.com/store/apps/details?id=" + GameConsts.BUNDLE_ID; } }

	#endregion

	void Awake()
	{
		instance = this;
	}

	public void SetServerType(ServerType serverType)
	{
		_server = serverType;
	}

	/// <summary>
	/// Forgets the state of requests under way, when the game's data is reset.
	/// </summary>
	public void ResetData()
	{
		_saving = false;
		_nextGiftCheckTime = 0f;
		_userErrors.Clear();
	}

	#region Requests

	/// <summary>
	/// A request's outcome: the answer's text, or the error of a request that got no answer or
	/// was refused.
	/// </summary>
	class Answer
	{
		public string text;
		public string error;
	}

	IEnumerator Post(string url, WWWForm form, Answer answer)
	{
		WWW www = new WWW(url, form);
		yield return www;
		if (www.error.IsNotEmpty())
		{
			answer.error = www.error;
			FC.Debug.LogWarning("RemoteSaves: " + url + " failed: " + www.error);
		}
		else
		{
			answer.text = www.text;
		}
	}

	static PostData NewPostData()
	{
		PostData pd = new PostData(true);
		if (_server != ServerType.Prod)
		{
			pd.env = _server.ToString().ToLowerInvariant();
		}
		return pd;
	}

	/// <summary>
	/// Parses an answer; null for a request that failed or an answer that can't be read.
	/// </summary>
	static T ParseAnswer<T>(Answer answer, string what) where T : class
	{
		if (answer.error != null || answer.text.IsEmpty())
		{
			return null;
		}
		T result = HelperMethods.ParseJson<T>(answer.text);
		if (result == null)
		{
			FC.Debug.LogError("RemoteSaves." + what + ": can't read the answer: " + answer.text);
		}
		return result;
	}

	/// <summary>
	/// Parses a hashed answer, and checks it against the request's random id.
	/// </summary>
	static T ParseValidatedAnswer<T>(Answer answer, int rid, string what) where T : ValidatingMessage
	{
		T result = ParseAnswer<T>(answer, what);
		if (result != null && !result.ValidateMessage(rid))
		{
			FC.Debug.LogError("RemoteSaves." + what + ": the answer failed validation");
			return null;
		}
		return result;
	}

	#endregion

	#region Saves

	/// <summary>
	/// Uploads the save (its checksum first, then its json, as on disk). The answer assigns the
	/// guid of a new player or finds the save this device played before, and brings tuning data
	/// when asked for, on the first save, or while the game holds none (a loaded or kept cloud save
	/// clears TuningDataManager._tuningDataDownloaded to force a refresh).
	/// </summary>
	public void Save(string json, int rid, string validatingMessage, bool forceGetTuningData)
	{
		StartCoroutine(SaveCor(json, rid, validatingMessage, forceGetTuningData || _firstSave || (TuningDataManager.instance != null && !TuningDataManager.instance._tuningDataDownloaded)));
	}

	IEnumerator SaveCor(string json, int rid, string validatingMessage, bool getTuningData)
	{
		_saving = true;

		PostData pd = NewPostData();
		pd.rid = rid;
		pd.json = validatingMessage + json;
		WWWForm form = pd.HashMessageAndGetForm();
		form.AddField("tuning", getTuningData ? 1 : 0);
		bool getGifts = Time.realtimeSinceStartup >= _nextGiftCheckTime;
		if (getGifts)
		{
			_nextGiftCheckTime = Time.realtimeSinceStartup + GIFT_CHECK_INTERVAL;
			form.AddField("gifts", 1);
		}
		// The save also asks for what the game waits on: the quest list, the promos, and spins for
		// a theme ("all" for every theme); they come back in the answer's ql, p and s.
		if (QuestManager.ShouldGetQuestsWithSave())
		{
			form.AddField("quests", 1);
		}
		if (PromoManager.ShouldGetPromosWithSave())
		{
			form.AddField("promos", 1);
		}
		string spinsThemeId = ServerSpinsManager.RequestedThemeSpins();
		if (spinsThemeId.IsNotEmpty())
		{
			form.AddField("spins", spinsThemeId);
		}

		Answer answer = new Answer();
		yield return StartCoroutine(Post(SAVE_HOST + "/Save", form, answer));
		_saving = false;

		SaveResponse response = ParseAnswer<SaveResponse>(answer, "Save");
		if (response == null)
		{
			if (getGifts)
			{
				_nextGiftCheckTime = 0f;
			}
			if (_firstSave)
			{
				// Nothing is saved before the first save has been answered: show that there is no
				// connection; the dialog checks again until there is.
				Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.NoInternet, "RemoteSaves.Save: " + (answer.error ?? "bad answer"));
			}
			yield break;
		}

		WriteLastSaveResponse(answer.text);
		if (response.gr != null && !GotGuidResponse(response.gr, rid))
		{
			yield break;
		}

		_firstSave = false;
		if (response.saveVersion > 0)
		{
			// The server counts the saves it has of this guid; an upload carries the count it knows.
			DataPersister.instance._data.versionNumber = response.saveVersion;
		}
		FlushUserErrors();

		if (response.t != null)
		{
			if (TuningDataManager.instance != null)
			{
				TuningDataManager.instance.GotTuningData(response.t);
			}
			else
			{
				TuningDataManager._data = response.t;
			}
		}
		if (response.dt != null && DynamicTuningManager.instance != null)
		{
			DynamicTuningManager.instance.GotTuningData(response.dt);
		}
		if (response.p != null)
		{
			PromoManager.GotPromos(response.p);
		}
		if (response.b != null && Brain.instance._piggyBankModel != null)
		{
			Brain.instance._piggyBankModel.GotTuningData(response.b);
		}
		if (response.tl != null && TournamentDataManager.instance != null)
		{
			TournamentDataManager.instance.GotTournaments(SetupTournaments(response.tl));
		}
		if (response.gi != null && FreeGiftManager.instance != null)
		{
			FreeGiftManager.instance.GiftsReceived(response.gi);
		}
		if (response.s != null)
		{
			ServerSpinsManager.SpinsReceived(response.s);
		}
		if (response.ql.IsNotEmpty() && QuestManager.instance != null)
		{
			StartCoroutine(GotQuestDataCor(response.ql));
		}

		// A new player's guid has just come: the server learns who plays on this device.
		HelperMethods.LaunchedGameAndGuidHasBeenSet(DataPersister.instance._data.guid);

	}

	/// <summary>
	/// The quest list hooks the slot machine's events, so a list that comes while the game is still
	/// loading waits for the loading chain (GameLoadingManager) to have made the machine.
	/// </summary>
	IEnumerator GotQuestDataCor(string questList)
	{
		while (!GameLoadingManager._loaded)
		{
			yield return null;
		}
		QuestManager.instance.GotQuestData(questList);
	}

	/// <summary>
	/// The guid part of a save's answer: a guid for a new player, the guid and save this device
	/// (or social id) played with before, or the device the server has for our guid. False when
	/// the answer can't be trusted.
	/// </summary>
	bool GotGuidResponse(GuidResponse gr, int rid)
	{
		if (!gr.ValidateMessage(rid))
		{
			FC.Debug.LogError("RemoteSaves: guid answer failed validation");
			return false;
		}

		PersistedData data = DataPersister.instance._data;
		if (gr.guid.IsEmpty() || gr.guid == data.guid)
		{
			if (gr.deviceId.IsNotEmpty() && gr.deviceId != HelperMethods.DeviceId)
			{
				FC.Debug.Log("RemoteSaves: the server has another device for this guid: " + gr.deviceId);
				UiManager.instance.ShowDeviceGuidConflictScreen();
			}
			return true;
		}

		if (gr.hasData && gr.pdJson.IsNotEmpty())
		{
			// A new install loads its old save at once; a player who has played here chooses.
			FC.Debug.Log("RemoteSaves: found an existing save for guid " + gr.guid);
			string pdJson = EncryptedMessage.StaticGetDecryptedMessage(gr.pdJson);
			UiManager.instance.GotExistingGuidSoShowDialogAndLoadExistingSave(gr.guid, data.guid.IsEmpty(), pdJson, -1);
			return true;
		}

		FC.Debug.Log("RemoteSaves: new guid " + gr.guid);
		data.guid = gr.guid;
		return true;
	}

	/// <summary>
	/// The answer to the last save is kept beside the save files (DataPersister copies and
	/// deletes it with them).
	/// </summary>
	static void WriteLastSaveResponse(string text)
	{
		try
		{
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "Cache.exe"), text);
		}
		catch (Exception e)
		{
			FC.Debug.LogWarning("RemoteSaves: can't write the last save answer: " + e.Message);
		}
	}

	/// <summary>
	/// Makes this device the one of our guid on the server.
	/// </summary>
	public void RegisterGuid(Action onDone)
	{
		StartCoroutine(RegisterGuidCor(onDone));
	}

	IEnumerator RegisterGuidCor(Action onDone)
	{
		PostData pd = NewPostData();
		pd.registerDevice = 1;
		Answer answer = new Answer();
		yield return StartCoroutine(Post(SAVE_HOST + "/RegisterGuid", pd.HashMessageAndGetForm(), answer));
		if (answer.error != null)
		{
			Brain.instance.ShowGenericErrorMessage("Error: could not reach the server. Please check your internet connection.");
			yield break;
		}
		if (onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// Links a social network id to our guid, or finds the guid (and save) it is linked to.
	/// </summary>
	public void RegisterSocialNetworkId(string snId, SocialNetworkType type, Action<RegisterSocialNetworkResponse> cb = null)
	{
		StartCoroutine(RegisterSocialNetworkIdCor(snId, type, cb));
	}

	IEnumerator RegisterSocialNetworkIdCor(string snId, SocialNetworkType type, Action<RegisterSocialNetworkResponse> cb)
	{
		PostData pd = NewPostData();
		pd.snId = snId;
		pd.snType = (int)type;
		Answer answer = new Answer();
		yield return StartCoroutine(Post(SAVE_HOST + "/RegisterSocialNetwork", pd.HashMessageAndGetForm(), answer));

		RegisterSocialNetworkResponse result = RegisterSocialNetworkResponse.Error;
		GuidResponse gr = ParseValidatedAnswer<GuidResponse>(answer, pd.rid, "RegisterSocialNetworkId");
		if (gr != null && gr.guid.IsNotEmpty())
		{
			if (gr.guid == DataPersister.instance._data.guid)
			{
				result = RegisterSocialNetworkResponse.RegisteredGuid;
			}
			else
			{
				result = RegisterSocialNetworkResponse.FoundExistingGuid;
				if (gr.hasData && gr.pdJson.IsNotEmpty())
				{
					UiManager.instance.GotExistingGuidSoShowDialogAndLoadExistingSave(gr.guid, false, EncryptedMessage.StaticGetDecryptedMessage(gr.pdJson), -1);
				}
			}
		}
		if (cb != null)
		{
			cb(result);
		}
	}

	public void RegisterPushToken(string token)
	{
		StartCoroutine(RegisterPushTokenCor(token));
	}

	IEnumerator RegisterPushTokenCor(string token)
	{
		WWWForm form = NewPostData().HashMessageAndGetForm();
		form.AddField("token", token);
		Answer answer = new Answer();
		yield return StartCoroutine(Post(SAVE_HOST + "/PushToken", form, answer));
		if (answer.error == null)
		{
			DataPersister.instance._data.pushNotifToken = token;
		}
	}

	/// <summary>
	/// Reports the player active once a (server) day.
	/// </summary>
	public void ReportDau()
	{
		PersistedDataLog log = DataPersister.instance._log;
		if (log == null || ServerTimeManager.instance == null || !ServerTimeManager.instance._hasServerTime)
		{
			return;
		}
		DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow();
		if (now < log.nextDauDate)
		{
			return;
		}
		log.nextDauDate = now.Date.AddDays(1);
		StartCoroutine(Post(SAVE_HOST + "/Dau", NewPostData().HashMessageAndGetForm(), new Answer()));
	}

	/// <summary>
	/// Puts the player in another test variant; the next tuning data is the variant's.
	/// </summary>
	public void ChangeVariant(string variant)
	{
		StartCoroutine(ChangeVariantCor(variant));
	}

	IEnumerator ChangeVariantCor(string variant)
	{
		PostData pd = NewPostData();
		pd.forcePromo = variant;
		Answer answer = new Answer();
		yield return StartCoroutine(Post(SAVE_HOST + "/Variant", pd.HashMessageAndGetForm(), answer));
		FC.Debug.Log("RemoteSaves.ChangeVariant: " + variant + " " + (answer.error ?? answer.text));
		if (answer.error == null)
		{
			TuningDataManager.ResetCheckTime();
			DataPersister.instance.SaveData(true, true);
		}
	}

	#endregion

	#region Connection and version

	/// <summary>
	/// Asks the server whether it can be reached. Without a connection the "no internet" dialog
	/// shows (and checks again); with one it goes away, and a first save that failed is sent again.
	/// </summary>
	public void CheckConnection(Action<bool> cb = null)
	{
		StartCoroutine(CheckConnectionCor(cb));
	}

	IEnumerator CheckConnectionCor(Action<bool> cb)
	{
		WWW www = new WWW(SAVE_HOST + "/Ping");
		yield return www;
		bool connected = www.error.IsEmpty();
		if (!connected)
		{
			FC.Debug.Log("RemoteSaves.CheckConnection: " + www.error);
			Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.NoInternet, "RemoteSaves.CheckConnection: " + www.error);
		}
		else
		{
			DownloadingAndErrorDialog dialog = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.NoInternet);
			if (dialog != null)
			{
				dialog.HideImmediately();
			}
			if (_firstSave && !_saving && DataPersister.instance != null && DataPersister.instance._allowSaves)
			{
				DataPersister.instance.SaveToServer(true, false, true);
			}
		}
		if (cb != null)
		{
			cb(connected);
		}
	}

	/// <summary>
	/// Asks which versions of the app the server still supports. An older app than the required
	/// version must update; a newer optional version is offered once.
	/// </summary>
	public void CheckVersion()
	{
		StartCoroutine(CheckVersionCor());
	}

	class VersionInfo
	{
		public int required;
		public int optional;
	}

	IEnumerator CheckVersionCor()
	{
		WWW www = new WWW(VERSION_HOST + "/version?v=" + AppVersion._VersionNumber);
		yield return www;
		VersionInfo info = www.error.IsEmpty() ? HelperMethods.ParseJson<VersionInfo>(www.text) : null;
		if (info == null)
		{
			FC.Debug.LogWarning("RemoteSaves.CheckVersion: " + (www.error ?? www.text));
			yield break;
		}

		_versionRequired = info.required;
		_versionOptional = info.optional;
		int version = AppVersion._VersionNumber;
		if (_versionRequired > version)
		{
			UiManager.instance.ShowNewVersionAvailableDialog(true);
		}
		else if (_forceUpdate ||
			(_versionOptional > version && _versionOptional >= DataPersister.instance._log.nextOptionalVersionForDialog))
		{
			UiManager.instance.ShowNewVersionAvailableDialog(false);
		}
	}

	#endregion

	#region Logs and errors

	public void UploadLogDump(string logDump, LogDumpType logDumpType, string message)
	{
		PostData pd = NewPostData();
		pd.log = logDump;
		pd.isError = logDumpType.ToString();
		pd.forcePromo = message;
		StartCoroutine(Post(SAVE_HOST + "/LogDump", pd.HashMessageAndGetForm(), new Answer()));
	}

	/// <summary>
	/// User errors are sent together, with the next save or once enough have gathered; sendNow
	/// sends them at once.
	/// </summary>
	public void UploadUserError(string type, string message, bool sendNow = false)
	{
		FC.Debug.LogWarning("UserError: " + type + ": " + message);
		_userErrors.Add(new UserError { type = type, message = message, date = DateTime.UtcNow });
		if (sendNow || _userErrors.Count >= MAX_QUEUED_USER_ERRORS)
		{
			FlushUserErrors();
		}
	}

	void FlushUserErrors()
	{
		if (_userErrors.Count == 0)
		{
			return;
		}
		PostData pd = NewPostData();
		pd.isError = "1";
		pd.json = HelperMethods.WriteJson(_userErrors.ToArray());
		_userErrors.Clear();
		StartCoroutine(Post(SAVE_HOST + "/UserErrors", pd.HashMessageAndGetForm(), new Answer()));
	}

	/// <summary>
	/// Sends who the player is and what device they play on.
	/// </summary>
	public void UploadUserTrackingData()
	{
		UserTrackingData._instance.UpdateData();
		PostData pd = NewPostData();
		pd.json = HelperMethods.WriteJson(UserTrackingData._instance);
		StartCoroutine(Post(USER_TRACKING_DATA_URL + "/user", pd.HashMessageAndGetForm(), new Answer()));
	}

	#endregion

	#region Purchases and gifts

	/// <summary>
	/// Has the server check a store receipt. Only an answer for this receipt, guid and device,
	/// whose hash checks, and that says valid, counts as a success.
	/// </summary>
	public void VerifyReceipt(IapSignatureCheck check)
	{
		StartCoroutine(VerifyReceiptCor(check));
	}

	IEnumerator VerifyReceiptCor(IapSignatureCheck check)
	{
		string orderId = check.orderId;
		IAPReceiptVerificationRequest request = new IAPReceiptVerificationRequest
		{
			receipt = check.token,
			txId = orderId,
			sku = check.sku,
			quantity = 1,
			json = check.json,
			userId = DataPersister.instance._data.guid,
			signature = check.signature
		};
		PostData pd = NewPostData();
		WWWForm form = pd.HashMessageAndGetForm();
		form.AddField("receipt", HelperMethods.WriteJson(request));
		Answer answer = new Answer();
		yield return StartCoroutine(Post(SAVE_HOST + "/VerifyReceipt", form, answer));

		if (answer.error != null)
		{
			check.Error("receipt verification failed: " + answer.error);
			yield break;
		}
		ReceiptVerificationResponse response = ParseValidatedAnswer<ReceiptVerificationResponse>(answer, pd.rid, "VerifyReceipt");
		if (response == null
			|| response.receiptId != orderId
			|| response.guid != DataPersister.instance._data.guid
			|| response.deviceId != HelperMethods.DeviceId)
		{
			check.Error("receipt verification: bad answer");
		}
		else if (!response.valid)
		{
			check.Error("receipt verification: receipt not valid");
		}
		else
		{
			check.Success();
		}
	}

	public void ClaimFreeGift(string giftGuid, double quantity, string extraData)
	{
		PostData pd = NewPostData();
		pd.giftGuid = giftGuid;
		WWWForm form = pd.HashMessageAndGetForm();
		form.AddField("quantity", quantity.ToString("R"));
		if (extraData != null)
		{
			form.AddField("extraData", extraData);
		}
		StartCoroutine(Post(SAVE_HOST + "/ClaimGift", form, new Answer()));
	}

	/// <summary>
	/// Claims the gift of a shared link; the gifts it gives arrive like the server's other gifts.
	/// </summary>
	public void ClaimActionLink(string linkId, string playerGuid)
	{
		StartCoroutine(ClaimActionLinkCor(linkId, playerGuid));
	}

	IEnumerator ClaimActionLinkCor(string linkId, string playerGuid)
	{
		PostData pd = NewPostData();
		pd.giftGuid = linkId;
		pd.snId = playerGuid;
		Answer answer = new Answer();
		yield return StartCoroutine(Post(SAVE_HOST + "/ClaimActionLink", pd.HashMessageAndGetForm(), answer));
		FreeGiftResponse gifts = ParseAnswer<FreeGiftResponse>(answer, "ClaimActionLink");
		if (gifts != null && FreeGiftManager.instance != null)
		{
			FreeGiftManager.instance.GiftsReceived(gifts);
		}
	}

	/// <summary>
	/// The link a friend is invited with; type tells where it was shared.
	/// </summary>
	public string GetFriendInviteUrl(int type)
	{
		return string.Format("{0}/Invite?g={1}&t={2}", SAVE_HOST, WWW.EscapeURL(DataPersister.instance._data.guid), type);
	}

	public void GetWinNotifications(Action<WinNotif[]> cb)
	{
		StartCoroutine(GetListCor(SAVE_HOST + "/WinNotifications", NewPostData().HashMessageAndGetForm(), cb));
	}

	IEnumerator GetListCor<T>(string url, WWWForm form, Action<T[]> cb) where T : class
	{
		Answer answer = new Answer();
		yield return StartCoroutine(Post(url, form, answer));
		T[] items = ParseAnswer<T[]>(answer, url);
		if (cb != null)
		{
			cb(items);
		}
	}

	#endregion

	#region Tournaments

	public void GetTournaments(Action<Tournament[]> cb, bool firstLoad)
	{
		WWWForm form = NewPostData().HashMessageAndGetForm();
		form.AddField("first", firstLoad ? 1 : 0);
		StartCoroutine(GetListCor<Tournament>(TOURNAMENTS_URL + "/List", form, list => cb(list == null ? null : SetupTournaments(list))));
	}

	/// <summary>
	/// The listed tournaments that pass their hash check, each set up once (Tournament.SetupData).
	/// </summary>
	static Tournament[] SetupTournaments(Tournament[] list)
	{
		List<Tournament> valid = new List<Tournament>();
		foreach (Tournament tournament in list)
		{
			if (tournament != null && tournament.ValidateMessage())
			{
				tournament.SetupData();
				valid.Add(tournament);
			}
		}
		return valid.ToArray();
	}

	public void GetPayoutWithKeyForTournament(Action<TournamentPayoutLevel[]> cb, string key)
	{
		WWWForm form = NewPostData().HashMessageAndGetForm();
		form.AddField("k", GameGenieHelper.RestoreTournamentTheme(key));
		StartCoroutine(GetListCor(TOURNAMENTS_URL + "/Payouts", form, cb));
	}

	/// <summary>
	/// The ranks around the player's: before ranks above it and after below it.
	/// </summary>
	public void GetResultsForTournament(Action<LeaderboardRank[]> cb, string key, int before, int after)
	{
		WWWForm form = NewPostData().HashMessageAndGetForm();
		form.AddField("k", GameGenieHelper.RestoreTournamentTheme(key));
		form.AddField("before", before);
		form.AddField("after", after);
		StartCoroutine(GetListCor(TOURNAMENTS_URL + "/Results", form, cb));
	}

	public void PostTournamentScore(Action<LeaderboardResponse> cb, string key, double score, double bet, Action<ProgressiveTournamentResponse> progressiveCb)
	{
		StartCoroutine(PostTournamentScoreCor(cb, key, score, bet, progressiveCb));
	}

	public void PostTournamentScoreFinal(Action<TournamentUserScore> cb, string key, double score, double totalBetAmount)
	{
		StartCoroutine(PostTournamentScoreFinalCor(cb, key, score, totalBetAmount));
	}

	static LeaderboardScore NewScore(string key, double score, double bet, out WWWForm form)
	{
		LeaderboardScore ls = new LeaderboardScore
		{
			t = GameGenieHelper.RestoreTournamentTheme(HelperMethods.CurrentSlotMachineName),
			b = bet,
			d = HelperMethods.DeviceId,
			g = DataPersister.instance._data.guid,
			k = GameGenieHelper.RestoreTournamentTheme(key),
			m = "sga",
			s = score,
			v = AppVersion._VersionNumber,
			rid = UnityEngine.Random.Range(int.MinValue, int.MaxValue)
		};
		ls.SetHash();

		form = new WWWForm();
		form.AddField("t", ls.t);
		form.AddField("b", ls.b.ToString("r"));
		form.AddField("d", ls.d);
		form.AddField("g", ls.g);
		form.AddField("j", ls.j.ToString());
		form.AddField("k", ls.k);
		form.AddField("m", ls.m);
		form.AddField("s", ls.s.ToString("r"));
		form.AddField("v", ls.v.ToString());
		form.AddField("rid", ls.rid.ToString());
		form.AddField("hash", ls.hash);
		return ls;
	}

	IEnumerator PostTournamentScoreCor(Action<LeaderboardResponse> cb, string key, double score, double bet, Action<ProgressiveTournamentResponse> progressiveCb)
	{
		WWWForm form;
		LeaderboardScore ls = NewScore(key, score, bet, out form);
		Answer answer = new Answer();
		yield return StartCoroutine(Post(TOURNAMENTS_URL + "/PostScore", form, answer));

		LeaderboardResponse response = ParseAnswer<LeaderboardResponse>(answer, "PostTournamentScore");
		if (response != null)
		{
			response.Setup();
		}
		if (cb != null)
		{
			cb(response);
		}

		if (progressiveCb != null)
		{
			Answer progressive = new Answer();
			yield return StartCoroutine(Post(TOURNAMENTS_URL + "/PostProgressiveScore", form, progressive));
			ProgressiveTournamentResponse pr = ParseValidatedAnswer<ProgressiveTournamentResponse>(progressive, ls.rid, "PostTournamentScore");
			if (pr != null)
			{
				progressiveCb(pr);
			}
		}
	}

	IEnumerator PostTournamentScoreFinalCor(Action<TournamentUserScore> cb, string key, double score, double totalBetAmount)
	{
		WWWForm form;
		LeaderboardScore ls = NewScore(key, score, totalBetAmount, out form);
		form.AddField("final", 1);
		Answer answer = new Answer();
		yield return StartCoroutine(Post(TOURNAMENTS_URL + "/PostScore", form, answer));

		TournamentUserScore result = ParseValidatedAnswer<TournamentUserScore>(answer, ls.rid, "PostTournamentScoreFinal");
		if (cb != null && result != null)
		{
			cb(result);
		}
	}

	#endregion
}
