// Stand-in for UnityEngine.Object: base of every engine object (name, instance id, destroy, instantiate, find).
// A destroyed object compares equal to null and is false as a bool, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public partial class Object
    {
        static int nextInstanceId;
        // Every object made, as Unity keeps every loaded object: held weakly, so what nothing
        // references any more goes when the collector runs (Resources.FindObjectsOfTypeAll).
        static readonly List<WeakReference<Object>> loaded = new List<WeakReference<Object>>();
        static int loadedPruneAt = 1024;

        int m_InstanceID = NewInstanceId();

        public Object()
        {
            lock (loaded)
            {
                if (loaded.Count >= loadedPruneAt)
                {
                    loaded.RemoveAll(r => !r.TryGetTarget(out Object o) || o.m_Destroyed);
                    loadedPruneAt = Math.Max(1024, loaded.Count * 2);
                }
                loaded.Add(new WeakReference<Object>(this));
            }
        }

        // The objects that exist (made and not destroyed) and are still referenced.
        internal static List<Object> Loaded()
        {
            var alive = new List<Object>();
            lock (loaded)
            {
                foreach (WeakReference<Object> r in loaded)
                    if (r.TryGetTarget(out Object o) && !o.m_Destroyed) alive.Add(o);
            }
            return alive;
        }

        static int NewInstanceId() { return -System.Threading.Interlocked.Increment(ref nextInstanceId); }
        string m_Name = "";
        internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get
            {
                var c = this as Component;
                if (c != null && (object)c.m_GameObject != null) return c.m_GameObject.name;
                return m_Name;
            }
            set
            {
                var c = this as Component;
                if (c != null && (object)c.m_GameObject != null) c.m_GameObject.name = value;
                else m_Name = value;
            }
        }

        public int GetInstanceID() { return m_InstanceID; }

        internal static bool IsAlive(Object o) { return (object)o != null && !o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x), yNull = !IsAlive(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && !IsAlive(this);
        }
        public override int GetHashCode() { return m_InstanceID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destroyed at the end of the frame (or after t seconds); until then it still exists.
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // The stub ignores allowDestroyingAssets and destroys any live object at once, whereas
            // Unity refuses to destroy an asset unless that argument is true.
            if (!IsAlive(obj)) return;
            Host.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Host.FindObjects(type, false)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Host.FindObjects(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }

        public static Object Instantiate(Object original) { return ObjectCopier.Instantiate(original, null, true, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ObjectCopier.Instantiate(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = NewInstanceId();
            return copy;
        }
    }
}
