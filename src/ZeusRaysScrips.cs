/*
 * Spins this object about its z axis every physics step and copies the alpha field into its
 * material colour each step. Meanwhile HOTween tweens alpha and local scale toward random targets.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ZeusRaysScrips : MonoBehaviour {
	public float rotator ;
	public float rotateSpeed = 0.5f ;
	public float alpha = 1f ;
	public float size = 1f ;

	private void  Start (){
		goAgain (); 
	}
	
	private void  FixedUpdate (){
	
		rotator += rotateSpeed;
		this.transform.rotation = Quaternion.Euler (0f, 0f, rotator);
		this.transform.GetComponent<Renderer>().material.color = new Color (1f , 1f , 1f , alpha);
	}

	private void  goAgain (){
		var scale = Random.Range (this.size, size + 0.3f);
		HOTween.To (this, Random.Range (0.6f, 1.2f), new TweenParms().Prop ("alpha", Random.Range (0.5f, 0.8f)).Ease (EaseType.Linear));
		// Chaining goAgain as OnComplete restarts both tweens when the scale tween ends, so the
		// cycle repeats forever.
		HOTween.To (this.transform, Random.Range (0.7f, 0.8f), new TweenParms().Prop ("localScale", new Vector3 (scale, scale, 0f)).Ease(EaseType.Linear).OnComplete(goAgain));
	}
}
