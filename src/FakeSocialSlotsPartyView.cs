/*
 * Draws the party as one slot object per model player, in the same order, so model slot indices
 * address _slots directly. Fill builds the row once. After that, the model calls FillSlot and
 * AnimateSlot as players join and leave, and these scale slots in and out with DOTween tweens.
 * AnimateWin plays the reactions to a reward.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class FakeSocialSlotsPartyView : MonoBehaviour {
	public FakeSocialSlotsPartyModel _model;
	[SerializeField] private RectTransform _slotsRoot;
	[SerializeField] private FakeSocialSlotsPartySlot _slotPrefab;
	[SerializeField] private Transform _activeParticles;

	private RectTransform _slotRootBanner;
	private FakeSocialSlotsPartySlot _animatedSlot;
	/// <summary>
	/// Created in Awake, so Fill must run after it.
	/// </summary>
	private List<FakeSocialSlotsPartySlot> _slots { get; set; }

	void Awake () {
		this._slots = new List<FakeSocialSlotsPartySlot>();
	}

	public void SetSlotRootBanner (RectTransform v) {
		this._slotRootBanner = v;
	}

	public void Fill (List<FakeSocialSlotsPartyModel.Player> players) {
		for (int i = 0, count = players.Count; i < count; ++i) {
			FakeSocialSlotsPartyModel.Player player = players[i];
			FakeSocialSlotsPartySlot slot = UnityEngine.Object.Instantiate(this._slotPrefab);
			slot.transform.SetParent(this._slotsRoot, false);
			slot.Fill(player);

			// Inactive players start shrunk and hidden, so AnimateSlot can later grow them to full
			// size when someone joins.
			if (!player._active) {
				slot._root.localScale = new Vector3(0.01f, 0.01f, 0.01f);
				slot.gameObject.SetActive(false);
			}

			this._slots.Add(slot);
		}
	}

	public void FillSlot (int i, FakeSocialSlotsPartyModel.Player player) {
		FakeSocialSlotsPartySlot slot = this._slots[i];
		// The slot is shown first, then grows from its current scale to 1 over 0.5 seconds.
		slot.gameObject.SetActive(true);
		slot.Fill(player);
		this.AnimateSlot(i, true);
	}

    public void AnimateWin(int winnerId)
    {
        for(int i=0; i<_slots.Count; i++)
        {
            FakeSocialSlotsPartySlot slot = _slots[i];
            // Only the slot at the winner index gets the contributor animation and particles;
            // every other slot jiggles.
            if(i == winnerId)
            {
                slot.Animate(FakeSocialSlotsPartySlot.AnimationType.Contribute);
                FCUtils.InstantiateAsChild(_activeParticles, slot._avatar.transform, false);
            }
            else
            {
                slot.Animate(FakeSocialSlotsPartySlot.AnimationType.Jiggle);
            }
        }
    }

	public void AnimateSlot (int i, bool active) {
		FakeSocialSlotsPartySlot slot = this._slots[i];
		if (active) {
			slot._root.DOScale(1, 0.5f);
		} else {
			// A shrinking slot is deactivated only once its 0.5 second tween completes.
			slot._root.DOScale(0.01f, 0.5f).OnComplete(() => {
                slot.gameObject.SetActive(false);
			});
		}
	}

	public Vector3 GetSlotPosition (int i) {
		return this._slots[i].transform.position;
	}

	public string GetSlotName (int i) {
		return this._slots[i]._player._player.name;
	}
}
