/*
 * Component that only holds an inspector-set array of lobby theme configs.
 */
using UnityEngine;

public class UnusedThemes:MonoBehaviour
{
	public SlotMachineLobbyConfig[] _themes;
}
