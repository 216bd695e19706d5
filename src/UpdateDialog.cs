using UnityEngine;

/// <summary>
/// Tells the player that a newer version of the app is out. A required update can't be closed: the
/// only way on is the store. An optional one can be closed, and is not offered again for this
/// version.
/// </summary>
public class UpdateDialog : WindowV2
{
	public enum Mode
	{
		Required,
		Optional,
	}

	public static UpdateDialog instance;

	public GameObject _closeButton;
	public GameObject _noThanksButton;
	public TextBoxProxy _bodyText;
	[Multiline] public string _requiredText = "A new version is required to keep playing.";
	[Multiline] public string _optionalText = "A new version is available!";

	public Mode _mode { get; private set; }

	void Awake()
	{
		instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (instance == this)
		{
			instance = null;
		}
	}

	public void SetData(Mode mode)
	{
		_mode = mode;
		bool optional = mode == Mode.Optional;
		if (_closeButton != null)
		{
			_closeButton.SetActive(optional);
		}
		if (_noThanksButton != null)
		{
			_noThanksButton.SetActive(optional);
		}
		if (_bodyText != null)
		{
			_bodyText.text = optional ? _optionalText : _requiredText;
		}
	}

	// Shown in a full-screen window's place (UiManager.ShowNewVersionAvailableDialog), it ends the
	// state transition begun for it once it has shown, as a full-screen window does.
	protected override void OnAfterShow()
	{
		base.OnAfterShow();
		UiManager.instance._inStateTransition = false;
	}

	protected override bool CanHide()
	{
		return _mode == Mode.Optional;
	}

	public void UpgradeClicked()
	{
		NewVersionAvailableDialog.GoToAppStore();
	}

	public void NoThanksClicked()
	{
		TryHide(false);
	}

	// Only an optional update hides (CanHide): closed with whichever button, its version is not
	// offered again.
	protected override void OnBeforeHide()
	{
		base.OnBeforeHide();
		DataPersister.instance._log.nextOptionalVersionForDialog = RemoteSaves.instance._versionOptional + 1;
	}
}
