/*
 * Opens and closes a panel by tweening its horizontal scale between 0 and 1 over 0.2 seconds. The
 * extra objects are switched on or off at once as each tween starts.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class GoldenAxeBigWinAnimator : CustomAnimator
{
    [SerializeField] private Transform _panel = null;
    [SerializeField] private GameObject[] _objects = null;
    private Tween _tween;
    private readonly Vector3 _scale = new Vector3(0f, 1f, 1f);
    private readonly float _animTime = 0.2f;

    void Awake()
    {
        _panel.localScale = _scale;
    }

    public override void Show(AnimatedBehaviour ui, Action completeCb, params object[] data)
    {
        // Completing any running tween first snaps it to its end and fires its callback, so the
        // new tween starts from a known scale.
        if (_tween != null)
        {
            _tween.Complete();
        }

        _panel.gameObject.SetActive(true);
        _panel.localScale = _scale;
        _tween = _panel.DOScale(1f, _animTime).OnComplete(() => completeCb?.Invoke());

        foreach (GameObject obj in _objects)
        {
            obj.SetActive(true);
        }
    }

    public override void Hide(AnimatedBehaviour ui, Action completeCb, params object[] data)
    {
        if (_tween != null)
        {
            _tween.Complete();
        }

        _tween = _panel.DOScale(_scale, _animTime).OnComplete(() =>
        {
            // The panel is deactivated only after it has fully shrunk.
            _panel.gameObject.SetActive(false);
            completeCb?.Invoke();
        });

        foreach (GameObject obj in _objects)
        {
            obj.SetActive(false);
        }
    }
}
