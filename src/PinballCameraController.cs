/*
 * Moves the camera transform _cam onto a marker transform, copying its position, rotation and
 * scale. The copy happens at once or as one-second DOTween tweens. LookClose chooses its marker
 * from Brain's screen settings, and LookOverall always uses _lookOverall.
 */
using UnityEngine;
using DG.Tweening;

public class PinballCameraController : MonoBehaviour
{
	public Transform									_cam;
    public Camera                                       _reelsCamera;
    public Camera                                       _camOverlay;

	public Transform									_lookClose;
    public Transform                                    _lookCloseTablet;
    public Transform                                    _lookClose3To2;

    public Transform									_lookOverall;

    private const float                                 ASPECT_RATIO_3_TO_2 = 1.5f;

    [ContextMenu("Close")]
	public void LookClose(bool instant = false)
	{
        // Widescreen takes _lookClose and anything else takes the tablet marker; an aspect of
        // about 1.5 (3:2) overrides both when _lookClose3To2 is set.
        Transform closeTransform = Brain._widescreen ? _lookClose : _lookCloseTablet;
        if (_lookClose3To2 != null && Mathf.Approximately(Brain._aspectRatio, ASPECT_RATIO_3_TO_2))
        {
            closeTransform = _lookClose3To2;
        }
        MoveTo(closeTransform, instant);
	}

	[ContextMenu("Overall")]
	public void LookOverall(bool instant = false)
	{
		MoveTo(_lookOverall, instant);
	}

	void MoveTo(Transform t, bool instant)
	{
		// Killing the tweens on _cam first keeps an earlier move from fighting this one.
		Stop();

		if (instant)
		{
			_cam.position = t.position;
			_cam.rotation = t.rotation;
            _cam.localScale = t.localScale;
		}
		else
		{
			_cam.DOMove(t.position, 1.0f);
            _cam.DORotateQuaternion(t.rotation, 1.0f);
			_cam.DOScale(t.localScale, 1.0f);
		}
	}

	void Stop()
	{
		DOTween.Kill(_cam);
	}
}
