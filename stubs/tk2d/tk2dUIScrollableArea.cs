// Stand-in for 2D Toolkit (tk2d): a scrollable area. Value (0 to 1) is how far its content is
// scrolled over the length that does not fit the visible area; OnScrollMethod moves the content
// there.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;

	[SerializeField] private float contentLength = 1;
	[SerializeField] private float visibleAreaLength = 1;
	private float percent;

	public float ContentLength
	{
		get { return contentLength; }
		set { contentLength = value; }
	}

	public float VisibleAreaLength
	{
		get { return visibleAreaLength; }
		set { visibleAreaLength = value; }
	}

	public float Value
	{
		get { return percent; }
		set { percent = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Content scrolls up along y and left along x.
	/// </summary>
	protected virtual void OnScrollMethod()
	{
		if (contentContainer == null) return;
		float offset = percent * Mathf.Max(0, contentLength - visibleAreaLength);
		Vector3 p = contentContainer.transform.localPosition;
		if (scrollAxes == Axes.XAxis)
			p.x = -offset;
		else
			p.y = offset;
		contentContainer.transform.localPosition = p;
	}
}
