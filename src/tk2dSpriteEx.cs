using UnityEngine;

public class tk2dSpriteEx : MonoBehaviour 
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
