using UnityEngine;

/// <summary>
/// Has no behaviour; empty placeholder component.
/// </summary>
public class ReelMovementBlock : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {	
	}
	
	// Update is called once per frame
	void Update () 
    {	
	}
}
