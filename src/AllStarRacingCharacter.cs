/*
 * MonoBehaviour with empty Start and Update callbacks, adding no behaviour.
 */
using UnityEngine;

public class AllStarRacingCharacter : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
