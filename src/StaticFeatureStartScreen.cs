/*
 * Implements iWindow with no-op virtual defaults, so subclasses override only what they need;
 * Shown reports the protected _shown flag, which nothing here sets, and the boolean queries return
 * false.
 */
using System;

using UnityEngine;

public class StaticFeatureStartScreen : MonoBehaviour, iWindow {
	protected bool _shown;
	public virtual void SetBlackStatus( bool status ) {}
	public virtual bool StillShowTopBar() { return false; }
	public virtual void Show( bool autoDestroy = false ) {}
	public virtual void Hide() {}
	public virtual void HideImmediately() {}
	public virtual bool CanCloseFromBlackClick() { return false; }
	public virtual bool Shown() { return _shown; }
	public virtual void AddOnCloseCallback( Action cb ) {}
	public virtual bool IsBlackEnabled() { return false; }
	public virtual void LostFocus() {}
	public virtual void GainedFocus() {}
	public virtual bool HasCustomPendingSkuMessage() { return false; }
}
