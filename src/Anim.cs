/*
 * Plays a flipbook by stepping the material's texture offset across a grid of tiles at 25 frames
 * per second. When the frame equals endAnim, it sends LaunchParticles to the parent and destroys
 * its own object.
 */
using UnityEngine;

public class Anim : MonoBehaviour
{
	public int uvAnimationTileX = 8;
	public int uvAnimationTileY = 2; 
	private float framesPerSecond =  25;
	public int endAnim = 13;
	
	private float time;
	private Material _mat;
	 
	void Awake()
	{
		Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY); 
		int u = 0;  
		int v = 0;
		// Tile rows are counted from the top of the texture: with the 8 by 2 defaults the tile
		// size is (0.125, 0.5), and frame 0 sits at offset (0, 0.5).
		Vector2 offset = new Vector2(u*size.x, 1.0f - size.y - v*size.y);
		_mat = GetComponent<Renderer>().material;
		_mat.mainTextureOffset = offset;          
		_mat.mainTextureScale = size;
	}


	void Update()
	{
		time += Time.deltaTime;
		
		int frame = (int)(time * framesPerSecond);           
		frame %= uvAnimationTileX * uvAnimationTileY;
		
		Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
		    
		var column = frame % uvAnimationTileX;
		var row = frame / uvAnimationTileX;     
		
		// Example: frame 10 gives column 2, row 1, offset (0.25, 0). At 25 fps, frame 13 comes
		// about 0.52 s in.
		Vector2 offset = new Vector2(column*size.x, 1.0f - size.y - row*size.y); 
		_mat.mainTextureOffset = offset;          
		_mat.mainTextureScale = size;

		if(frame == endAnim)
		{
			transform.parent.SendMessage("LaunchParticles");
			Destroy(gameObject); 
		}
	}
}
