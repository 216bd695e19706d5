/*
 * Pops up the current spin's total win as floating text when the slot machine is about to assign
 * credits. Show writes the amount and places the text at a start point that depends on the screen
 * layout. It then tweens the text upward while fading it in and later out.
 */
using System;

using UnityEngine;
using DG.Tweening;

public class WinningsAnimation : MonoBehaviour {
    
    [SerializeField]
    private TextBoxProxy    _text;
    [SerializeField]
    private Transform       _startPos;

    [SerializeField]
    private Transform       _startPosTablet;
    [SerializeField]
    private Vector3         _startOffset;

    [SerializeField]
    private Vector3         _moveDelta  = new Vector3( 0, 100, 0 );
    
    private SlotMachine     _slotMachine;    

    private void Awake() {
        _slotMachine = SlotMachine.instance;
        _slotMachine.OnBeforeCreditsAssign += OnBeforeCreditsAssign;
    }

    private void OnDestroy() {
        _slotMachine.OnBeforeCreditsAssign -= OnBeforeCreditsAssign;
    }

    public void ShowCurrentPayout() {
        double win = _slotMachine._model._currentSpinResultSummary._totalPayout;
        // A zero or negative total shows nothing.
        if (win > 0) {
            Show(win);
        }
    }

    public void Show(double winnings, string prefix = "", string suffix = "") {
        // Truncate drops the fraction, so 1234.9 becomes 1234, and N0 then adds group separators,
        // giving 1,234 in an English culture.
        _text.text = prefix + Math.Truncate(winnings).ToString("N0") + suffix;

        // _startOffset applies only to the tablet start point.
        Vector3 startPos = Brain._widescreen ? _startPos.position : _startPosTablet.position + _startOffset;
        if (Mathf.Approximately(Brain._aspectRatio, 1.6f)){
            startPos += new Vector3(20f, 0f, 0f);
        }
        Vector3 endPos = startPos + _moveDelta;

        _text.transform.position = startPos;
        _text.transform.DOMove(endPos, 1.5f);

        DOTween.ToAlpha(() => _text.color, c => _text.color = c, 1, 0.3f);
        // The fade-out starts 2 seconds after Show, after the 1.5 second move has ended, so the
        // text rests at endPos before vanishing.
        DOTween.ToAlpha(() => _text.color, c => _text.color = c, 0, 0.3f).SetDelay(2f);
    }

    private void OnBeforeCreditsAssign() {
        ShowCurrentPayout();
    }
}
