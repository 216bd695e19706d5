/*
 * Makes a deep copy by reflection, recursing through arrays and through every instance field,
 * public or not, up the base-type chain. Primitives, enums and strings come back as the same
 * object. Other objects are built with Activator.CreateInstance, so a class without a
 * parameterless constructor throws. Each reference is copied on its own, so two fields that share
 * one object end up with two separate copies.
 */
using System;
using System.Reflection;
using UnityEngine;


public static class DeepCloneHelpers
{
    public static T DeepClone<T>(this T obj)
    {
        if (ReferenceEquals(obj, null))
            throw new System.ArgumentNullException("Object is null");

        return (T)CloneProcedure(obj, null);
    }

    /// <summary>
    /// When fieldFilter is given, it skips any field it rejects; DeepClone passes null, so every
    /// field is copied.
    /// </summary>
    static object CloneProcedure(object obj, Predicate<FieldInfo> fieldFilter)
    {
        if (obj == null)
        {
            return null;
        }

        Type t = obj.GetType();
        if (t.IsPrimitive || t.IsEnum || t == typeof(string))
        {
            return obj;
        }

        if (t.IsArray)
        {
            // The element type is taken from the array type itself.
            var arrType = t.GetElementType();
            var copiedArr = obj as Array;
            var arr = Array.CreateInstance(arrType, copiedArr.Length);
            for (int i = 0; i< copiedArr.Length; ++i)
            {
                arr.SetValue(CloneProcedure(copiedArr.GetValue(i), fieldFilter), i);
            }
            return arr;
        }

        if (t.IsClass || t.IsValueType)
        {
            object cobj = Activator.CreateInstance(obj.GetType());
            for (Type ft = t; ft != null; ft = ft.BaseType)
            {
            FieldInfo[] fi = ft.GetFields(
                BindingFlags.Instance |
                BindingFlags.NonPublic |
                BindingFlags.Public |
                BindingFlags.DeclaredOnly
            );
            foreach (FieldInfo f in fi)
            {
                if (fieldFilter != null && !fieldFilter(f))
                {
                    continue;
                }

                var val = f.GetValue(obj);
                // A null field is not written, so it keeps whatever value the new instance's
                // constructor gave it.
                if (val != null)
                {
                    f.SetValue(cobj, CloneProcedure(val, fieldFilter));
                }
            }
            }

            return cobj;
        }

        else
            throw new ArgumentException("The object is unknown type");
    }
}
