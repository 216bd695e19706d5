/*
 * Assigns a static quad mesh, centred on the origin and shared by all instances, to this object's
 * MeshFilter. Only the first CreateMask after the mesh is cleared builds it, so later sizes are
 * ignored until ResetMask or any instance's OnDestroy destroys it.
 */
using UnityEngine;

[RequireComponent(typeof (MeshRenderer))]
[RequireComponent(typeof (MeshFilter))]
public class ReelMask : MonoBehaviour
{
	private static Mesh _m;


	public void ResetMask()
	{
		OnDestroy();
	}

	public void CreateMask(float width, float height)
	{
		if (_m == null)
		{
			_m = new Mesh();
			_m.hideFlags = HideFlags.None;
			_m.vertices = new Vector3[] {new Vector3(width/2f, height/2f, 0), new Vector3(width/2f, -height/2f, 0), new Vector3(-width/2f, -height/2f, 0), new Vector3(-width/2f, height/2f, 0)};
			_m.triangles = new int[] {1, 2, 0, 0, 2, 3};
			_m.RecalculateBounds();
		}
		
		GetComponent<MeshFilter>().sharedMesh = _m;

	}

	void OnDestroy()
	{
		if (_m != null)
		{
			Destroy(_m);
			_m = null;
		}
	}
}
