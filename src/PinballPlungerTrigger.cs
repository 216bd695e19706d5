/*
 * Tracks the colliders tagged Ball that are currently inside the plunger lane trigger. PinballGame
 * and PinballPlunger read _balls to decide whether plunger controls and launching apply.
 */
using System.Collections.Generic;
using UnityEngine;

public class PinballPlungerTrigger : MonoBehaviour
{
    private const string BALL_TAG = "Ball";

    public List<Collider> _balls {get; private set;}

    private void Awake()
    {
        _balls = new List<Collider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        var tag = other.GetComponent<CustomTag>();
        if(tag != null)
        {
            switch(tag._tag)
            {
                case BALL_TAG :
                    _balls.Add(other);
                    break;
                default :
                    break;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var tag = other.GetComponent<CustomTag>();
        if(tag != null)
        {
            switch(tag._tag)
            {
                case BALL_TAG :
                    // List.Remove drops one matching entry, which pairs each exit with an earlier
                    // enter for the same collider.
                    _balls.Remove(other);
                    break;
                default :
                    break;
            }
        }
    }
}
