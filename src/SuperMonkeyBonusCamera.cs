/*
 * Makes the camera follow one ball vertically during a round and pan back to the top between
 * rounds. Awake subscribes to the bonus round events and puts the camera at _minY. It then tweens
 * up to _maxY with DOTween; OnDestroy unsubscribes. At round start a target ball is picked, and
 * Update moves the camera just enough to keep that ball between two viewport height thresholds,
 * clamped to [_minY, _maxY].
 */
using UnityEngine;
using DG.Tweening;

public class SuperMonkeyBonusCamera : MonoBehaviour
{
    public SuperMonkeyBonus _bonus;
    public float _minY;
    public float _maxY;
    public float _panThresholdTop;
    public float _panThresholdBottom;
    public float _tweenDuration;
    public Ease _tweenEase;

    private SuperMonkeyBonusBall _target;

    private Camera _cam;

    private void Awake()
    {
        _bonus._onRoundStart += OnBonusRoundStart;
        _bonus._onRoundEnd += OnBonusRoundEnd;

        _cam = GetComponent<Camera>();

        transform.position = new Vector3(0f, _minY, -15f);
        PanToTop();
    }

    private void OnDestroy()
    {
        _bonus._onRoundStart -= OnBonusRoundStart;
        _bonus._onRoundEnd -= OnBonusRoundEnd;
    }

    private void OnBonusRoundEnd()
    {
        PanToTop();
    }

    private void PanToTop()
    {
        Vector3 newPos = new Vector3(0f, _maxY, -15f);
        transform.DOLocalMove(newPos, _tweenDuration).SetEase(_tweenEase);
    }

    private void OnBonusRoundStart()
    {
        // Each in-game ball overwrites _target, and the loop stops at the first in-game player
        // ball. So the player is preferred, otherwise the last in-game ball is used. If none
        // qualifies, the previous target stays.
        foreach (var item in _bonus._balls)
        {
            if (!item._outOfGame)
            {
                _target = item;

                if (item._isPlayer)
                    break;
            }
        }
    }

    private void Update()
    {
        if (_target != null && _target._isAlive)
        {
            // Viewport x = 0 is used only to get the world y of the threshold line; e.g. 0.7 is
            // 70% up the view.
            Vector3 viewPos = _cam.ViewportToWorldPoint(new Vector3(0f, _panThresholdTop, 0f));
            float diff = _target.transform.position.y - viewPos.y;
            if (diff > 0)
            {
                // If the target is 2 units above the top line, the camera rises 2 units, putting
                // the ball back on the line.
                transform.position += Vector3.up * diff;
            }

            viewPos = _cam.ViewportToWorldPoint(new Vector3(0f, _panThresholdBottom, 0f));
            diff = viewPos.y - _target.transform.position.y;
            if (diff > 0)
            {
                transform.position += Vector3.down * diff;
            }

            // The clamp runs after both adjustments, so the camera never leaves the board's
            // vertical range even if the ball does.
            transform.position = new Vector3(transform.position.x, Mathf.Clamp(transform.position.y, _minY, _maxY), transform.position.z);
        }
    }
}
