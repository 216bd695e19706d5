/*
 * Builds a square grayscale texture, 256 times the scale factor from Brain on each side, and fills
 * it with Perlin noise. Awake must run before GenerateTexture, which writes each sample to all
 * four channels, alpha included, and then uploads the pixels.
 */
using UnityEngine;

public class PerlinTextureGenerator : MonoBehaviour
{
	public Texture2D _tex;
	[HideInInspector]
	public Color32[] _colors;

	public Vector2 _noiseOffset;
	public float _noiseScale = 10;


	void Awake()
	{
		_tex = new Texture2D(Brain.instance._scaleFactor * 256, Brain.instance._scaleFactor * 256, TextureFormat.ARGB32, false);
		_tex.hideFlags = HideFlags.HideAndDontSave;
		_colors = new Color32[_tex.width * _tex.height];

	}


	public void GenerateTexture()
	{

		for (int x = 0; x < _tex.width; x++)
		{
			for (int y = 0; y < _tex.height; y++)
			{
				// The offset is in pixels; dividing by the size and multiplying by _noiseScale
				// makes the texture span _noiseScale noise units, 10 by default.
				float xCoords = (_noiseOffset.x + x) / _tex.width * _noiseScale;
				float yCoords = (_noiseOffset.y + y) / _tex.height * _noiseScale;
				float sample = Mathf.PerlinNoise(xCoords, yCoords);

				byte cc = (byte)(sample * 255);

				_colors[y * _tex.width + x] = new Color32(cc, cc, cc, cc);
			}
		}
		_tex.SetPixels32(_colors);
		_tex.Apply(false, false);
	}
}
