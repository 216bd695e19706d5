using UnityEngine;
using System.Collections;


/// <summary>
/// Simple keyframe-based animation script
/// 
/// e.g. [(0,-1), 0.5, (0,0); (0,0), 1, (0,0)] - a jump that last for 1.5 sec in total, 0.5 for a bouce and 1 for a standby
/// 
/// Used mainly to toggle backgrounds and anims for spin rating
/// </summary>
public class FCScriptedAnimBehavior : MonoBehaviour {
	public FCScriptedAnim[] _anims;
	
	void Start() {
		if (_anims.Length > 0) 
		{
			StartCoroutine(Animate());
		}
	}
	
	
	IEnumerator Animate() 
	{
		for (int i = 0; i < _anims.Length; i++) {
			FCScriptedAnim anim = _anims[i];
		
			if (anim._delay > 0)
				yield return new WaitForSeconds(anim._delay);
		
			// Loop and BackAndForth loop forever, so no later entries in the list ever run.
			if (anim._loopType == FCScriptAnimLoopType.OneTime) {
				yield return StartCoroutine(RunAnim(anim));
				
			} else if (anim._loopType == FCScriptAnimLoopType.Loop) {
				while (true) {
					yield return StartCoroutine(RunAnim(anim));
				}
				
			} else if (anim._loopType == FCScriptAnimLoopType.BackAndForth) {
				while (true) {
					yield return StartCoroutine(RunAnim(anim));
					// Negating the offset runs the same move back; it is restored after each pair.
					anim._position = anim._position * -1;
					yield return StartCoroutine(RunAnim(anim));
					anim._position = anim._position * -1;
				}
			}
		}
	}
	
	IEnumerator RunAnim(FCScriptedAnim anim) {
		// position
		if (anim._position != Vector3.zero) {
			Vector3 startPos;
			Vector3 endPos;

			if (anim._coordinatesType == FCScriptAnimCoordinatesType.Global) {
				startPos = anim._t.position;
				endPos = startPos + anim._position;
				
				float t = 0;
				float time = 0;
				while (t < 1) {
					// t is taken before time grows, so the first frame evaluates the curve at 0.
					// The last can pass 1 before the loop ends.
					t = time/anim._time;
					time += Time.deltaTime;
					
					Vector3 pos = Vector3.Lerp(startPos, endPos, anim._curve.Evaluate(t));
					anim._t.position = pos;
					
					// Any yielded value waits one frame.
					yield return 1;
				}
			} else {
				startPos = anim._t.localPosition;
				endPos = startPos + anim._position;
				
				float t = 0;
				float time = 0;
				while (t < 1) {
					t = time/anim._time;
					time += Time.deltaTime;
					
					Vector3 pos = Vector3.Lerp(startPos, endPos, anim._curve.Evaluate(t));
					anim._t.localPosition = pos;
					
					yield return 1;
				}
			}
		}
	}
}
