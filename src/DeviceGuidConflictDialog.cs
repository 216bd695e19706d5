using UnityEngine;
using ZENLANIX;

//The dialog box that pops up if there's a conflict in the server's deviceGuid and the one in your save file.
//Should be a special case where you downloaded a new save file using a different device.
public class DeviceGuidConflictDialog : WindowV2
{
	/// <summary>
	/// Guards Retry so repeated taps send only one registration request.
	/// </summary>
	private bool _registering;
  private bool _canClose;
  public static DeviceGuidConflictDialog instance;

  public DeviceGuidConflictDialog()
  {

  }

  public void Awake()
  {
    instance = this;
    _canClose = false;
  }

  /// <summary>
  /// The dialog refuses to hide until registration finishes or ForceHide is called.
  /// </summary>
  protected override bool CanHide()
  {
    return _canClose;
  }

	public void Start()
	{
		_registering = false;
	}

	public void Retry()
	{
		if (!_registering)
		{
			_registering = true;
      // _registering is never reset, so after the first request later retries do nothing.
      RemoteSaves.instance.RegisterGuid(OnDoneRegistering);
		}
	}

	private void OnDoneRegistering()
	{
    _canClose = true;
    TryHide(false);
	}

  public void ForceHide()
  {
    _canClose = true;
    TryHide(false);
  }

}
