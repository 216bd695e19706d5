/*
 * Empty component with no state; its Start and Update do nothing.
 */
using UnityEngine;

public class SuperMonkeyBonus3dSpawnable : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{

	}
}
