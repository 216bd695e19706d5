using UnityEngine;

// script used with the OffScreenCameras camera to make
// sure it's always perfectly positioned
// 
public class OffScreenCameraUpdatePosition : MonoBehaviour
{
	private Transform _t;
	
	public Vector3 _offScreenSymbol;
	public Transform _symbol;
    public Transform _midSymbol;
	public Vector3 _cameraOffset;

	void Awake()
	{
		_t = gameObject.transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Without a tracked symbol the camera keeps whatever position it was last given.
		if (_symbol != null)
		{
            Vector3 p;
            // Expanding symbols follow the reel's middle symbol vertically but the symbol itself
            // horizontally.
            if (_midSymbol == null)
            {
                p = new Vector3(-_symbol.position.x, -_symbol.position.y, 0);
            }
            else
            {
                p = new Vector3(-_symbol.position.x, -_midSymbol.position.y, 0);
            }

            // Same formula PlayAnimation uses for the first placement, so per-frame tracking
            // matches the initial position while the reels holder moves.
            Vector3 cameraPosition = _offScreenSymbol + new Vector3(0, 0, -1750f) + p + _cameraOffset;
			_t.position = cameraPosition;
		}
	}
}
