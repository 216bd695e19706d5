/*
 * Holds only a _mirrorRoot reference and has no logic here.
 */
using UnityEngine;

public class SuperMonkeyBonusPegGroupMirror : MonoBehaviour
{
    public Transform _mirrorRoot;

    public SuperMonkeyBonusPegGroupMirror() { }
}
