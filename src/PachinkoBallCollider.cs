/*
 * Forwards 3D and 2D trigger entries on this object to the linked PachinkoBall's OnCollide,
 * passing the other collider's transform.
 */
using UnityEngine;

public class PachinkoBallCollider : MonoBehaviour 
{
	#region Public Members

	public PachinkoBall _ball;

	#endregion

	#region Methods

	public void OnTriggerEnter(Collider otherCollider)
	{
		_ball.OnCollide( otherCollider.transform );
	}

    public void OnTriggerEnter2D( Collider2D otherCollider )
    {
        _ball.OnCollide( otherCollider.transform );
    }

	#endregion
}
