/*
 * Plays overlay prefabs on payline symbols whose value matches a configured Entry, putting at most
 * one overlay on each reel cell. _positions records the covered cells next to _instances. Update
 * drops destroyed overlays together with the cell at the same index, so that cell can be covered
 * again. OnResetForSpin clears both lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class WildsPaylineView : MonoBehaviour
{
    [SerializeField]
    List<Entry> _animations = new List<Entry>();

    [System.Serializable]
    public class Entry
    {
        public SymbolValue _symbolValue;
        public Transform _animationPrefab;
    }

    List<Transform> _instances = new List<Transform>();
    List<SymbolPosition> _positions = new List<SymbolPosition>();

    SlotMachine _slotMachine;

    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _slotMachine.OnResetForSpin += OnResetForSpin;
        _slotMachine.OnPaylineAnimate += OnPaylineAnimate;
    }

    private void Update()
    {
        // Iterates backwards so that RemoveAt does not shift entries still to be checked; Unity's
        // == null is true for destroyed objects.
        for (int k=_instances.Count-1; k>=0; --k)
        {
            if (_instances[k] == null)
            {
                _instances.RemoveAt(k);
                _positions.RemoveAt(k);
            }
        }
    }

    private void OnDestroy()
    {
        _slotMachine.OnResetForSpin -= OnResetForSpin;
        _slotMachine.OnPaylineAnimate -= OnPaylineAnimate;
    }

    void OnResetForSpin()
    {
        FCUtils.DestroyGameObjects(_instances);
        _positions.Clear();
    }

    void OnPaylineAnimate(PaylineSymbolPositions payline, PaylineController.PaylineAnimationState state, int index)
    {
        if (state._phase == PaylineController.Phase.Single)
        {
            PlayForPayline(state._paylineResult);
        }
        else if (state._phase == PaylineController.Phase.All)
        {
            // The All phase walks every current result; the cell check in PlayForPayline keeps a
            // cell shared by several paylines from getting a second overlay.
            foreach (PaylineResult result in _slotMachine._model._currentPaylineResults)
            {
                PlayForPayline(result);
            }
        }
    }

    void PlayForPayline(PaylineResult payline)
    {
        if (payline == null || payline._match != PaylineResultMatchType.InARow)
        {
            return;
        }

        foreach (Entry entry in _animations)
        {
            // Checks the first _count cells of the payline: with _count 3 and two entries, six
            // checks run, but a cell still gets only one overlay.
            for (int k=0; k<payline._count; ++k)
            {
                var pos = new SymbolPosition(payline._reelPositions[k], payline._symbolPositions[k]);
                var symbol = ReelManagerView.instance.GetSymbols(pos._reel)[pos._position];
                if (symbol._SymbolValue == entry._symbolValue)
                {
                    SymbolPosition already = _positions.Find(p => pos._reel == p._reel && pos._position == p._position);

                    if (already == null)
                    {
                        PlayWildOverlayAnimation(symbol._SymbolRoot, entry._animationPrefab);
                        _positions.Add(pos);
                    }
                }
            }
        }
    }

    void PlayWildOverlayAnimation(Transform symbol, Transform animationPrefab)
    {
        if (animationPrefab == null)
        {
            return;
        }

        Transform instance = Instantiate<Transform>(animationPrefab);
        if (instance != null)
        {
            instance.parent = _slotMachine._reelsHolder;
            instance.position = new Vector3(symbol.position.x, symbol.position.y, 0f);
            // Scale is reset after parenting; x and y follow the symbol while z is set to 0.
            instance.localScale = Vector3.one;

            _instances.Add(instance);
        }
    }
}
