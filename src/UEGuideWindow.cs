/*
 * A tutorial popup. With a FullScreenWindowAnimator, it plays its show animation on wake and
 * follows it with a squash emphasis. Hide runs once and destroys the object after the hide
 * animation, or at once when there is no animator. Fill rewrites the bet text and pulses the
 * image.
 */
using UnityEngine;
using DG.Tweening;

public class UEGuideWindow : MonoBehaviour
{
    public TextBoxProxy _containerValue;
    public Transform _image;

    private FullScreenWindowAnimator _anim;
    private bool _isHiding = false;

    private void Awake()
    {
        _anim = GetComponent<FullScreenWindowAnimator>();
        if (_anim != null)
        {
            Show();
        }
    }

    public void Show()
    {
        if (_anim != null)
        {
            _anim.Show(this, Emphasize);
        }
    }

    public void Hide()
    {
        // Repeated Hide calls do nothing, so the destroy is queued only once.
        if (_isHiding)
        {
            return;
        }

        _isHiding = true;
        if (_anim != null)
        {
            _anim.Hide(this, () =>
            {
                Destroy(gameObject);
            });
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Fill(double newBet)
    {
        _containerValue.text = HelperMethods.ConvertToShortNumberNotation3(newBet / 10d, true);

        // Tweens are tagged with the instance id, so each Fill completes the previous pulse before
        // starting a new one instead of stacking scales.
        DOTween.Kill(GetInstanceID(), true);
        _image.DOScale(1.1f, 0.2f)
            .SetLoops(2, LoopType.Yoyo)
            .SetId(GetInstanceID());
    }

    private void Emphasize()
    {
        DOTween.Sequence()
            .Append(transform.DOScale(new Vector3(1.02f, 0.96f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo))
            .Append(transform.DOScale(new Vector3(1.007f, 1.007f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo));
    }
}
