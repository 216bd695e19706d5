/*
 * Shows a big-win banner animation parented under the UI's message bar slot and hides the bet area
 * while the banner is up. Before payline results are displayed, it shows the banner and waits
 * briefly whenever the model flags a big win. When the big-win text hides, the banner hides and
 * the bet area returns. Hooks are added in Start and removed in OnDestroy, together with the
 * spawned instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoldenAxeBigWinAnimation : MonoBehaviour
{
    [SerializeField] private AnimatedBehaviour _animationPrefab = null;
    private AnimatedBehaviour _animation;
    private BigWinText _bigWin;
    private SlotMachine _slotMachine;

    void Start()
    {
        _slotMachine = SlotMachine.instance;
        _bigWin = Core.Get<BigWinText>();
        _slotMachine.OnBeforeShowPaylineResultsBlocking.Add(OnBeforeShowPaylineResultsBlocking);
        _bigWin.OnHide += BigWinOnHide;

        _animation = Instantiate(_animationPrefab);

        UiManagerSlotMachine aUi = SlotMachine.instance._uiManagerSlotMachine;
        NamedSlots namedSlots = aUi.GetComponent<NamedSlots>();

        // Without the named slot, the instance keeps its spawned position.
        if (namedSlots != null)
        {
            NamedSlots.Slot bigWinSlot = namedSlots.GetNamedSlot("message bar");

            if (bigWinSlot != null)
            {
                _animation.transform.parent = bigWinSlot._t;
                _animation.transform.localPosition = Vector3.zero;
                _animation.transform.localScale = Vector3.one;
            }
        }
    }

    void OnDestroy()
    {
        _slotMachine.OnBeforeShowPaylineResultsBlocking.Remove(OnBeforeShowPaylineResultsBlocking);
        _bigWin.OnHide -= BigWinOnHide;
        Destroy(_animation.gameObject);
    }

    private IEnumerator OnBeforeShowPaylineResultsBlocking()
    {
        if (_slotMachine._model._gotBigWin)
        {
            _animation.Show(null);
            _slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(0f);
            // Blocks the payline results for 0.3 seconds after the banner starts showing.
            yield return new WaitForSeconds(0.3f);
        }
    }

    private void BigWinOnStart(BigWinText.CustomBigWin.Message msg)
    {
        _animation.Show(null);
        _slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(0f);
    }

    private void BigWinOnHide()
    {
        _animation.Hide(null);
        _slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(1f);
    }
}
