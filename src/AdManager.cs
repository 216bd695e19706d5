/*
 * Destroys its own GameObject on Awake, so it never runs further.
 */
using UnityEngine;

public class AdManager : MonoBehaviour {
    
    void Awake()
    {
        Destroy(this.gameObject);
    }
}
