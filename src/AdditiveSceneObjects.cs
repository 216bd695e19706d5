using UnityEngine;

public class AdditiveSceneObjects : MonoBehaviour {
	public GameObject[] _destroyObjs;

	private void Awake() {
		//When the slotmachine is disabled, remove all the additive scene objects.
		SlotMachine.instance.OnBeforeDisable += Destroy;
	}

	private void Destroy() {
		Destroy(gameObject);
	}

	private void OnDestroy() {
		//Unregister from action
		SlotMachine.instance.OnBeforeDisable -= Destroy;
		
		// Unity's overloaded null check catches an already destroyed component, so the array below
		// is only walked while this object still exists.
		if(this == null || gameObject==null) {
			return;
		}
		
		for(int i=0; i<_destroyObjs.Length; i++) {
			if (_destroyObjs[i] != null)
			{
				GameObject obj = _destroyObjs[i];

				if (obj != null)
				{
					Object.Destroy(obj);
				}
			}
		}
	}
}
