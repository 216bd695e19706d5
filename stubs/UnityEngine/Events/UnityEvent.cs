// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
// Invoke runs the persistent calls (set in the inspector; copied with the object; an event with a value
// hands it to those that take it), then the listeners in the order they were added.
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
		// A call to a method of one parameter holds the argument set with it (Unity's ArgumentCache):
		// the parameter's type, and the object (aimed at the copy, as the target is), int, bool or string.
		public string m_ArgumentType;
		public Object m_ObjectArgument;
		public int m_IntArgument;
		public bool m_BoolArgument;
		public string m_StringArgument;
		// A call to a method of no parameter set on an event with a value (Unity's Void mode): the
		// value is not handed to it.
		public bool m_Void;

		internal void Invoke()
		{
			if (string.IsNullOrEmpty(m_ArgumentType))
			{
				m_Target.GetType().GetMethod(m_MethodName, System.Type.EmptyTypes).Invoke(m_Target, null);
				return;
			}
			System.Type type = System.Type.GetType(m_ArgumentType);
			object argument = type == typeof(int) ? m_IntArgument : type == typeof(bool) ? m_BoolArgument : type == typeof(string) ? m_StringArgument : (object)m_ObjectArgument;
			m_Target.GetType().GetMethod(m_MethodName, new[] { type }).Invoke(m_Target, new[] { argument });
		}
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
		/// An inspector call to a method of one parameter, with the argument set in the inspector:
		/// an object, an int, a bool or a string (GameObject.SendMessage's method name, say).
		/// </summary>
		public void AddPersistentListener<T>(UnityAction<T> call, T argument)
		{
			var persistent = new PersistentCall { m_Target = (Object)call.Target, m_MethodName = call.Method.Name, m_ArgumentType = typeof(T).AssemblyQualifiedName };
			object value = argument;
			if (value is int)
			{
				persistent.m_IntArgument = (int)value;
			}
			else if (value is bool)
			{
				persistent.m_BoolArgument = (bool)value;
			}
			else if (value is string)
			{
				persistent.m_StringArgument = (string)value;
			}
			else
			{
				persistent.m_ObjectArgument = (Object)value;
			}
			m_PersistentCalls.Add(persistent);
		}

		public void Invoke()
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				call.Invoke();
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
		List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }

		/// <summary>
		/// An inspector call to a method of no parameter, kept when the event's object is copied.
		/// </summary>
		public void AddPersistentListener(UnityAction call)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = (Object)call.Target, m_MethodName = call.Method.Name, m_Void = true });
		}

		/// <summary>
		/// An inspector call that is handed the event's own value (Unity's dynamic call), kept
		/// when the event's object is copied.
		/// </summary>
		public void AddPersistentListener(UnityAction<T0> call)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = (Object)call.Target, m_MethodName = call.Method.Name });
		}

		public void Invoke(T0 arg0)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (call.m_Void)
				{
					call.Invoke();
					continue;
				}
				call.m_Target.GetType().GetMethod(call.m_MethodName, new[] { typeof(T0) }).Invoke(call.m_Target, new object[] { arg0 });
			}
			foreach (UnityAction<T0> call in _listeners.ToArray())
			{
				call(arg0);
			}
		}
	}
}
