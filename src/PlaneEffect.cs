/*
 * At Start, puts one generator's noise texture on the material as its main texture and the other's
 * as its _MaskTex.
 */
using UnityEngine;

public class PlaneEffect : MonoBehaviour
{

	public Mesh _mesh;
	public Vector3 _verts;

	public Material _mat;
	public PerlinTextureGenerator _p1;
	public PerlinTextureGenerator _p2;

	void Start()
	{
		_mat.mainTexture = _p1._tex;
		_mat.SetTexture("_MaskTex", _p2._tex);
	}

}
