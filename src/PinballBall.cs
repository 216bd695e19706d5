/*
 * Reports a pinball's hits and its loss through events. Collisions and trigger entries are routed
 * by the CustomTag string on the other object. Prizes, from either path, raise OnPrizeHit only
 * while active. Bumpers kick the ball with an impulse and raise OnBumperHit. A tagged object
 * missing its component is logged instead. Dropping below y = -20 raises OnDie and destroys the
 * ball.
 */
using System;
using UnityEngine;

public class PinballBall : MonoBehaviour
{
	public event Action<PinballBall>					OnDie;
	public event Action<PinballBall, PinballBumper>		OnBumperHit;
	public event Action<PinballBall, PinballPrize>		OnPrizeHit;

	public Transform									_t						{ get; private set; }
	public Rigidbody                                    _rb                     { get; private set; }

    void Awake()
	{
		_t		= transform;
        _rb     = GetComponent<Rigidbody>();
    }

	void Update()
	{
		// OnDie fires before Destroy is requested, so handlers get the ball while it still exists.
		if (_t.position.y < -20)
		{
			if (OnDie != null)
				OnDie(this);
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter(Collision collision)
	{
        CustomTag otherT = collision.gameObject.GetComponent<CustomTag>();
        if (otherT == null)
            return;

        switch (otherT._tag)
		{
			case "Prize":
                HandlePrizeCollision(otherT);
				break;
			case "Bumper":
			    PinballBumper bumper = otherT.GetComponent<PinballBumper>();
			    if (bumper != null)
                {
                    ContactPoint contact = collision.contacts[0];
                    // The impulse is the bumper's _force times the first contact's unit normal,
                    // applied at that contact point.
                    _rb.AddForceAtPosition(bumper._force * contact.normal, contact.point, ForceMode.Impulse);
                    if (OnBumperHit != null)
				        OnBumperHit(this, bumper);
                }
                else
                {
                    FC.Debug.LogError("No PinballBumper component attached.", otherT);
                }

                break;
		}
    }

	void OnTriggerEnter(Collider other)
	{
        CustomTag otherT = other.GetComponent<CustomTag>();
        if (otherT == null)
			return;
		
		switch (otherT._tag)
		{
			case "Prize":
                HandlePrizeCollision(otherT);
                break;
		}
	}

    void HandlePrizeCollision(CustomTag otherT)
    {
        PinballPrize prize = otherT.GetComponent<PinballPrize>();
        if (prize != null)
        {
            if (prize._active)
            {
                if (OnPrizeHit != null)
                    OnPrizeHit(this, prize);
            }
        }
        else
        {
            FC.Debug.LogError("No PinballPrize component attached.", otherT);
        }
    }
}
