using UnityEngine;

public class CFX_AutodestructWhenNoChildren : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// This also fires on the first frame if the object starts childless.
		if (transform.childCount == 0)
		{
			GameObject.Destroy(gameObject);
		}
	}
}
