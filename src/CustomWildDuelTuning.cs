/*
 * A CustomMechanics subclass with no members of its own.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class CustomWildDuelTuning : CustomMechanics
{
}
