/*
 * Holds a single public fading flag and has no behaviour.
 */
using UnityEngine;


public class AudioFadeController
{
	public bool fading;
}
