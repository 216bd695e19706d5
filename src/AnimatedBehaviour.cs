/*
 * Routes Show and Hide to a sibling CustomAnimator that Awake looks up. When no animator is
 * attached, the completion callback runs at once. Subclasses that override Awake must call this
 * Awake to keep that lookup.
 */
using UnityEngine;

public class AnimatedBehaviour : MonoBehaviour 
{
	public CustomAnimator customAnimator { get; private set; }

	protected virtual void Awake()
	{
		// Read once here, so a CustomAnimator added to the object later is never seen and
		// callbacks keep firing immediately.
		customAnimator = GetComponent<CustomAnimator>();
	}

    public virtual void Show(System.Action cb,  params object[] args)
	{
		if(customAnimator != null)
		{
			customAnimator.Show(this, cb, args);
		}
		else if(cb != null)
		{
			cb();
		}
	}

    public virtual void Hide(System.Action cb, params object[] args)
	{
		if(customAnimator != null)
		{
			customAnimator.Hide(this, cb, args);
		}
		else if(cb != null)
		{
			cb();
		}
	}
}
