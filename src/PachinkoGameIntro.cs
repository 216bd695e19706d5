/*
 * Caches the sibling PachinkoGame on Awake; its OnStart and OnExit handlers do nothing.
 */
using UnityEngine;

public class PachinkoGameIntro : MonoBehaviour {

    PachinkoGame _pachinko;

    void Awake()
    {
        _pachinko = GetComponent<PachinkoGame>();
    }

    void OnStart(PachinkoGame game)
    {
    }

    void OnExit()
    {
    }
}
