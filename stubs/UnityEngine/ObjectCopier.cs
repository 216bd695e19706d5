// Part of the UnityEngine.Object stand-in: Object.Instantiate. A GameObject is copied with its children and
// components; their serialized fields (public or [SerializeField], as Unity serializes them; every field of the
// engine's own UnityEngine.* types) are copied, and references to objects inside the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class ObjectCopier
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                Object copy = CopyAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(sourceGo, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
            root.name = sourceGo.name + "(Clone)";

            Transform t = root.m_Transform;
            if (position.HasValue)
            {
                t.SetParentInternal(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else
            {
                // Without a position the copy keeps the original's local values under the new parent,
                // unless asked to keep its world placement.
                if (worldSpace)
                {
                    t.m_LocalPosition = sourceGo.m_Transform.position;
                    t.m_LocalRotation = sourceGo.m_Transform.rotation;
                    t.m_LocalScale = sourceGo.m_Transform.lossyScale;
                    t.SetParentInternal(parent, true);
                }
                else t.SetParentInternal(parent, false);
            }
            Host.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            go.m_Active = source.m_Active;
            go.layer = source.layer;
            go.tag = source.tag;
            go.hideFlags = source.hideFlags;
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy = Host.CreateComponent(go, c.GetType());
                var tr = c as Transform;
                if (tr != null)
                {
                    var ct = (Transform)copy;
                    go.m_Transform = ct;
                    ct.m_LocalPosition = tr.m_LocalPosition;
                    ct.m_LocalRotation = tr.m_LocalRotation;
                    ct.m_LocalScale = tr.m_LocalScale;
                }
                var b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.m_GameObject, map);
                childCopy.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        static Object CopyAsset(Object original)
        {
            var so = original as ScriptableObject;
            // Any other asset is copied member by member, so its array and object fields stay
            // shared with the original, whereas Unity gives the clone its own data.
            if (so == null) return original.ShallowCopy();
            var copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>(), 0);
            Host.ScriptableObjectCreated(copy);
            return copy;
        }

        static bool IsEngineType(Type t)
        {
            return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine."));
        }

        // The fields the engine keeps itself (hierarchy, lifecycle state) are set by CloneTree, not copied.
        static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);
        }

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                bool all = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    object value = CopyValue(f.GetValue(source), f.FieldType, map, depth);
                    if (value != Skip) f.SetValue(target, value);
                }
            }
        }

        static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (!IsSerializable(declared)) return Skip;
            // A null field of a game [Serializable] class stays null in the copy, whereas Unity's
            // serializer gives such a field a fresh instance.
            if (value == null) return null;
            var o = value as Object;
            if (o != null)
            {
                Object copy;
                return map.TryGetValue(o, out copy) ? copy : o;
            }
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal) return value;
            if (depth > 10) return Skip;
            if (vt.IsArray)
            {
                var src = (Array)value;
                Type element = vt.GetElementType();
                Array arr = Array.CreateInstance(element, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object v = CopyValue(src.GetValue(i), element, map, depth + 1);
                    if (v != Skip) arr.SetValue(v, i);
                }
                return arr;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = vt.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    object v = CopyValue(item, element, map, depth + 1);
                    list.Add(v == Skip ? null : v);
                }
                return list;
            }
            if (IsEngineType(vt) && vt.IsValueType) return value;
            object target = vt.IsValueType ? value : CreateInstance(vt);
            CopyFields(value, target, vt, map, depth + 1);
            return target;
        }

        static object CreateInstance(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // What Unity would serialize: values, engine objects, one-dimensional arrays and Lists of those,
        // and [Serializable] classes and structs of the game's own.
        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers pass this check, so fields such as int[][] or List<int[]> are
            // copied here, although Unity serializes no nested array or List.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (IsEngineType(t)) return t.IsValueType || t.IsSerializable;
            return t.IsSerializable;
        }
    }
}
