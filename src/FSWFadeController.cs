/*
 * Fades a fader image in and out around a FullScreenWindow's open and close, through callbacks
 * added in Awake and removed in OnDestroy. The image's inspector colour is kept as the shown
 * colour, and the image starts fully transparent.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(FullScreenWindow))]
public class FSWFadeController : MonoBehaviour
{
	public Image _fader;

	public float _showTime = 0.5f;

	public float _showDelay;

	public float _hideTime = 0.2f;

	public float _hideDelay;

	private FullScreenWindow _fsw;

	private Color _initialColor;

	private void Awake()
	{
		_fsw = GetComponent<FullScreenWindow>();
		_fsw.AddOnBeforeOpenCallback(OnOpen);
		_fsw.AddOnBeforeCloseCallback(OnClose);
		if (_fader != null)
		{
			_initialColor = _fader.color;
			Color initialColor = _initialColor;
			initialColor.a = 0f;
			_fader.color = initialColor;
		}
	}

	private void OnDestroy()
	{
		_fsw.RemoveOnBeforeOpenCallback(OnOpen);
		_fsw.RemoveOnBeforeCloseCallback(OnClose);
	}

	private void OnOpen()
	{
		if (_fader == null)
		{
			return;
		}
		_fader.gameObject.SetActive(true);
		_fader.color = _initialColor;
		// From() tweens up from alpha 0 to the restored colour's alpha once the delay has passed.
		_fader.DOFade(0f, _showTime).From().SetDelay(_showDelay);
	}

	public void OnClose()
	{
		if (_fader == null)
		{
			return;
		}
		// The fader is deactivated only after the fade ends; the null check covers destruction
		// mid-tween.
		_fader.DOFade(0f, _hideTime).SetDelay(_hideDelay).OnComplete(delegate
		{
			if (_fader != null)
			{
				_fader.gameObject.SetActive(false);
			}
		});
	}
}
