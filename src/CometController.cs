using System.Collections;
using UnityEngine;

/// <summary>
/// The comet effect on a fly-by symbol (ReelSymbol2D.CreateComet): its trail shows while the reel
/// spins, and it explodes when the symbol stops in a visible row, then removes itself.
/// </summary>
public class CometController : MonoBehaviour
{
	public GameObject _trail;
	public GameObject _explosion;
	public float _explosionTime = 1f;

	/// <summary>
	/// Shows the trail for time seconds.
	/// </summary>
	public void Animate(float time)
	{
		SetActive(_trail, true);
		SetActive(_explosion, false);
		StopAllCoroutines();
		StartCoroutine(HideAfter(_trail, time));
	}

	public void Explode()
	{
		StopAllCoroutines();
		SetActive(_trail, false);
		SetActive(_explosion, true);
		Destroy(gameObject, _explosionTime);
	}

	IEnumerator HideAfter(GameObject go, float time)
	{
		yield return new WaitForSeconds(time);
		SetActive(go, false);
	}

	static void SetActive(GameObject go, bool active)
	{
		if (go != null)
		{
			go.SetActive(active);
		}
	}
}
