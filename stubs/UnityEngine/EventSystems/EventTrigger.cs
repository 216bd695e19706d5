// Stand-in for Unity's UnityEngine.EventSystems.EventTrigger: a component whose entries, each an
// event type with its calls (set in the inspector), run when the object gets that pointer event.
// Only the pointer down and up events that the game's prefabs use.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType
	{
		PointerDown = 2,
		PointerUp = 3
	}

	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[System.Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[System.Serializable]
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField]
		List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get
			{
				if (m_Delegates == null)
				{
					m_Delegates = new List<Entry>();
				}
				return m_Delegates;
			}
			set { m_Delegates = value; }
		}

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers)
			{
				if (entry.eventID == id && entry.callback != null)
				{
					entry.callback.Invoke(eventData);
				}
			}
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerDown, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerUp, eventData);
		}
	}
}
