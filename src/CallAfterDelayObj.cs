using UnityEngine;

/// <summary>
/// Runs the slot machine's delayed calls (HelperMethods.CallAfterDelay) as its own coroutines,
/// so that stopping them all cancels every pending call when the machine is left.
/// </summary>
public class CallAfterDelayObj : MonoBehaviour
{
}
