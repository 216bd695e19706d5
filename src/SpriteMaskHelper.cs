/*
 * Holds a mask texture, a shader and a material as inspector fields; it has no logic.
 */
using UnityEngine;

public class SpriteMaskHelper : MonoBehaviour
{
	public Texture _mask;
	public Shader _shader;
	public Material _mat;
}
