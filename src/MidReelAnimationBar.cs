/*
 * Drives a vertical progress bar for a percentage. Play tweens the bar's height toward the new
 * value with HOTween, plays the bar's sprite animation and particle effect, and briefly cycles
 * through the minigame sprites. Each tween update rescales the bar from _currentPercent and moves
 * the effect to the bar's top. When the tween completes, the effect stops if the bar is empty or
 * full, and an empty bar is reset.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;

public class MidReelAnimationBar : MonoBehaviour
{
    public tk2dSpriteAnimator _animation;
    public tk2dSprite[] _minigamesSprites;
    public Transform _appearPosition;
    public ParticleSystem _progressFx;
    public tk2dTiledSprite _progress;
    public float _percent;
    private Tweener _percentTweener;
    public float _height = 312f;
    public float _currentPercent { get; set; }
    private float _currentAnimationTime;
    private bool _animatingRandomGame;
    private IEnumerator _animatingRandomGameEnumerator;
    private float _animationTime = 3f;

    /// <summary>
    /// Only the first minigame sprite starts out visible.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < _minigamesSprites.Length; i++)
        {
            if (i != 0)
            {
                _minigamesSprites[i].gameObject.SetActive(false);
            }
        }
    }

	public void Play(float percent, float animTime)
    {
        // Values above one are clamped, and calls that change nothing or repeat a full bar return
        // early.
        if (percent >= 1)
        {
            percent = 1;
        }
        if (_percent >= 1 && percent >= 1)
        {
            return;
        }
        if (percent == _percent)
        {
            return;
        }
        float previousPercent = _percent;
		_percent = percent;

        if (_percentTweener != null)
        {
            // A running tween is finished at once, so the new tween starts from that tween's
            // target value.
            _percentTweener.Complete();
            _percentTweener = null;
        }

        if (_percent != 0)
        {
            _animation.Play();
            StartCoroutine(Stop(animTime));
            AnimateRandomGame(-1, animTime);
            if (_progressFx != null)
            {
                _progressFx.Play();
            }
        }

		// The duration scales with the distance moved: going from 0.2 to 0.5 takes 0.3 times 3, or
		// 0.9 seconds.
		_currentAnimationTime = Mathf.Abs(previousPercent - _percent) * _animationTime;
        // HOTween sets _currentPercent through its property name, so this string must match the
        // property's name.
        _percentTweener = HOTween.To(
            this,
            _currentAnimationTime,
            new TweenParms()
            .Prop("_currentPercent", percent)
            .OnUpdate(PercentAnimUpdate)
            .OnComplete(PercentAnimComplete)
            .Ease(EaseType.EaseInSine)
        );
    }

    private void PercentAnimUpdate()
    {
        // With the default height of 312, a percent of 0.5 scales the bar to 156 on the Y axis.
        _progress.transform.localScale = new Vector3(1, _currentPercent * _height, 1);
        if (_progressFx != null)
        {
            _progressFx.transform.position = _progress.transform.position + new Vector3(0f, _currentPercent * _height, -45f);
        }
    }

    private void PercentAnimComplete()
    {
        if(_percent == 0 || _percent >= 1)
        {
            if (_progressFx != null)
            {
                _progressFx.Stop();
            }
        }
        if (_percent == 0)
        {
            ResetAnimation();
        }
    }
    

    public void ResetAnimation()
    {
        gameObject.SetActive(true);
        _percent = 0;
        _currentPercent = 0;
    }

    private IEnumerator Stop(float delay)
    {
        yield return new WaitForSeconds(delay);
        _animation.StopAndResetFrame();
    }
    public void AnimateRandomGame(int finalGameType, float animTime)
    {
        // A new call stops the running cycle and starts over, so only one cycle runs at a time.
        if (_animatingRandomGame && _animatingRandomGameEnumerator != null)
        {
            StopCoroutine(_animatingRandomGameEnumerator);
            _animatingRandomGameEnumerator = null;
            _animatingRandomGame = false;
        }
        if (!_animatingRandomGame)
        {
            _animatingRandomGame = true;
            _animatingRandomGameEnumerator = AnimateRandomGameCor(finalGameType, animTime);
            StartCoroutine(_animatingRandomGameEnumerator);
        }
    }

    /// <summary>
    /// Every 0.05 seconds, shows only the sprite at cycleGame modulo the sprite count. The first
    /// sprite shown is index 1 because the counter rises before it is used. The do-while loop runs
    /// at least one step even when animTime is zero.
    /// </summary>
    private IEnumerator AnimateRandomGameCor(int finalGameType, float animTime)
    {
        int cycleGame = 0;
        float timeSinceAnimStart = 0f;
        do
        {
            cycleGame++;
            for (int i = 0; i < _minigamesSprites.Length; i++)
            {
                if (i == (cycleGame % _minigamesSprites.Length))
                {
                    _minigamesSprites[i].gameObject.SetActive(true);
                }
                else
                {
                    _minigamesSprites[i].gameObject.SetActive(false);
                }
            }
            yield return new WaitForSeconds(0.05f);
            timeSinceAnimStart += 0.05f;
        }
        while (timeSinceAnimStart < animTime);

        _animatingRandomGame = false;
    }
}
