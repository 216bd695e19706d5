/*
 * Throws an obstacle aside after the taxi hits it. The base hit reaction runs first, then a
 * coroutine moves the transform each frame using random starting velocities and gravity for a
 * fixed time, and finally destroys the object.
 */
using UnityEngine;
using System.Collections;

public class EnvironmentalStreetObstacle : StreetObstacle
{
    public Vector2 _xVelocityRange;
    public Vector2 _yVelocityRange;
    public Vector2 _zVelocityRange;
    public float _gravity;
    public float _flyOffTime;

    public override void OnCollideWithTaxi()
    {
        base.OnCollideWithTaxi();
        StartCoroutine(OnCollideWithTaxiCor());
    }

    private IEnumerator OnCollideWithTaxiCor()
    {
        if (TaxiController.instance != null)
        {
            float xVelocity = Random.Range(_xVelocityRange.x, _xVelocityRange.y);
            float yVelocity = Random.Range(_yVelocityRange.x, _yVelocityRange.y);
            float zVelocity = Random.Range(_zVelocityRange.x, _zVelocityRange.y);
            // The flight is timed in game time, so a _flyOffTime of zero or less skips the loop
            // and destroys the object at once.
            float endTime = Time.time + _flyOffTime;
            while (Time.time < endTime)
            {
                Vector3 distanceThisFrame = new Vector3();
                distanceThisFrame.x += xVelocity * Time.deltaTime;
                distanceThisFrame.y += yVelocity * Time.deltaTime;
                distanceThisFrame.z += zVelocity * Time.deltaTime;
                _t.position += distanceThisFrame;
                // Gravity changes only the vertical velocity, so a negative _gravity turns the
                // rise into a fall.
                yVelocity += _gravity * Time.deltaTime;
                yield return 1;
            }
        }
        Destroy(gameObject);
    }
}
