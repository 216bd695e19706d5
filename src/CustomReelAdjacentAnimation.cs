/*
 * While this object exists, moves and scales the slot machine's reel holder to a configured layout
 * and additively loads the "sonic objects" scene; on destruction it restores the saved transform
 * and unloads that scene. With _lerp set, position and scale blend between the phone and tablet
 * values by aspect ratio; otherwise widescreen uses the phone values and any other screen the
 * tablet values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CustomReelAdjacentAnimation : MonoBehaviour {
	public Vector3 _reelPos;
	public Vector3 _reelScaleAdjustment = Vector3.one;
	public Vector3 _reelPosTablet;
	public Vector3 _reelScaleAdjustmentTablet = Vector3.one;
	public bool _lerp;

	private SlotMachine _slotMachine;

	private Vector3 _oldPos;
	private Vector3 _oldScale;

	private Transform _animation;

	private void Awake () {
		_slotMachine = SlotMachine.instance;

		// Captured before any change so OnDestroy can put the holder back exactly.
		_oldPos = _slotMachine._reelsHolder.localPosition;
		_oldScale = _slotMachine._reelsHolder.localScale;

		// Tablet values are the fallback when neither lerping nor widescreen applies.
		Vector3 tempPos = _reelPosTablet;
		Vector3 tempScale = _reelScaleAdjustmentTablet;
		if (_lerp) {
			float lerpRatio = AspectRatioScaler.GetLerpRatio(true);

			tempPos = Vector3.Lerp(_reelPos, _reelPosTablet, lerpRatio);
			tempScale = Vector3.Lerp(_reelScaleAdjustment, _reelScaleAdjustmentTablet, lerpRatio);
		}
		else if (Brain._widescreen) {
			tempPos = _reelPos;
			tempScale = _reelScaleAdjustment;
		}
		
		_slotMachine._reelsHolder.localPosition = tempPos;
		_slotMachine._reelsHolder.localScale = tempScale;

		SceneManager.LoadScene("sonic objects", LoadSceneMode.Additive);
	}

	private void OnDestroy () {
		_slotMachine._reelsHolder.localPosition = _oldPos;
		_slotMachine._reelsHolder.localScale = _oldScale;

		if ( _animation != null) {
			Destroy(_animation.gameObject);
		}
		SceneManager.UnloadScene("sonic objects");
	}
}
