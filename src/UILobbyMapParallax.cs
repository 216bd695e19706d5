/*
 * Moves _layerRoot left by parentOffset times _posMultiplier; for example, 100 × 0.5 gives x −50.
 */
using UnityEngine;

public class UILobbyMapParallax : MonoBehaviour
{
	public RectTransform _layerRoot;
	public float _posMultiplier = 1f;

	public void UpdatePosition(float parentOffset)
	{
		float offset = parentOffset * _posMultiplier;
		_layerRoot.anchoredPosition = new Vector2(-offset, 0);
	}
}
