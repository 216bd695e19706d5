/*
 * ScriptableObject asset holding one int array that references can share.
 */
using UnityEngine;

[CreateAssetMenu]
public class IntArrayVariable : ScriptableObject
{
	public int[] _value;
}
