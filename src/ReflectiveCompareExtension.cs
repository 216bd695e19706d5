/*
 * Compares two objects member by member, using the public instance fields and the readable,
 * parameterless properties of the declared type T. Values are compared by their JsonFx JSON text,
 * and each differing member is returned as a Variance holding both values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JsonFx.Json;
using UnityEngine;

using System.Xml.Serialization;

public static  class ReflectiveCompareExtension
{
	public struct Variance
	{
		public readonly MemberInfo Member; // Field or Property
		public readonly object Value1;
		public readonly object Value2;

		public Variance(MemberInfo member, object value1, object value2)
		{
			Member = member; Value1 = value1; Value2 = value2;
		}

		public override string ToString()
		{
			// Renders as "Name :: value1 | value2", with both values in JSON form.
			return string.Format("{0} :: {1} | {2}", Member.Name, Value1.ToFancyString(), Value2.ToFancyString());
		}
	}

	public static List<Variance> ReflectiveCompare<T>(this T obj1, T obj2)
	{
		List<Variance> variances = new List<Variance>();
		MemberInfo[] fieldInfo;
		// The members come from typeof(T), not the runtime type, so members present only on a
		// derived type are not compared.
		fieldInfo = typeof(T).GetMembers(BindingFlags.Public | BindingFlags.Instance); 
		foreach(MemberInfo m in fieldInfo)
		{
			if(m.MemberType == MemberTypes.Field)
			{
				FieldInfo f = (FieldInfo)m;

				var v1 = f.GetValue(obj1);
				var v2 = f.GetValue(obj2);

				if(!AreEqual(f.FieldType, v1, v2))
				{
					variances.Add(new Variance(f, v1, v2));
				}
			}
			else if(m.MemberType == MemberTypes.Property)
			{
				PropertyInfo p = (PropertyInfo)m;

				if (p.CanRead && p.GetGetMethod().GetParameters().Length == 0) // CanRead returns true even on indexers - which we don't support)
				{
					var v1 = p.GetValue(obj1, null);
					var v2 = p.GetValue(obj2, null);
					if(!AreEqual(p.PropertyType, v1, v2))
					{
						variances.Add(new Variance(p, v1, v2));
					}
				}
			}
		}
		return variances;
	}

	private static bool AreEqual(Type t, object val1, object val2)
	{
		// Two nulls count as equal. A null set against a value counts as equal only for the listed
		// collection types, where it is judged by Count; any other null-versus-value pair differs.
		if(val1 == null && val2 == null)
		{
			return true;
		}
		else if(val1 == null || val2 == null)
		{
			if((t.IsGenericType && 
			   (t.GetGenericTypeDefinition() == typeof(List<>) ||
			 t.GetGenericTypeDefinition() == typeof(HashSet<>) ||
			 t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			|| t == typeof(GenericKeyValueCollection))
			{
				var p = t.GetProperty("Count"); // works on list, hashset and dictionary
				int val1Count = val1 == null ? 0 : (int)p.GetValue(val1, null);
				int val2Count = val2 == null ? 0 : (int)p.GetValue(val2, null);

				return val1Count == val2Count; // if one is null and the other is 0, they're equal. 
			}
			return false;
		}
		
		var v1 = val1.ToFancyString();
		var v2 = val2.ToFancyString();

		// For DateTime, a trailing 'Z' is trimmed when the texts differ, so the same time with and
		// without the UTC marker compares equal.
		if(t == typeof(DateTime))
		{
			if(v1 != v2)
			{
				v1 = v1.TrimEnd(new char[]{'Z'});
				v2 = v2.TrimEnd(new char[]{'Z'});
			}
		}
        
		return v1 == v2;
	}

	public static string ToFancyString(this object val)
	{
		if(val == null)
		{
			// Null becomes the literal text "null", so it can be formatted safely in ToString.
			return "null";
		}
		return JsonWriter.Serialize(val);
	}
}
