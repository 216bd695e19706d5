// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the scene's input hub, here only the
// current instance and the selected object, which a click may set.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		[System.NonSerialized] GameObject _selected;

		public GameObject currentSelectedGameObject
		{
			get { return _selected; }
		}

		void OnEnable()
		{
			current = this;
		}

		void OnDisable()
		{
			if (current == this)
			{
				current = null;
			}
		}
	}
}
