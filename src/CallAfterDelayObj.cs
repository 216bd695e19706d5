using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs delayed calls (HelperMethods.CallAfterDelay) as its own coroutines. The slot machine keeps
/// one under itself (SlotMachine.Awake), and leaving the machine stops its coroutines
/// (UiManager.ShowLobby), which cancels every call still pending there. Calls that outlive a
/// machine run on a hidden one that is kept across scenes.
/// </summary>
public class CallAfterDelayObj : MonoBehaviour
{
	static CallAfterDelayObj _machine;
	static CallAfterDelayObj _global;

	void Awake()
	{
		// The machine's object is a child of the machine; the hidden one stands at the root.
		if (transform.parent != null)
		{
			_machine = this;
		}
	}

	/// <summary>
	/// The machine's object while the player is in a machine (when asked for), else the hidden
	/// one: in the lobby the machine is inactive and its object runs no coroutine.
	/// </summary>
	internal static CallAfterDelayObj Get(bool machine)
	{
		if (machine && _machine != null && _machine.gameObject.activeInHierarchy)
		{
			return _machine;
		}
		if (_global == null)
		{
			GameObject go = new GameObject("CallAfterDelay");
			DontDestroyOnLoad(go);
			_global = go.AddComponent<CallAfterDelayObj>();
		}
		return _global;
	}

	internal static IEnumerator CallWithDelay(Action function, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (function != null)
		{
			function();
		}
	}

	/// <summary>
	/// The condition is checked once a frame; function is called on the first frame it holds.
	/// </summary>
	internal static IEnumerator CallAfterCondition(Action function, Func<bool> condition)
	{
		while (!condition())
		{
			yield return null;
		}
		function();
	}
}
