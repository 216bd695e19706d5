/*
 * Base for mechanic views: Awake calls Init and OnDestroy calls Unload. By default ShouldRun
 * returns false and RunView yields nothing, so a subclass must override both to take part.
 */
using System.Collections;
using UnityEngine;

public class CustomMechanicsView : MonoBehaviour
{
    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void OnDestroy()
    {
        Unload();
    }

    protected virtual void Init()
    {
    }

    protected virtual void Unload()
    {
    }

    public virtual bool ShouldRun()
    {
        return false;
    }

    public virtual IEnumerator RunView()
    {
        yield break;
    }
}
