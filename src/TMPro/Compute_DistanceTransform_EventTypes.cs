/*
 * Two event states for a distance-transform computation: Processing is 0 and Completed is 1.
 */
using UnityEngine;


namespace TMPro
{
    public enum Compute_DistanceTransform_EventTypes
    {
        Processing = 0,
        Completed = 1
    }
}
