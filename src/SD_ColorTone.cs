/*
 * Passes the camera's rendered image through the colorTone material, in edit mode as well as play
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SD_ColorTone : MonoBehaviour {

	public Material colorTone;
    
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, colorTone);
	}

}
