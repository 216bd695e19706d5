using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
[AddComponentMenu("UI/Internal/Spring Panel")]
/// <summary>
/// Attaching this script to an object will create a spring-like physics to its movement.
/// </summary>

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

    public enum MoveType
    {
        XAxis,
        YAxis,
        Both
    }
	public MoveType moveType;
	private ScrollRect mScroll;
	
	/// <summary>
	/// Target position to spring the panel to.
	/// </summary>

	public Vector3 target = Vector3.zero;

	/// <summary>
	/// Strength of the spring.
	/// </summary>

	public float strength = 10f;

	/// <summary>
	/// Delegate triggered when the spring finishes its work.
	/// </summary>

	public OnFinished onFinished;

    void Start()
    {
        mScroll = GetComponent<ScrollRect>();
    }
    
    void Update ()
	{
		AdvanceTowardsPosition();
	}

	/// <summary>
	/// Advance toward the target position.
	/// </summary>

	protected virtual void AdvanceTowardsPosition ()
	{

		float delta = Time.unscaledDeltaTime;

		bool trigger = false;
		
		// Axes that are not moved stay 0, so target should be 0 on those axes or the snap check
		// never passes.
		Vector3 pos = Vector2.zero;

		// Framerate-independent blend factor; larger strength covers more distance per frame.
		float lerp = UIMath.SpringLerp(strength, delta);

        if(moveType == MoveType.XAxis || moveType == MoveType.Both) {
            pos.x = Mathf.Lerp(mScroll.normalizedPosition.x, target.x, lerp);
        }
        if (moveType == MoveType.YAxis || moveType == MoveType.Both)
        {
            pos.y = Mathf.Lerp(mScroll.normalizedPosition.y, target.y, lerp);
        }
        


        // Within about 0.0003 of target, snaps exactly, disables itself and reports done once.
        if ((pos - target).sqrMagnitude < 0.0000001f)
		{
			pos = target;
			enabled = false;
			trigger = true;
		}
		
		if (moveType == MoveType.XAxis || moveType == MoveType.Both)
        {
			mScroll.horizontalNormalizedPosition = pos.x;
		}
		if (moveType == MoveType.YAxis || moveType == MoveType.Both)
        {
            mScroll.verticalNormalizedPosition = pos.y;
        }

        
		

		if (trigger && onFinished != null)
		{
			// current points at the finishing panel only while onFinished runs.
			current = this;
			onFinished();
			current = null;
		}
	}


	/// <summary>
	/// Reuses or adds the component and restarts it; any previous onFinished is cleared, so set it
	/// after calling.
	/// </summary>
	static public SpringPanel Begin (GameObject go, Vector3 pos, float strength, MoveType moveType)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.moveType = moveType;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
