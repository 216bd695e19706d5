/*
 * Base for level-up animations: the static _shown flag is set by StartAnimation and cleared by
 * FinalizeAnim, and the other virtual hooks do nothing unless overridden.
 */
using System.Collections;
using UnityEngine;

public class LevelUpAnimationBase : MonoBehaviour {
    public static bool _shown = false;
    public static bool _block = false;

    public virtual void StartAnimation() {
        _shown = true;
    }

    public virtual IEnumerator WaitForShowingResult() {
        yield break;
    }

    public virtual void FinalizeAnim() {
        _shown = false;
    }

    public virtual void Advance() {
    }

    public virtual bool AutoDestruct() {
        return false; //this one will only be destroyed by the controller.
    }
}
