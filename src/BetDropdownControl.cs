/*
 * Shows a drop-down list of the slot machine's bet amounts; OnShow opens and closes it, and a
 * click outside also closes it. Fill rebuilds one BetDropdownEntry per amount and subscribes to
 * each. OnValueChange moves the machine to the chosen index and updates the displayed amount. Show
 * and Hide animate the panel's vertical scale and the arrow's rotation, using tweens keyed by this
 * object's instance id.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BetDropdownControl : MonoBehaviour
{
    public RectTransform _mainPanel;
    public ScrollRect _scrollRect;
    public RectTransform _contentPanel;
    public BetDropdownEntry _entryPrefab;
    public RectTransform _arrow;
    public TextBoxProxy _betAmount;
    private bool _shown;

    private SlotMachine _slotMachine;
    private int _selectedIndex = -1;

    private readonly List<BetDropdownEntry> _entries = new List<BetDropdownEntry>();

    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
    }

    /// <summary>
    /// True until the first Show, so the list centers on the selected item only the first time it
    /// opens.
    /// </summary>
    private bool _warmStart = true;

    private void Update()
    {
        HideIfClickedOutside(_mainPanel);
    }

    public void Fill(double[] entries, int selectedIndex)
    {
        // Old entries are destroyed so that reopening doesn't stack duplicates.
        foreach (var entry in _entries)
            Destroy(entry.gameObject);

        _entries.Clear();

        _selectedIndex = selectedIndex;

        for (int i = 0; i < entries.Length; i++)
        {
            var value = entries[i];
            var index = i;

            var entry = Instantiate(_entryPrefab);
            _entries.Add(entry);

            entry.gameObject.SetActive(true);
            entry._rt.SetParent(_contentPanel, false);

            entry._text.text = value.ToString("N0");
            entry._index = index;
            entry._toggle.isOn = index == selectedIndex;
            entry.OnClick += OnValueChange;
        }
    }

    public void OnShow()
    {
        _shown = !_shown;

        if (_shown)
        {
            Fill(_slotMachine._model._betAmounts, _slotMachine._model._currentBetAmountIndex);
            Show();
        }
        else
        {
            Hide();
        }
    }

    public void OnValueChange(BetDropdownEntry entry)
    {
        var newIndex = entry._index;

        foreach(var item in _entries)
        {
            item._toggle.isOn = false;
        }

        if (newIndex != _selectedIndex)
        {
            _selectedIndex = newIndex;

            // ChangeBetIndex receives the offset from the current index; moving from 2 to 5 passes
            // 3.
            _slotMachine.ChangeBetIndex(_selectedIndex - _slotMachine._model._currentBetAmountIndex, false);
            _betAmount.text = _slotMachine._model._betAmounts[_selectedIndex].ToString("N0");

            entry._toggle.isOn = true;
            Hide();
        }
    }

    private void Show()
    {
        _mainPanel.gameObject.SetActive(true);

        if (_warmStart)
        {
            _warmStart = false;
            CenterOnSelectedItem();
        }

        _mainPanel.localScale = new Vector3(1f, 0f, 1f);
        // Killing the tween keyed by the instance id stops a pending Hide, whose completion would
        // otherwise deactivate the panel that is just opening.
        DOTween.Kill(GetInstanceID(), false);
        _mainPanel.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetId(GetInstanceID());

        DOTween.Kill(_arrow.GetInstanceID(), false);
        _arrow.DORotate(new Vector3(0f, 0f, 180f), 0.2f);
    }

    private void Hide()
    {
        _shown = false;
        DOTween.Kill(GetInstanceID(), false);
        // Waits 0.2 seconds, shrinks the panel, then deactivates it when the tween completes.
        _mainPanel.DOScale(new Vector3(1f, 0f, 1f), 0.2f).SetEase(Ease.InBack).SetDelay(0.2f).SetId(GetInstanceID()).OnComplete(() => { _mainPanel.gameObject.SetActive(false); });

        DOTween.Kill(_arrow.GetInstanceID(), false);
        _arrow.DORotate(new Vector3(0f, 0f, 0f), 0.2f);
    }

    private void CenterOnSelectedItem()
    {
        // Maps the selected item's share of the list to a scroll position from the top; index 2 of
        // 8 gives 0.75.
        _scrollRect.verticalNormalizedPosition = 1f - ((float)_selectedIndex / (float)_entries.Count);
    }

    private void HideIfClickedOutside(RectTransform panel)
    {
        // GetMouseButton reports a held button, so while it stays down outside the panel, Hide
        // runs every frame and restarts its delayed tween.
        if (Input.GetMouseButton(0) && _shown && !RectTransformUtility.RectangleContainsScreenPoint(panel, Input.mousePosition, CameraLocator.instance._ui))
        {
            Hide();
        }
    }
}
