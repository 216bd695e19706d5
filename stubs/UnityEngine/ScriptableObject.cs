// Stand-in for UnityEngine.ScriptableObject: data objects made with CreateInstance (Awake and OnEnable run at creation).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.ScriptableObjectCreated(so);
            return so;
        }
    }
}
