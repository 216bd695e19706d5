/*
 * Spawns numberOfLights copies of the light prefab as children of this object, one every
 * spawnDelay seconds, each stepped a further distanceApart_x and distanceApart_y from this
 * object's position while keeping its z.
 */
using UnityEngine;
using System.Collections;

public class America777_LightBuilder : MonoBehaviour
{
	public GameObject light;
	public float distanceApart_x;
	public float distanceApart_y;
	public int numberOfLights;
	public float spawnDelay;

	IEnumerator Start ()
	{
		for (int i = 0; i < numberOfLights; i ++)
		{
			GameObject go = Instantiate(light, new Vector3(transform.position.x + (i * distanceApart_x),transform.position.y + (i * distanceApart_y), transform.position.z), Quaternion.identity);
			go.transform.parent = transform;

			yield return new WaitForSeconds(spawnDelay);
		}

		ZENLANIX.Debug.Log("Finished Placing Lights");
	}
}
