/*
 * Appends values and collections to a StringBuilder in a fixed text form, all through one
 * overloaded AppendSpecial. Collection overloads write nothing for null and put a comma before
 * every element, so a list 1,2 yields ",1,2" and an empty list yields nothing. Dictionaries write
 * ",key=value" per pair, except the ThemeTagData one, which writes the key directly followed by
 * the value's text. Doubles and floats use the round-trip format, and dates are written as
 * universal time in the "u" pattern. The sorted HashSet options copy into a list, sort it and
 * reuse the list overloads.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public static class StringBuilderExtensions
{
    /// <summary>
    /// Writes nothing when dt.IsSet() is false. Otherwise it writes universal time in the "u"
    /// pattern, which ends in Z.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, DateTime dt)
    {
        if (dt.IsSet())
            sb.Append(dt.ToUniversalTime().ToString("u"));
    }

    public static void AppendSpecial(this StringBuilder sb, double dt)
    {
        // "r" is round trip back to same exact number
        sb.Append(dt.ToString("r"));
    }

    public static void AppendSpecial(this StringBuilder sb, float dt)
    {
        // "r" is round trip back to same exact number
        sb.Append(dt.ToString("r"));
    }

    /// <summary>
    /// Without sorting, elements come in the set's enumeration order, so two equal sets may give
    /// different text; sorting gives an ascending order.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, HashSet<int> hs, bool convertToSortedList = false)
    {
        if (hs == null)
            return;

        if (convertToSortedList)
        {
            int count = hs.Count;
            var temp = new List<int>(count);
            
            foreach (var i in hs)
                temp.Add(i);

            temp.Sort();
            // Dispatches to the List<int> overload, which adds the comma-prefixed elements.
            sb.AppendSpecial(temp);
        }
        else
        {
            foreach (int i in hs)
            {
                sb.Append(",");
                sb.Append(i);
            }
        }
    }

    /// <summary>
    /// Same as the int version. List.Sort compares strings with the default comparer, which is
    /// culture-sensitive.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, HashSet<string> hs, bool convertToSortedList = false)
    {
        if (hs == null)
            return;

        if (convertToSortedList)
        {
            int count = hs.Count;
            var temp = new List<string>(count);

            foreach (var i in hs)
                temp.Add(i);

            temp.Sort();
            sb.AppendSpecial(temp);
        }
        else
        {
            foreach (string s in hs)
            {
                sb.Append(",");
                sb.Append(s);
            }
        }
    }

    /// <summary>
    /// Writes the queue from head to tail without removing anything.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, Queue<string> dt)
    {
        if (dt == null)
            return;

        foreach (string s in dt)
        {
            sb.Append(",");
            sb.Append(s);
        }
    }

    public static void AppendSpecial(this StringBuilder sb, List<int> dt)
    {
        if (dt == null)
            return;

        for (int j = 0, jmax = dt.Count; j < jmax; j++ )
        {
            sb.Append(",");
            sb.Append(dt[j]);
        }
    }

    public static void AppendSpecial(this StringBuilder sb, string[] dt)
    {
        if (dt == null)
            return;

        for (int j = 0, jmax = dt.Length; j < jmax; j++)
        {
            sb.Append(",");
            sb.Append(dt[j]);
        }
    }

    /// <summary>
    /// No separator is written between key and value here, unlike the other dictionary overloads.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, Dictionary<string, ThemeTagData> dt)
    {
        if (dt == null)
            return;

        foreach (var pair in dt)
        {
            sb.Append(",");
            sb.Append(pair.Key);
            sb.Append(pair.Value.ToString());
        }
    }

    public static void AppendSpecial(this StringBuilder sb, int[] dt)
    {
        if (dt == null)
            return;

        for (int j = 0, jmax = dt.Length; j < jmax; j++)
        {
            sb.Append(",");
            sb.Append(dt[j]);
        }
    }

    /// <summary>
    /// Each float is written in the round-trip format.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, float[] dt)
    {
        if (dt == null)
            return;

        for (int j = 0, jmax = dt.Length; j < jmax; j++)
        {
            sb.Append(",");
            sb.Append(dt[j].ToString("r"));
        }
    }

    /// <summary>
    /// Each date is converted to universal time. Unlike the single DateTime overload, no unset
    /// check is made.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, List<DateTime> dt)
    {
        if (dt == null)
            return;

        for (int j = 0, jmax = dt.Count; j < jmax; j++)
        {
            sb.Append(",");
            sb.Append(dt[j].ToUniversalTime().ToString("u"));
        }
    }

    public static void AppendSpecial(this StringBuilder sb, DateTime[] dt)
    {
        if (dt == null)
            return;

        for (int j = 0, jmax = dt.Length; j < jmax; j++)
        {
            sb.Append(",");
            sb.Append(dt[j].ToUniversalTime().ToString("u"));
        }
    }

    public static void AppendSpecial(this StringBuilder sb, List<string> dt)
    {
        if (dt == null)
            return;
        for (int j = 0, jmax = dt.Count; j < jmax; j++)
        {
            sb.Append(",");
            sb.Append(dt[j]);
        }
    }

    public static void AppendSpecial(this StringBuilder sb, List<float> dt)
    {
        if (dt == null)
            return;
        for (int j = 0, jmax = dt.Count; j < jmax; j++)
        {
            sb.Append(",");
            // "r" is roundtrip back to original number
            sb.Append(dt[j].ToString("r"));
        }
    }

    public static void AppendSpecial(this StringBuilder sb, Dictionary<string, int> dt)
    {
        if (dt == null)
            return;
        foreach (KeyValuePair<string, int> pair in dt)
        {
            sb.Append(",");
            sb.Append(pair.Key);
            sb.Append("=");
            sb.Append(pair.Value);
        }
    }

    /// <summary>
    /// Values are cast to int, which drops the fraction toward zero: 2.9 becomes 2 and -2.9 becomes
    /// -2.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, Dictionary<string, double> dt)
    {
        if (dt == null)
            return;
        foreach (KeyValuePair<string, double> pair in dt)
        {
            sb.Append(",");
            sb.Append(pair.Key);
            sb.Append("=");
            sb.Append((int)pair.Value);
        }
    }

    /// <summary>
    /// Each value goes through the single DateTime overload, so an unset date leaves "key=" with
    /// nothing after it.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, Dictionary<string, DateTime> dt)
    {
        if (dt == null)
            return;
        foreach (KeyValuePair<string, DateTime> pair in dt)
        {
            sb.Append(",");
            sb.Append(pair.Key);
            sb.Append("=");
            sb.AppendSpecial(pair.Value);
        }
    }

    /// <summary>
    /// A null value appends nothing after the equals sign.
    /// </summary>
    public static void AppendSpecial(this StringBuilder sb, Dictionary<string, string> dt)
    {
        if (dt == null)
            return;
        foreach (KeyValuePair<string, string> pair in dt)
        {
            sb.Append(",");
            sb.Append(pair.Key);
            sb.Append("=");
            sb.Append(pair.Value);
        }
    }
}
