/*
 * A Button whose clicks first play a UI sound. They then reach normal Button handling only when
 * the owning window isn't blocked, or when the button ignores blocks, and each outcome is logged.
 */
using ZENLANIX;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WindowButton : Button
{
    public bool _ignoreButtonBlock;
    public bool _playClickSound = true;
    WindowV2 _window;

    /// <summary>
    /// Must run before any click, because OnPointerClick reads _window without a null check.
    /// </summary>
    public void Init(WindowV2 window)
    {
        _window = window;
    }

    public string GetName()
    {
        // Strips the suffix Unity adds to instantiated copies, so "Close(Clone)" becomes "Close".
        return gameObject.name.Replace("(Clone)", string.Empty);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!interactable)
            return;

        // play UI sound effect
        if (_playClickSound && UiManager.instance != null)
            UiManager.instance.PlayButtonSound(0f);

        // send click event if not blocked
        if (!_window.IsBlocked() || _ignoreButtonBlock)
        {
            LogMessage(string.Format("WindowButton click accepted: Window: {0}, Button: {1}", _window.GetName(), GetName()));
            base.OnPointerClick(eventData);
        }
        else
        {
            LogMessage(string.Format("WindowButton click BLOCKED: Window: {0}, Button: {1}", _window.GetName(), GetName()));
        }
    }

    private void LogMessage(string message)
    {
        if (_window._debugLogs)
            ZENLANIX.Debug.LogError(message);
        else
            ZENLANIX.Debug.Log(message);
    }
}
