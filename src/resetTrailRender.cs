/*
 * Exposes a TrailRenderer field; neither of its methods does anything.
 */
using UnityEngine;

public class resetTrailRender : MonoBehaviour
{
	public TrailRenderer _trail;

	void Start()
	{
	}

	void resetTrail()
	{
	}
}
