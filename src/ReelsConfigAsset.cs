/*
 * Holds one ReelsConfig as an asset created from the editor's Create menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class ReelsConfigAsset : ScriptableObject
{
    public ReelsConfig _reelsConfig;
}
