/*
 * ScriptableObject asset holding one multiline string for references to share.
 */
using UnityEngine;

[CreateAssetMenu]
public class StringVariable : ScriptableObject {
	
	[Multiline]
	public string _value;
}
