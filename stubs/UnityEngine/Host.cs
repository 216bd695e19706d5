// The engine stand-in's own host loop (not a Unity API): it keeps every live object, calls the lifecycle
// messages in Unity's order, runs coroutines and end-of-frame destroys, and advances Time.
// Frame() is one frame; Run/RunUntil run frames; Reset() clears the whole engine for the next test or run.
// Pause(paused) and Quit() are the device sending the app to the background and ending it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause;
        }

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Dictionary<string, Object>> bundles = new Dictionary<string, Dictionary<string, Object>>();
        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

        // One frame: pending Starts, FixedUpdate steps, Update, coroutines, LateUpdate,
        // end-of-frame coroutines, destroys, then a requested scene load.
        public static void Frame()
        {
            int rate = Application.targetFrameRate;
            // Each frame advances time by a fixed step of 1/targetFrameRate seconds, or 1/30 when
            // no rate is set (a rate of 60 gives about 0.0167 s), however much real time passes;
            // Unity measures the real time between frames.
            Time.BeginFrame(1f / (rate > 0 ? rate : 30));
            RunStarts();
            while (Time.m_FixedTime + Time.fixedDeltaTime <= Time.m_Time + 1E-05f)
            {
                Time.m_FixedTime += Time.fixedDeltaTime;
                Time.m_InFixedTimeStep = true;
                CallAll(m => m.FixedUpdate);
                // Unity runs its physics simulation at this point, after FixedUpdate, moving
                // rigidbodies and sending collision messages; here Triggers2D.Step is the only
                // call made in its place.
                Triggers2D.Step(gameObjects);
                RunCoroutines(typeof(WaitForFixedUpdate));
                Time.m_InFixedTimeStep = false;
            }
            CallAll(m => m.Update);
            RunCoroutines(null);
            CallAll(m => m.LateUpdate);
            // Nothing is rendered between LateUpdate and these end-of-frame coroutines; in Unity
            // they resume only after the frame has been rendered.
            RunCoroutines(typeof(WaitForEndOfFrame));
            RunDestroys();
            SceneManagement.SceneManager.ProcessPending();
            Input.EndFrame();
            behaviours.RemoveAll(b => b.m_Destroyed);
            gameObjects.RemoveAll(g => g.m_Destroyed);
            coroutines.RemoveAll(c => c.m_Done);
        }

        // Runs frames until the given game time (unscaled) has passed.
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 1E-04f) Frame();
        }

        // Runs frames until done() is true (checked before each frame) or maxSeconds have passed; says whether done.
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end - 1E-04f) return false;
                Frame();
            }
            return true;
        }

        // Destroys every object (also DontDestroyOnLoad ones) and clears time, PlayerPrefs and registered resources and bundles.
        public static void Reset()
        {
            for (int pass = 0; pass < 4 && (gameObjects.Count > 0 || scriptableObjects.Count > 0); pass++)
            {
                foreach (GameObject go in gameObjects.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
                foreach (ScriptableObject so in scriptableObjects.ToArray()) DestroyNow(so);
                gameObjects.RemoveAll(g => g.m_Destroyed);
                scriptableObjects.RemoveAll(s => s.m_Destroyed);
            }
            gameObjects.Clear();
            scriptableObjects.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            destroys.Clear();
            resources.Clear();
            bundles.Clear();
            Resources.ClearCache();
            Time.Reset();
            PlayerPrefs.Reset();
            Random.Reset();
            Triggers2D.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            SceneManagement.SceneManager.Reset();
        }

        // What Resources.Load returns for this path.
        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

        internal static Object RegisteredResource(string path)
        {
            Object o;
            return resources.TryGetValue(path, out o) ? o : null;
        }

        // What the asset bundle of this name (its file's name up to the first dot, as
        // "timedeventquest_x" in "bundles-3/timedeventquest_x/timedeventquest_x.2x.Android.0.unity3d")
        // hands out for the asset's name, once the game has downloaded and loaded it.
        public static void RegisterBundleAsset(string bundle, string name, Object asset)
        {
            Dictionary<string, Object> assets;
            if (!bundles.TryGetValue(bundle, out assets))
            {
                bundles[bundle] = assets = new Dictionary<string, Object>();
            }
            assets[name] = asset;
        }

        internal static Dictionary<string, Object> RegisteredBundle(string bundle)
        {
            Dictionary<string, Object> assets;
            return bundles.TryGetValue(bundle, out assets) ? assets : null;
        }

        // Objects.

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.m_Destroyed) yield return go;
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in gameObjects)
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null) continue;
                if (go.m_Transform == t) return i;
                i++;
            }
            return -1;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
            foreach (ScriptableObject so in scriptableObjects.ToArray())
                if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null) behaviours.Add(mb);
            return c;
        }

        // Adding a RectTransform to an object replaces its Transform, keeping its place in the hierarchy.
        internal static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = go;
            go.m_Components[go.m_Components.IndexOf(old)] = t;
            go.m_Transform = t;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Destroyed = true;
            return t;
        }

        internal static void ScriptableObjectCreated(ScriptableObject so)
        {
            scriptableObjects.Add(so);
            Messages m = MessagesOf(so.GetType());
            Call(so, m.Awake);
            Call(so, m.OnEnable);
        }

        // Lifecycle.

        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.m_Awoken || mb.m_Destroyed) return;
            mb.m_Awoken = true;
            Call(mb, MessagesOf(mb.GetType()).Awake);
            RefreshEnabled(mb);
        }

        // Calls OnEnable or OnDisable when the behaviour's enabled-and-active state has changed.
        internal static void RefreshEnabled(MonoBehaviour mb)
        {
            bool should = mb.m_Awoken && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
            if (should && !mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = true;
                if (!mb.m_Started && !mb.m_StartQueued)
                {
                    mb.m_StartQueued = true;
                    pendingStarts.Add(mb);
                }
                Call(mb, MessagesOf(mb.GetType()).OnEnable);
            }
            else if (!should && mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = false;
                Call(mb, MessagesOf(mb.GetType()).OnDisable);
            }
        }

        // The object has just become active in the hierarchy: Awake and OnEnable down its tree.
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null) continue;
                if (!go.activeInHierarchy) return;
                if (!mb.m_Awoken) Awaken(mb);
                else RefreshEnabled(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_Active) Activate(child.m_GameObject);
        }

        // The object has just become inactive in the hierarchy: OnDisable down its tree, coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null) continue;
                StopCoroutines(mb, x => true);
                RefreshEnabled(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_Active) Deactivate(child.m_GameObject);
        }

        static void RunStarts()
        {
            MonoBehaviour[] list = pendingStarts.ToArray();
            pendingStarts.Clear();
            foreach (MonoBehaviour mb in list)
            {
                mb.m_StartQueued = false;
                if (mb.m_Destroyed || mb.m_Started || !mb.m_EnabledCalled) continue;
                mb.m_Started = true;
                var routine = Call(mb, MessagesOf(mb.GetType()).Start) as IEnumerator;
                if (routine != null && Object.IsAlive(mb) && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine, null);
            }
        }

        static void CallAll(Func<Messages, MethodInfo> message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnabledCalled) continue;
                MethodInfo m = message(MessagesOf(mb.GetType()));
                if (m != null) Call(mb, m);
            }
        }

        // The device's own calls (the stand-in's API, not Unity's): the app goes to the background
        // or comes back (OnApplicationPause), or ends (OnApplicationQuit, then PlayerPrefs are kept).
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_EnabledCalled) Call(mb, MessagesOf(mb.GetType()).OnApplicationPause, new object[] { paused });
        }

        /// <summary>
        /// Only OnApplicationQuit is sent and PlayerPrefs are saved; nothing is destroyed, whereas
        /// Unity follows OnApplicationQuit with OnDisable and OnDestroy on every object as the app
        /// closes.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_EnabledCalled) Call(mb, MessagesOf(mb.GetType()).OnApplicationQuit);
            PlayerPrefs.Save();
        }

        // Destroy.

        internal static void ScheduleDestroy(Object obj, float t) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
            {
                if (d.Value > Time.time) continue;
                destroys.Remove(d);
                if (Object.IsAlive(d.Key)) DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                DestroyTree(go);
                Transform p = go.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.m_Transform);
                return;
            }
            var tr = obj as Transform;
            if (tr != null)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            var c = obj as Component;
            if (c != null)
            {
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
                return;
            }
            var so = obj as ScriptableObject;
            if (so != null)
            {
                Messages m = MessagesOf(so.GetType());
                Call(so, m.OnDisable);
                Call(so, m.OnDestroy);
            }
            obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            go.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, x => true);
                Messages m = MessagesOf(mb.GetType());
                if (mb.m_EnabledCalled)
                {
                    mb.m_EnabledCalled = false;
                    Call(mb, m.OnDisable);
                }
                if (mb.m_Awoken) Call(mb, m.OnDestroy);
                StopCoroutines(mb, x => true);
            }
            c.m_Destroyed = true;
        }

        // Coroutines.

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.m_Owner == (object)owner && !c.m_Done && which(c)) c.m_Done = true;
        }

        // Runs the coroutine up to its next yield and records what it waits for.
        static void Step(Coroutine c)
        {
            c.m_LastStepFrame = Time.frameCount;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_Owner);
                    c.m_Done = true;
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) Finished(c);
                    continue;
                }
                object y = top.Current;
                c.m_Wait = y;
                var seconds = y as WaitForSeconds;
                if (seconds != null) c.m_WaitUntil = Time.time + seconds.m_Seconds;
                // A coroutine that has already ended is not waited for, as in Unity.
                var ended = y as Coroutine;
                if (ended != null && ended.m_Done) continue;
                if (y is CustomYieldInstruction || y is AsyncOperation || y is YieldInstruction) return;
                var nested = y as IEnumerator;
                if (nested == null) return;
                c.m_Wait = null;
                c.m_Stack.Push(nested);
            }
        }

        // A coroutine that waits for this one goes on at once, as in Unity.
        static void Finished(Coroutine c)
        {
            c.m_Done = true;
            foreach (Coroutine waiting in coroutines.ToArray())
                if (!waiting.m_Done && waiting.m_Wait == c && Object.IsAlive(waiting.m_Owner) && waiting.m_Owner.m_GameObject.activeInHierarchy)
                    Step(waiting);
        }

        // phase: null for the step after Update, else the yield type that this phase resumes.
        static void RunCoroutines(Type phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (!Object.IsAlive(c.m_Owner) || !c.m_Owner.m_GameObject.activeInHierarchy)
                {
                    c.m_Done = true;
                    continue;
                }
                object w = c.m_Wait;
                if (phase != null)
                {
                    if (w == null || w.GetType() != phase) continue;
                }
                else
                {
                    if (c.m_LastStepFrame >= Time.frameCount) continue;
                    bool ready;
                    try
                    {
                        ready = Ready(c, w);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, c.m_Owner);
                        c.m_Done = true;
                        continue;
                    }
                    if (!ready) continue;
                }
                Step(c);
            }
        }

        static bool Ready(Coroutine c, object w)
        {
            if (w is WaitForSeconds) return Time.time >= c.m_WaitUntil;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            var custom = w as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            var op = w as AsyncOperation;
            if (op != null) return op.isDone;
            var other = w as Coroutine;
            if (other != null) return other.m_Done;
            return true;
        }

        // Messages by name.

        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return received;
        }

        // A method with this name taking no argument, or one argument that the value fits.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo noArg = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 0 && noArg == null) noArg = m;
                    else if (p.Length == 1 && value != null && p[0].ParameterType.IsInstanceOfType(value)) return m;
                    else if (p.Length == 1 && value == null && !p[0].ParameterType.IsValueType && noArg == null) noArg = m;
                }
            return noArg;
        }

        static Messages MessagesOf(Type type)
        {
            Messages m;
            if (messageCache.TryGetValue(type, out m)) return m;
            m = new Messages
            {
                Awake = Message(type, "Awake"),
                OnEnable = Message(type, "OnEnable"),
                Start = Message(type, "Start"),
                FixedUpdate = Message(type, "FixedUpdate"),
                Update = Message(type, "Update"),
                LateUpdate = Message(type, "LateUpdate"),
                OnDisable = Message(type, "OnDisable"),
                OnDestroy = Message(type, "OnDestroy"),
                OnApplicationQuit = Message(type, "OnApplicationQuit"),
                OnApplicationPause = Message(type, "OnApplicationPause", typeof(bool)),
            };
            messageCache[type] = m;
            return m;
        }

        static MethodInfo Message(Type type, string name, params Type[] parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, parameters, null);
                if (m != null) return m;
            }
            return null;
        }

        // Exceptions from game code are logged and the frame goes on, as in Unity.
        static object Call(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }
    }
}
