/*
 * Sends friend invites by email or SMS. Each button handler first makes sure a guid exists, then
 * logs an invite_sent tracking event and gets an invite URL. It shortens that URL in a web-request
 * coroutine run on Brain.instance, then opens the device's composer with the URL put into the
 * message template. If shortening fails, the long URL is sent instead.
 */
using System;
using System.Collections;
using UnityEngine;

public static class InviteFriends
{
	public enum FriendRequestType
	{
		None,
		Facebook,
		Email,
		TextMessage
	}

	private const string _emailSubject = "Try this fun slots game!";

	private const string _emailText = "I just played Reel Fortune and it was fantastic.<br>\nGet it now, it's FREE!<br>\n<a href=\"%URL%\">Click here from your phone or tablet to download</a>";

	private const string _smsText = "Check out this fun slots game! %URL%";

	public const string _facebookTitle = "Join me on a Reel Fortune!";

	public const string _facebookMessage = "Reel Fortune is a great new slots game I just found. Come play with me!";

	private const string BITLY_ACCESS_TOKEN = "YOUR_BITLY_ACCESS_TOKEN";

	/// <summary>
	/// ShortenUrl appends the escaped long URL at the end, then reads the response body as text and
	/// trims it.
	/// </summary>
	private const string BITLY_SHORTEL_URL = "https://api-ssl.bitly.com/v3/shorten?access_token=" + BITLY_ACCESS_TOKEN + "&format=txt&longUrl=";

	/// <summary>
	/// This is a coroutine that runs one callback after the request finishes: successCb gets the
	/// trimmed body, or errorCb runs when WWW reports an error.
	/// </summary>
	public static IEnumerator ShortenUrl(string url, Action<string> successCb, Action errorCb)
	{
		url = WWW.EscapeURL(url);
		WWW www = new WWW(BITLY_SHORTEL_URL + url);
		yield return www;
		if (www.error != null)
		{
			ZENLANIX.Debug.Log(url);
			ZENLANIX.Debug.Log(www.error);
			errorCb();
		}
		else
		{
			successCb(www.text.Trim());
		}
	}

	public static void EmailFriendButtonPressed()
	{
		if (string.IsNullOrEmpty(DataPersister.instance._data.guid))
		{
			// Re-runs this same handler once a guid appears, so tracking and the URL fetch happen
			// only once a guid exists.
			Brain.instance.StartCoroutine(WaitForGuid(EmailFriendButtonPressed));
			return;
		}
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel)
		{
			sub1 = TrackingEventSub1.email,
			sub2 = TrackingEventSub2.invite,
			sub6 = TrackingEventSub6.send.ToString(),
			cnt = 1.0,
			mmpName = "invite_sent"
		}, true);
		string url = RemoteSaves.instance.GetFriendInviteUrl(2);
		Brain.instance.StartCoroutine(ShortenUrl(url, delegate(string shortUrl)
		{
			SendEmail(shortUrl);
		}, delegate
		{
			// If shortening fails, the unshortened invite URL is sent so the invite still goes
			// out.
			SendEmail(url);
		}));
	}

	public static void SendEmail(string url)
	{
		SocialNetworkFacebook.SetPortraitEnabled();
		string body = _emailText.Replace("%URL%", url);
		EtceteraAndroid.showEmailComposer(string.Empty, _emailSubject, body, true);
	}

	public static void TextFriendButtonPressed()
	{
		if (string.IsNullOrEmpty(DataPersister.instance._data.guid))
		{
			Brain.instance.StartCoroutine(WaitForGuid(TextFriendButtonPressed));
			return;
		}
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel)
		{
			sub1 = TrackingEventSub1.sms,
			sub2 = TrackingEventSub2.invite,
			sub6 = TrackingEventSub6.send.ToString(),
			cnt = 1.0,
			mmpName = "invite_sent"
		}, true);
		string url = RemoteSaves.instance.GetFriendInviteUrl(3);
		Brain.instance.StartCoroutine(ShortenUrl(url, delegate(string shortUrl)
		{
			SendText(shortUrl);
		}, delegate
		{
			SendText(url);
		}));
	}

	private static void SendText(string url)
	{
		SocialNetworkFacebook.SetPortraitEnabled();
		string body = _smsText.Replace("%URL%", url);
		// Without an SMS composer the user sees a dialog instead, and no message is sent.
		if (EtceteraAndroid.isSMSComposerAvailable())
		{
			EtceteraAndroid.showSMSComposer(body);
		}
		else
		{
			UiManager.instance.ShowGenericDialog("SMS not enabled", "SMS is not enabled on this device", null, "OK", string.Empty, true);
		}
	}

	/// <summary>
	/// The loading dialog is shown only if the guid is missing on entry; it is hidden once the guid
	/// arrives, before cb runs.
	/// </summary>
	private static IEnumerator WaitForGuid(Action cb)
	{
		if (string.IsNullOrEmpty(DataPersister.instance._data.guid))
		{
			Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData, "inviting friends but no guid yet", null, null, null, null, false, false);
			while (string.IsNullOrEmpty(DataPersister.instance._data.guid))
			{
				// Yielding a plain value resumes the coroutine on the next frame, so the guid is
				// checked once per frame.
				yield return 1;
			}
			DownloadingAndErrorDialog dialogInst = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadingTuningData);
			if (dialogInst != null)
			{
				dialogInst.HideImmediately();
			}
		}
		cb();
	}
}
