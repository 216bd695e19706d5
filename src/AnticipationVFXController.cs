using UnityEngine;

public class AnticipationVFXController : MonoBehaviour
{
	[SerializeField]
	private Transform _prefab;	// Particle template
	private Transform _instance;		// Instance of the prefab
	private AnimationEventsListener _eventListener;		// Listener on the instance that receives enable/disable events

	public void OnCreate()
	{
		// Else the prefab will be destroyed along with the container.
		if(_prefab != null)
		{
			_instance = Instantiate<Transform>(_prefab);
			// The instance is parented beside this controller rather than under it, because
			// otherwise it would be destroyed with the container.
			_instance.parent = this.transform.parent;	// Add to the same parent as this controller it was initied by
			_instance.localPosition = this.transform.localPosition;
			_instance.localRotation = this.transform.localRotation;
			_instance.localScale = this.transform.localScale;
			_eventListener = _instance.GetComponent<AnimationEventsListener>();
			// The instance starts hidden and is shown only through OnEnable.
			_instance.SafeSetStatus(false);	
		}
	}

	private void OnDestroy()
	{
		if( _instance != null)
		{
			// The instance is not a child of this controller, so it has to be destroyed
			// explicitly.
			Destroy(_instance.gameObject);
		}
	}

	private void OnEnable()
	{
		// OnEnable can run before OnCreate, in which case nothing is shown.
		if(_instance != null)
		{
			_instance.SafeSetStatus(true);
			if(_eventListener != null)
			{
				_eventListener.RegisterEvent("enable");
			}
		}
	}

	private void OnDisable()
	{
		if(_instance != null && _eventListener != null)
		{
			_eventListener.RegisterEvent("disable");
		}
	}
}
