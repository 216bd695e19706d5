/*
 * Exposes a single camera via a static instance set in Awake and cleared on destroy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Reels3dCamera : MonoBehaviour
{
    public Camera _main;

    public static Reels3dCamera instance;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
