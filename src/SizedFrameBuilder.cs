/*
 * Lays out a rectangular frame from child transforms found by name: four edge bars and four corner
 * pieces are placed around the local origin and scaled to the configured size and bar width. It is
 * run by hand from the component's context menu, and any piece that isn't found is skipped.
 */
using UnityEngine;


public class SizedFrameBuilder : MonoBehaviour {

	/// <summary>
	/// Outer frame size; edges sit at half of each axis from the center.
	/// </summary>
	[SerializeField] private Vector2 _size = new Vector2(180, 180);
	[SerializeField] private float _width = 6;

	[ContextMenu("Rebuild")]
	void Rebuild () {
		Transform topT = HelperMethods.FindDeepChild(transform, "top");
		Transform bottomT = HelperMethods.FindDeepChild(transform, "bottom");
		Transform leftT = HelperMethods.FindDeepChild(transform, "left");
		Transform rightT = HelperMethods.FindDeepChild(transform, "right");

		if (topT != null) {
			topT.localPosition = new Vector3(0, _size.y / 2f, 0);
			topT.localScale = new Vector3(_size.x, _width, 1);
		}
		if (bottomT != null) {
			bottomT.localPosition = new Vector3(0, -_size.y / 2f, 0);
			bottomT.localScale = new Vector3(_size.x, _width, 1);
		}
		if (leftT != null) {
			leftT.localPosition = new Vector3(-_size.x / 2f, 0, 0);
			leftT.localScale = new Vector3(_width, _size.y, 1);
		}
		if (rightT != null) {
			rightT.localPosition = new Vector3(_size.x / 2f, 0, 0);
			rightT.localScale = new Vector3(_width, _size.y, 1);
		}

		// Corners sit at the four (±x/2, ±y/2) points and are scaled _width by _width, e.g. lb at
		// (-90, -90) with scale 6 by 6.
		Transform lbT = HelperMethods.FindDeepChild(transform, "lb");
		if (lbT != null) {
			lbT.localPosition = new Vector3(-_size.x / 2f, -_size.y / 2f, 0);
			lbT.localScale = new Vector3(_width, _width, 1);
		}
		Transform ltT = HelperMethods.FindDeepChild(transform, "lt");
		if (ltT != null) {
			ltT.localPosition = new Vector3(-_size.x / 2f, _size.y / 2f, 0);
			ltT.localScale = new Vector3(_width, _width, 1);
		}
		Transform rbT = HelperMethods.FindDeepChild(transform, "rb");
		if (rbT != null) {
			rbT.localPosition = new Vector3(_size.x / 2f, -_size.y / 2f, 0);
			rbT.localScale = new Vector3(_width, _width, 1);
		}
		Transform rtT = HelperMethods.FindDeepChild(transform, "rt");
		if (rtT != null) {
			rtT.localPosition = new Vector3(_size.x / 2f, _size.y / 2f, 0);
			rtT.localScale = new Vector3(_width, _width, 1);
		}
	}
}
