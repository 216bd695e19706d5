/*
 * When a collider carrying a bonus ball enters this trigger, the ball makes a random jump and a
 * hit effect spawns midway between the ball and the obstacle.
 */
using UnityEngine;


public class SuperMonkeyBonus3dObstacle : MonoBehaviour
{
	public GameObject _onHitFx;

	private void OnTriggerEnter( Collider other )
	{
		SuperMonkeyBonus3dBall ball = other.gameObject.GetComponent<SuperMonkeyBonus3dBall>();
		if (ball != null)
		{
			ball.DoRandomJump();
			Vector3 pos = (other.transform.position + transform.position)/2;
			GameObject vfx = Instantiate(_onHitFx, pos, Quaternion.identity);
			vfx.SetActive(true);
		}
		
	}
}
