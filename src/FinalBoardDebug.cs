/*
 * Shows a debug overlay of the final slot board. Populate reads the model's final board and, for
 * each reel index, the view's symbols, then builds one reel object per column with one text symbol
 * per row. The overlay is rebuilt at Start and after every reels-stopped event, and the toggles
 * only change visibility or alpha.
 */
using System.Collections.Generic;
using ZENLANIX;
using UnityEngine;

public class FinalBoardDebug : MonoBehaviour
{
    public CanvasGroup _canvasGroup;
    public Transform _contentRoot;
    public GameObject _reelPrefab;
    public TextBoxProxy _symbolPrefab;

    /// <summary>
    /// Reel objects from the last Populate; they are destroyed and replaced on each rebuild.
    /// </summary>
    List<GameObject> _reels;

    void Start()
    {
        Populate();
        SlotMachine.instance.OnReelsStopped += Populate;
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the singleton's event from calling Populate on a destroyed
        // component.
        SlotMachine.instance.OnReelsStopped -= Populate;
    }

    public void ToggleExpandCollapse()
    {
        _contentRoot.gameObject.SetActive(!_contentRoot.gameObject.activeSelf);
    }

    public void ToggleTransparent()
    {
        // An alpha of 1 becomes 0.7; any other alpha, 0.7 included, goes back to 1.
        _canvasGroup.alpha = _canvasGroup.alpha == 1 ? 0.7f : 1;
    }

    public void Populate()
    {
        var finalBoard = SlotMachine.instance._model._symbolCollectionManagerModel._finalBoard;
        // With no final board yet, the reels from the previous build stay on screen.
        if (finalBoard == null)
            return;

        if (this._reels != null)
        {
            foreach (var r in this._reels)
                Destroy(r);
        }

        this._reels = new List<GameObject>();

        for (var i = 0; i < finalBoard.Length; i++)
        {
            this._reels.Add(Instantiate(this._reelPrefab));
            this._reels[i].transform.SetParent(this._contentRoot, false);

            var symbols = ReelManagerView.instance.GetSymbols(i, false);

            // The view's symbols are indexed by the model's row, so the view list for reel i needs
            // at least finalBoard[i].Length entries.
            for (var r = 0; r < finalBoard[i].Length; r++)
            {
                var s = Instantiate(this._symbolPrefab);
                var val = finalBoard[i][r]._symbolValue;
                var name = SlotMachine.instance._model._symbolCollectionManagerModel.GetSymbolForSymbolId(val);
                s.text = val + "-" + name._name;

                var viewValue = symbols[r]._SymbolValue;
                s.text += "\n" + viewValue;

                if (symbols[r]._TallPos > -1)
                    s.text += "\n_tallPos: " + symbols[r]._TallPos;

                s.transform.SetParent(this._reels[i].transform, false);
            }
        }
    }

    public void Hide()
    {
        Destroy(gameObject);
    }
}
