/*
 * Holds one LobbyConfig as a ScriptableObject asset created from the editor.
 */
using UnityEngine;

[CreateAssetMenu]
public class LobbyConfigAsset : ScriptableObject
{
    public LobbyConfig _config;
}
