using System;
using UnityEngine;

// NOTE:
//  If you are going to be adding iWindow Logic you MUST add it to FullScreenWindow.cs
/// <summary>
/// Contract between a window and the static window stack; the stack calls these to move the black
/// layer, focus and top bar to whichever window is on top.
/// </summary>
public interface iWindow
{
	/// <summary>
	/// SetBlackStatus and IsBlackEnabled form a setter and getter pair for the black cover.
	/// </summary>
	void SetBlackStatus( bool status );
	bool StillShowTopBar();
	
	// Recommend monitoring the isShown property rather than using this directly
	void Hide();
	
	// Hides frame child immediately
	// use over Hide() if you do not want to see the window move off screen
	void HideImmediately();
	
	bool CanCloseFromBlackClick();
	/// <summary>
	/// This is a method. The isShown property mentioned at Hide isn't part of this interface.
	/// </summary>
	bool Shown();
	// remember to notify FullScreenWindow in Done() so the window remove itself, or don't get the anims you expect
	void AddOnCloseCallback(Action cb);
	
	bool IsBlackEnabled();
	
	
	// This handles the cases where there is more than one window and both aren't freezing input
	// One or Both implementations for these might be necessary
	// They're usually for animations run after a black layer cover has been added	
	void LostFocus();	// no longer is slotmachine, if a window is hiding/animating on top
	void GainedFocus();	// is once again the slot machine, if that window hides/animates after a FullScreenWindow
	
	// This allows iWindows to control if they want the Sku message replaying when they are hidden
	//Useful for things like coin stores where you don't want the message to replay too soon after closing the window
	bool HasCustomPendingSkuMessage();

	// A window that is a plain component sits where its transform is, and hides with its Hide.
	Vector3 GetPosition() { return ((Component)this).transform.position; }
	void SetPosition(Vector3 position) { ((Component)this).transform.position = position; }
	void HideOrHideImmediately(bool runPendingActions = true) { Hide(); }
}
