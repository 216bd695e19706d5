// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
// Invoke runs the persistent calls (set in the inspector, with no argument or an int; copied with the
// object), then the listeners in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected readonly List<System.Delegate> _listeners = new List<System.Delegate>();

		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}
	}

	// A call set in the inspector: serialized with its event, so a copy of a prefab keeps it, aimed
	// at the copy of its target.
	[System.Serializable]
	public class PersistentCall
	{
		public Object m_Target;
		public string m_MethodName;
		// The int the inspector passes, for a method that takes one.
		public bool m_HasIntArgument;
		public int m_IntArgument;
	}

	[System.Serializable]
	public class UnityEvent : UnityEventBase
	{
		List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void RemoveListener(UnityAction call) { _listeners.Remove(call); }

		/// <summary>
		/// The stand-in's way for the host to set a call in the inspector: a public method of a
		/// component, kept when the event's object is copied (Instantiate).
		/// </summary>
		public void AddPersistentListener(UnityAction call)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = (Object)call.Target, m_MethodName = call.Method.Name });
		}

		/// <summary>
		/// The same, for a method that takes the int the inspector gives it.
		/// </summary>
		public void AddPersistentListener(UnityAction<int> call, int argument)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = (Object)call.Target, m_MethodName = call.Method.Name, m_HasIntArgument = true, m_IntArgument = argument });
		}

		public void Invoke()
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				bool withInt = call.m_HasIntArgument;
				call.m_Target.GetType().GetMethod(call.m_MethodName, withInt ? new[] { typeof(int) } : System.Type.EmptyTypes).Invoke(call.m_Target, withInt ? new object[] { call.m_IntArgument } : null);
			}
			foreach (UnityAction call in _listeners.ToArray())
			{
				call();
			}
		}
	}

	[System.Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in _listeners.ToArray())
			{
				call(arg0);
			}
		}
	}
}
