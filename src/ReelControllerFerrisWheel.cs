/*
 * Lays out a reel as a Ferris wheel turning around the local x axis. Init builds evenly spaced
 * divider copies around a divider root, adds a box collider and pushes the reel back by a depth
 * offset. OnMachineLoad then sets the symbol spacing to the segment angle, and each symbol is
 * placed on the circle from its angle with sine and cosine while the rotation root turns with the
 * spin.
 */
using UnityEngine;

public class ReelControllerFerrisWheel : ReelController {

	public GameObject _dividerGo;
	public Transform _dividerRoot;
	public Transform _rotationRoot;

	[Header("Design Numbers")]
	public float _radius;
	public float _segments;
	public float _dividerThickness;
	public float _dividerWidth; // override variable
	public float _reelPadding;	// override variable
	public float _reelDepthOffset;

	private float _segmentAngle;

    public override void Init(int id, ReelsConfig reelsConfig, Transform parent, float reelWidth, float reelPadding)
    {
		// The design values _dividerWidth and _reelPadding are passed to the base instead of the
		// given width and padding; the collider below still uses reelWidth.
		base.Init(id, reelsConfig, parent, _dividerWidth, _reelPadding);

		// With 8 segments each covers 45 degrees, and dividers sit at 22.5, 67.5 and so on,
		// between symbol slots.
		_segmentAngle = 360f / _segments;
		float segmentHalfAngle = _segmentAngle * 0.5f;

		for (int i = 0; i < _segments; i++)
		{
			GameObject divider = Instantiate(_dividerGo);
			Transform dividerTrans = divider.transform;
			dividerTrans.parent = _dividerRoot;
			// Scaled to the radius in z and centred at half the radius, each divider reaches from
			// the hub to the rim before being swung into place.
			dividerTrans.localScale = new Vector3(_dividerWidth, _dividerThickness, _radius);
			dividerTrans.localPosition = new Vector3(0, 0, _radius * 0.5f);
			dividerTrans.RotateAround(_dividerRoot.position, Vector3.right, _segmentAngle * i + segmentHalfAngle);
		}

		_dividerGo.SetActive(false);

		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.center = new Vector3(0, 0, -_radius);
		collider.size = new Vector3(reelWidth, _radius * 2, 1);

		transform.localPosition += new Vector3(0, 0, _reelDepthOffset);
    }


    public override void OnMachineLoad(SlotMachineThemeConfig themeConfig)
    {
	    base.OnMachineLoad(themeConfig);

	    // One symbol per segment; the position is refreshed so symbols move to the new spacing.
	    _symbolDistance = _segmentAngle;
	    _symbolDistanceHalf = _symbolDistance * 0.5f;
	    UpdateReelPosition();
    }


    protected override void UpdateSymbolPosition(ReelSymbol symbol, float posMod)
	{
		base.UpdateSymbolPosition(symbol, posMod);

		Transform symbolTrans = symbol.transform;

		float angle = ReelPosition - posMod * _symbolDistance - _symbolDistanceHalf;

		// An angle of 0 puts the symbol at (0, 0, -radius); 90 degrees gives y = radius and z near
		// 0.
		float zOffset = Mathf.Cos(angle * Mathf.Deg2Rad) * _radius;
		float yPos = Mathf.Sin(angle * Mathf.Deg2Rad) * _radius;

		symbolTrans.localPosition = new Vector3(0, yPos, -zOffset);
	}


	protected override void UpdateReelBackground(float distance)
	{
		base.UpdateReelBackground(distance);
		_rotationRoot.Rotate(-distance, 0, 0);
	}


}
