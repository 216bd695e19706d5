/*
 * Jitters the local Z rotation every frame while keeping the current X and Y angles.
 */
using UnityEngine;

public class SimpleShiver : MonoBehaviour
{
    private Vector3 startRotation;
    public float shiverPower = 2f;



    // Use this for initialization
    void Start()
    {
        startRotation = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z);
    }

    // Update is called once per frame
    void Update()
    {
        // The offset is measured from the angle saved in Start, not the current one, so Z stays
        // within ±shiverPower degrees and does not drift.
        transform.localRotation = Quaternion.Euler(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, startRotation.z + Random.Range(-shiverPower, shiverPower)));
    }
}
