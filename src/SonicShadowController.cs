/*
 * Sets the shadow material's ground height once at start, using the widescreen or tablet value.
 */
using UnityEngine;

public class SonicShadowController : MonoBehaviour
{
	public float _groundHeight = 16.27f;

	public float _groundHeightTablet = 15.94f;

	private void Start()
	{
		MeshRenderer component = GetComponent<MeshRenderer>();
		if (component != null)
		{
			float value = _groundHeightTablet;
			if (Brain._widescreen)
			{
				value = _groundHeight;
			}
			// The shared material is changed, so every renderer using it sees the new value.
			component.sharedMaterial.SetFloat("_GroundHeigh", value);
		}
	}
}
