/*
 * Switches a reel symbol between named visual skins in step with its SymbolAnimation. Attaching
 * applies the default skin in static form. Playing reapplies the current skin, or the default when
 * none is set, in animated form: it shows the animated root where one exists, activates the VFX
 * and restarts the one-shot Spine animations. Skins with a different name have both roots hidden.
 * HideVfx fades or hides a skin's VFX, and ReparentVfx returns VFX that were lifted above the
 * paylines to their recorded parent.
 */
using System;
using System.Collections.Generic;
using FC;

using UnityEngine;

public class CustomSymbolAnimationSkin : MonoBehaviour
{
	[Serializable]
	public class OneShotAnimation
	{
		public string _animationName;
		public SkeletonAnimation _animator;
		public string _layerName;
	}

	[Serializable]
	public class AnimationsGroup
	{
		public string _name;
		public GameObject _root;
		public GameObject _rootAnimated;
		public GameObject _vfx;
		public MaterialPropAnimator _vfxAnimator;
		public bool _showAbovePaylineAnimations;
		/// <summary>
		/// Recorded by ApplySkin before the VFX is moved under the theme UI object; ReparentVfx
		/// restores it.
		/// </summary>
		[HideInInspector]
		public Transform _vfxOriginalParent;
		public string _vfxLayer;
	    public OneShotAnimation [] _oneShot = new OneShotAnimation[] {};
	}

	[SerializeField]
	private List<AnimationsGroup> _skins = new List<AnimationsGroup>();
	[SerializeField]
	private string _defaultSkin = "default";

	private SymbolAnimation _symbolAnimation;
	
	/// <summary>
	/// Holds the last name given to ApplySkin. Because OnAttach applies the default, a play right
	/// after attach uses the default unless ApplySkin was called in between.
	/// </summary>
	private string _currentSkin;

	private void Awake()
	{
		_symbolAnimation = GetComponent<SymbolAnimation>();
		if (_symbolAnimation != null) {
			_symbolAnimation.OnAttach += OnAttach;
			_symbolAnimation.OnPlay += OnPlay;
		}
	}

	private void OnDestroy()
	{
		if (_symbolAnimation != null) {
			_symbolAnimation.OnAttach -= OnAttach;
			_symbolAnimation.OnPlay -= OnPlay;
		}
	}

	public void ApplySkin(string skinName, bool playing)
	{
		_currentSkin = skinName;
		foreach (AnimationsGroup skin in _skins) {
			if (skin._name == skinName) {
				if (playing) {
					if (skin._rootAnimated != null) {
						skin._rootAnimated.SetActive(true);
						skin._root.SetActive(false);
						// The animated children are initialised once, from the first animated root
						// played.
						if (!_symbolAnimation._animatedChildren._initiated) {
							_symbolAnimation._animatedChildren.Init(skin._rootAnimated);
						}
					}
					else {
						skin._root.SetActive(true);
					}
				}
				else {
					skin._root.SetActive(true);
					if (skin._rootAnimated != null) {
						skin._rootAnimated.SetActive(false);
					}
				}

				if (skin._vfx != null) {
					skin._vfx.SetActive(true);
					if (skin._vfxLayer.IsNotEmpty()) {
						HelperMethods.ChangeLayer(skin._vfx, skin._vfxLayer);
					}
					if (skin._showAbovePaylineAnimations) {
						// The parent is recorded only while the VFX isn't already under the theme
						// object, so repeated applies don't overwrite it with the theme object
						// itself.
						if (skin._vfx.transform.parent != SlotMachine.instance._themeSpecificUIObject.transform) {
							skin._vfxOriginalParent = skin._vfx.transform.parent;
						}
						skin._vfx.transform.SetParent(SlotMachine.instance._themeSpecificUIObject.transform);
					}
				}

			    foreach (OneShotAnimation oneShot in skin._oneShot) {
			        SkeletonAnimation animator = oneShot._animator;
			        if (animator != null && animator.state != null) {
			            // An existing track 0 entry is rewound to its start; otherwise the
			            // one-shot is queued on track 0 without looping.
			            Spine.TrackEntry current = animator.state.GetCurrent(0);
			            if (current != null) {
			                current.Time = 0;
			            }
                        else {
			                animator.state.AddAnimation(0, oneShot._animationName, false, 0);
			            }
			            if (animator.gameObject.layer != LayerMask.NameToLayer(oneShot._layerName)) {
			                HelperMethods.ChangeLayer(animator.gameObject, oneShot._layerName);
			            }
			        }
			    }
			}
			else {
				skin._root.SetActive(false);
				if (skin._rootAnimated != null) {
					skin._rootAnimated.SetActive(false);
				}
			}
		}
	}

	public void HideVfx(string name)
	{
		foreach (AnimationsGroup skin in _skins) {
			if (skin._name == name && skin._vfx != null) {
				// With an animator, the VFX is animated out through Animate(false, true) instead
				// of being deactivated directly.
				if (skin._vfxAnimator != null) {
					skin._vfxAnimator.Animate(false, true);
				}
				else {
					skin._vfx.SetActive(false);
				}
			}
		}
	}

	public void ReparentVfx(string name)
	{
		foreach (AnimationsGroup skin in _skins) {
			if (skin._name == name && skin._vfx != null && skin._showAbovePaylineAnimations) {
				skin._vfx.transform.SetParent(skin._vfxOriginalParent);
			}
		}
	}

	private void OnPlay(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
	{
		string skinName = String.IsNullOrEmpty(_currentSkin) ? _defaultSkin : _currentSkin;
		ApplySkin(skinName, true);
	}

	private void OnAttach(SymbolAnimation anim, ReelSymbol symbol)
	{
		ApplySkin(_defaultSkin, false);
	}
}
