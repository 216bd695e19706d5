/*
 * Shows a two-line cloud save prompt that stays open until the player answers. It then passes the
 * choice and the pending save data to a callback. SetData clears the answered state and stores the
 * callback and the save details. Either button marks the dialog done, asks it to hide, and calls
 * the callback once, with p1 true for yes and false for no.
 */
using System;
using TMPro;

public class CloudSyncDialog : WindowV2
{
	public class CloudSyncData
	{
		public bool p1;

		public string newSaveJson;

		public string newSaveGuid;

		public int newSaveRid;

		public int newSaveVersion;
	}

	public TextMeshProUGUI _bodyText1;

	public TextMeshProUGUI _bodyText2;

	public Action<CloudSyncData> _dialogClosedCb;

	public CloudSyncData _cloudSyncData;

	private bool _done;

	public static CloudSyncDialog instance;

	protected override void OnBeforeShow()
	{
		instance = this;
	}

	/// <summary>
	/// Hiding is refused until a button has been pressed.
	/// </summary>
	protected override bool CanHide()
	{
		return _done;
	}

	public void SetData(string bodyText1, string bodyText2, Action<CloudSyncData> callback, string newSaveJson, string newSaveGuid, int newSaveRID, int newSaveVersion)
	{
		ZENLANIX.Debug.Log("CloudSyncDialog.SetData cb=" + (callback != null));
		_done = false;
		_bodyText1.text = bodyText1;
		_bodyText2.text = bodyText2;
		_dialogClosedCb = callback;
		_cloudSyncData = new CloudSyncData();
		_cloudSyncData.newSaveGuid = newSaveGuid;
		_cloudSyncData.newSaveJson = newSaveJson;
		_cloudSyncData.newSaveRid = newSaveRID;
		_cloudSyncData.newSaveVersion = newSaveVersion;
	}

	public void YesButtonClicked()
	{
		ZENLANIX.Debug.Log("CloudSyncDialog.YesButtonClicked cb=" + (_dialogClosedCb != null));
		// This is set before TryHide so that CanHide lets the dialog close.
		_done = true;
		TryHide(false);
		if (_dialogClosedCb != null)
		{
			_cloudSyncData.p1 = true;
			_dialogClosedCb(_cloudSyncData);
			// The callback is cleared so a later click does not call it again.
			_dialogClosedCb = null;
		}
	}

	public void NoButtonClicked()
	{
		ZENLANIX.Debug.Log("CloudSyncDialog.NoButtonClicked cb=" + (_dialogClosedCb != null));
		_done = true;
		TryHide(false);
		if (_dialogClosedCb != null)
		{
			_cloudSyncData.p1 = false;
			_dialogClosedCb(_cloudSyncData);
			_dialogClosedCb = null;
		}
	}
}
