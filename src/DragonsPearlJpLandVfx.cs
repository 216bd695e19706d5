/*
 * Fades a frame mesh's "_alpha" shader value in and out with DOTween, optionally playing a
 * skeleton burst animation when shown; Show must cancel any pending fade-out first.
 */
using UnityEngine;
using DG.Tweening;

public class DragonsPearlJpLandVfx : MonoBehaviour {
    public MeshRenderer _frame;
    public SkeletonAnimation _vfxAnim;
    public float _fadeInTime;
    public float _fadeOutTime;

    private Material _frameMat;
    private Tween _fadeOutTween;

    void Awake() {
        // Reading .material gives this renderer its own material copy, so alpha changes don't
        // spill onto other renderers.
        _frameMat = _frame.material;
    }

    public void Show(bool playBurst) {
        // Without this, a running fade-out's OnComplete would deactivate the frame just shown.
        _fadeOutTween?.Kill();
        _fadeOutTween = null;
        _frameMat.SetFloat("_alpha", 0);
        _frame.gameObject.SetActive(true);

        DOTween.To(() => 0f, setter: a => _frameMat.SetFloat("_alpha", a), endValue: 1f, _fadeInTime).SetEase(Ease.OutQuad);
        if (playBurst) {
            SkeletonAnimation.PlayAnimation(_vfxAnim, true, null, 0.25f);
        }
    }
    public void Hide() {
        // The fade always starts from 1, and the frame is deactivated only once it completes.
        _fadeOutTween = DOTween.To(() => 1f, setter: a => _frameMat.SetFloat("_alpha", a), endValue: 0f, _fadeOutTime).SetEase(Ease.OutQuad).OnComplete(()=> {
            _frame.gameObject.SetActive(false);
        });
    }
}
