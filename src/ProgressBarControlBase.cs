/*
 * Provides virtual no-op hooks for setting the range, setting the value and reparenting, which
 * concrete progress bars override. Calling them on the base class does nothing.
 */
using UnityEngine;

public class ProgressBarControlBase : MonoBehaviour
{
	public ProgressBarControlBase()
	{
	}


	public virtual void SetValueRange(float minVal, float maxVal)
	{
		
	}

	public virtual void SetValue(float newValue, bool immediate = false, float overrideDelay = 0f)
	{

	}

    public virtual void OnReParent()
    {

    }
}
