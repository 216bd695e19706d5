/*
 * Restarts a free-spins symbol's animation each time it is enabled. It uses Spine animations when
 * single-animation objects are set and otherwise plays a sprite fade sequence, then re-shows the
 * effect object after a delay.
 */
using DG.Tweening;
using UnityEngine;

public class GoldenAxeFreeSpinsSymbolController : MonoBehaviour
{
    public SkeletonAnimation[] _singleAnimationObjects;
    public SkeletonAnimation _consecutiveAnimationObject;
    public string _secondAnimationName;
    public float _secondAnimationDelay;
    public SpriteRenderer _freeGamesSprite;
    public SpriteRenderer _pickSprite;
    public GameObject _vfx;
    public float _vfxDelay;

    void OnEnable()
    {
        if (_singleAnimationObjects != null && _singleAnimationObjects.Length > 0)
        {
            for (int i = 0; i < _singleAnimationObjects.Length; i++)
            {
                _singleAnimationObjects[i].Reset();
            }

            _consecutiveAnimationObject.Reset();
            Spine.AnimationState animationState = _consecutiveAnimationObject.state;
            // Queues the looping second animation on track 0 to start after the configured delay.
            animationState.AddAnimation(0, _secondAnimationName, true, _secondAnimationDelay);
        }
        else if (_freeGamesSprite != null && _pickSprite != null)
        {
            // The delay is split into four equal steps; with a delay of 2, each step is 0.5: wait,
            // fade free-games in, wait, then fade pick in as free-games fades out.
            var animationTime = _secondAnimationDelay / 4;
            DOTween.Sequence().AppendInterval(animationTime)
                .Append(_freeGamesSprite.DOFade(1, animationTime))
                .AppendInterval(animationTime)
                .Append(_pickSprite.DOFade(1, animationTime))
                .Join(_freeGamesSprite.DOFade(0, animationTime));
        }

        if (_vfx != null)
        {
            _vfx.SetActive(false);
            HelperMethods.CallAfterDelay(() => _vfx.SetActive(true), _vfxDelay);
        }
    }
}
