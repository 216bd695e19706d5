// Part of the start: what Unity's loading of a scene or prefab does to the objects' serialized
// fields. A field that the scene file leaves out is not null after loading: a string is empty, an
// array or List empty, a serializable class or struct of the game's a new instance with its
// defaults. The Player's objects get the same before they wake.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GamePlayer
{
	static class Serialized
	{
		// Unity stops at this depth of nested serializable classes.
		const int MAX_DEPTH = 10;

		/// <summary>
		/// The components of a scene object or prefab and of its children.
		/// </summary>
		public static void Fill(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
			{
				if (c is MonoBehaviour)
				{
					FillFields(c, c.GetType(), 0);
				}
			}
		}

		/// <summary>
		/// An asset (a ScriptableObject).
		/// </summary>
		public static void Fill(ScriptableObject asset)
		{
			FillFields(asset, asset.GetType(), 0);
		}

		static void FillFields(object target, Type type, int depth)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
					{
						continue;
					}
					object value = f.GetValue(target);
					object filled = Value(value, f.FieldType, depth);
					if (!ReferenceEquals(value, filled) || f.FieldType.IsValueType)
					{
						f.SetValue(target, filled);
					}
				}
			}
		}

		static object Value(object value, Type type, int depth)
		{
			if (type == typeof(string))
			{
				return value ?? "";
			}
			if (type.IsPrimitive || type.IsEnum || typeof(Object).IsAssignableFrom(type) || depth >= MAX_DEPTH)
			{
				return value;
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				if (type.GetArrayRank() != 1 || !IsSerializable(element))
				{
					return value;
				}
				var array = (Array)value ?? Array.CreateInstance(element, 0);
				for (int i = 0; i < array.Length; i++)
				{
					array.SetValue(Value(array.GetValue(i), element, depth + 1), i);
				}
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				if (!IsSerializable(element))
				{
					return value;
				}
				var list = (IList)value ?? (IList)Activator.CreateInstance(type);
				for (int i = 0; i < list.Count; i++)
				{
					list[i] = Value(list[i], element, depth + 1);
				}
				return list;
			}
			if (!IsSerializable(type))
			{
				return value;
			}
			if (value == null)
			{
				ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (constructor == null)
				{
					return null;
				}
				value = constructor.Invoke(null);
			}
			if (!IsEngineType(type))
			{
				FillFields(value, type, depth + 1);
			}
			return value;
		}

		static bool IsEngineType(Type t)
		{
			return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
		}

		// The game's [Serializable] classes and structs, and the engine's serializable values
		// (curves, gradients, events); not interfaces, delegates, abstract types or System types.
		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)
				|| (t.Namespace != null && t.Namespace.StartsWith("System")))
			{
				return false;
			}
			return t.IsSerializable || IsEngineType(t);
		}
	}
}
