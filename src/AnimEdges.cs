/*
 * Loops a flipbook of texture tiles through one static material copy that every instance renders
 * with. It destroys its object the third time frame endAnim comes round, or the next time after
 * StopEarly.
 */
using UnityEngine;

public class AnimEdges : MonoBehaviour
{
	public int uvAnimationTileX = 8;
	public int uvAnimationTileY = 2;
	private float framesPerSecond =  25;
	public int endAnim = 16;
	
	private float time;
	private int cycles;
	private int lastFrame = -1;
	public static Material _mat;
	 
	void Awake()
	{
		Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY); 

		int u = 0;  
		int v = 0;

		Vector2 offset = new Vector2(u*size.x, 1.0f - size.y - v*size.y);

		if(_mat == null)
		{
			// The copy is made only once, and DontSave keeps it out of saved scenes.
			_mat = new Material(GetComponent<Renderer>().material);
			_mat.hideFlags = HideFlags.DontSave;
		}

		GetComponent<Renderer>().material = _mat;
		_mat.mainTextureOffset = offset;          
		_mat.mainTextureScale = size;
	}

	public void StopEarly()
	{
		// With cycles at 3, the next pass over endAnim raises it to 4 and ends the animation.
		cycles = 3;
	}

	void Update()
	{
		time += Time.deltaTime;
		
		int frame = (int)(time * framesPerSecond);           
		int rawFrame = frame;
		frame %= uvAnimationTileX * uvAnimationTileY;
		
		Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
		    
		var column = frame % uvAnimationTileX;
		var row = frame / uvAnimationTileX;     
		
		Vector2 offset = new Vector2(column*size.x, 1.0f - size.y - row*size.y); 
		_mat.mainTextureOffset = offset;          
		_mat.mainTextureScale = size;

		// rawFrame >= endAnim skips the wrapped frame before the first real pass, and lastFrame
		// stops one frame being counted on several Updates. With endAnim 16 and 16 tiles, hits
		// land at raw frames 16, 32 and 48.
		if(frame == endAnim % (uvAnimationTileX * uvAnimationTileY) && rawFrame >= endAnim && rawFrame != lastFrame)
		{
			lastFrame = rawFrame;
			cycles++;

			if(cycles >= 3)
			{
				if(Application.isPlaying)
				{
					Destroy(gameObject);
				}
				else
				{
					// Outside play mode, the loop restarts instead of destroying the object.
					cycles = 0;
					time = 0;
				}
			}
		}
	}
}
