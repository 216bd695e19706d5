/*
 * Three processing algorithms, numbered 0 to 2, with PayLines as the zero default.
 */
using UnityEngine;

public enum ProcessAlgorithm 
{
	PayLines,
	WaysToPay,
	IslandPays
}
