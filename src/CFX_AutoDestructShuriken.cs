/*
 * Waits until the end of the frame and, if AutoStart is set, starts the particle system. It then
 * polls every half second until the system and its children are no longer alive. Finally it
 * deactivates or destroys this object or its parent, depending on OnlyDeactivate and HasParent.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
	public bool AutoStart;
	public bool HasParent;

	void OnEnable()
	{
		StartCoroutine(CheckIfAlive());
	}

	IEnumerator CheckIfAlive()
	{
		yield return new WaitForEndOfFrame ();
		if (AutoStart)
		{
			GetComponent<ParticleSystem>().Emit(0);
			GetComponent<ParticleSystem>().Play(true);
		}
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			if (!GetComponent<ParticleSystem>().IsAlive(true))
			{
				if (OnlyDeactivate)
				{
					if(HasParent)
						transform.parent.gameObject.SetActive(false);
					else	
						gameObject.SetActive(false);
				}
				else if(HasParent)
					GameObject.Destroy(transform.parent.gameObject);
				else
					GameObject.Destroy(gameObject);
				break;
			}
		}
	}
}
