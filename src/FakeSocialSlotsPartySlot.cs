/*
 * Shows one party member: Fill stores the player and loads its profile picture only when the
 * player is active, and Animate queues a one-shot skeleton animation on the slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class FakeSocialSlotsPartySlot : MonoBehaviour {
	public enum AnimationType {
		Contribute,
		Jiggle,
	}

	public RectTransform _root;
	public FCQuadSpriteDownload _avatar;
	public Image _frame;
	public FakeSocialSlotsPartyModel.Player _player;
	public SkeletonAnimation _anim;

	public void Fill (FakeSocialSlotsPartyModel.Player player) {
		this._player = player;
		if (player._active)
			this._avatar.DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(this._player._player.fbId));
	}

	/// <summary>
	/// Queues the clip on track 0 after whatever is playing, without looping; nothing happens when
	/// no SkeletonAnimation is assigned.
	/// </summary>
	public void Animate (AnimationType anim) {
		string animKey = string.Empty;
		switch (anim) {
			case AnimationType.Contribute:
				animKey = "contributor";
				break;
			case AnimationType.Jiggle:
				animKey = "others_jiggle";
				break;
		}

		if (this._anim != null) {
			this._anim.state.AddAnimation(0, animKey, false, 0);
		}
	}
}
