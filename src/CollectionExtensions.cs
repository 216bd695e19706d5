/*
 * Extension helpers for arrays, lists, hash sets and dictionaries, plus two that find the centre
 * of a TextMeshPro character. Most of them loop by index over a List or array and do not depend on
 * each other. A few build on siblings: the list ToFancyString uses MapArr, and the array Add goes
 * through a List copy. The dictionary pair turns keys into strings for JsonFx serialization and
 * back again through a parser the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

using JsonFx.Json;

using TMPro;
using UnityEngine.UI;

public static class CollectionExtensions
{

    /// <summary>
    /// Returns the midpoint of the character's quad: x halfway between the bottom corners, y
    /// halfway between bottom-left and top-left, and z left at 0. The index must be valid for
    /// textInfo.characterInfo, which holds data only once the text has been laid out.
    /// </summary>
    public static Vector3 GetOffsetForCharacter(this TextMeshProUGUI tmp, int charIdx){
        var charInfo = tmp.textInfo.characterInfo[charIdx];
        Vector3 center = Vector3.zero;
        center.x = (charInfo.bottomLeft.x + charInfo.bottomRight.x) * 0.5f;
        center.y = (charInfo.bottomLeft.y + charInfo.topLeft.y) * 0.5f;
        return center;
    }

    /// <summary>
    /// Same centre calculation for the world-space TextMeshPro component.
    /// </summary>
    public static Vector3 GetOffsetForCharacter(this TextMeshPro tmp, int charIdx){
        var charInfo = tmp.textInfo.characterInfo[charIdx];
        Vector3 center = Vector3.zero;
        center.x = (charInfo.bottomLeft.x + charInfo.bottomRight.x) * 0.5f;
        center.y = (charInfo.bottomLeft.y + charInfo.topLeft.y) * 0.5f;
        return center;
    }

    /// <summary>
    /// Compares index by index over a's length only, so b needs at least that many elements, and
    /// any extra elements in b are never looked at. An empty a gives true.
    /// </summary>
    public static bool IsSame(this int[] a, int[] b){
        for (int i =0, max = a.Length; i<max; ++i){
            if (a[i] != b[i]){
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Byte variant with the same length rule as the int version.
    /// </summary>
    public static bool IsSame(this byte[] a, byte[] b){
        for (int i =0, max = a.Length; i<max; ++i){
            if (a[i] != b[i]){
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Copies the items in the set's enumeration order; a null set gives null rather than an empty
    /// array.
    /// </summary>
    public static T[] ToArray<T>(this HashSet<T> hash){
        if (hash == null) {return null;}
        T[] array = new T[hash.Count];
        int i = 0;
        foreach (T item in hash)
        {
            array[i] = item;
            i++;
        }
        return array;
    }

    /// <summary>
    /// Sorts the array in place through Array.Sort with the given comparison.
    /// </summary>
    public static void Sort<T>(this T[] list, Comparison<T> comp) {
        Array.Sort(list, comp);
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so the index falls in 0..Count-1;
    /// an empty list throws.
    /// </summary>
    public static T GetRandom<T>(this List<T> list){
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
    
    public static List<B> Map<A, B>(this List<A> list, System.Func<A, B> f) {
        List<B> result = new List<B>();
        for (int i = 0, max = list.Count; i<max; ++i) {
            result.Add(f.Invoke(list[i]));
        }
        return result;
    }

    public static B[] Map<A, B>(this A[] array, System.Func<A, B> f){
        int n = array.Length;
        var res = new B[n];
        for (int i=0; i<n; ++i){
            res[i] = f(array[i]);
        }
        return res;
    }

    /// <summary>
    /// Same as the list Map but returns an array of exactly Count elements; ToFancyString relies on
    /// this to feed string.Join.
    /// </summary>
    public static B[] MapArr<A, B>(this List<A> list, System.Func<A, B> f){
        int n = list.Count;
        var res = new B[n];
        for (int i=0; i<n; ++i){
            res[i] = f(list[i]);
        }
        return res;
    }

    /// <summary>
    /// Runs the action on each element in order; the loop bound is read once, so elements added
    /// during the loop are not visited.
    /// </summary>
    public static void Map<A>(this List<A> list, System.Action<A> f) {
        for (int i = 0, max = list.Count; i<max; ++i)
        {
            f.Invoke(list[i]);
        }
    }

    public static void Map<A>(this A[] list, System.Action<A> f){
        for (int i = 0, max = list.Length; i<max; ++i){
            f.Invoke(list[i]);
        }
    }

    public static List<T> Filter<T>(this List<T> list, System.Predicate<T> predicate) {
        List<T> result = new List<T>();
        for (int i = 0, max = list.Count; i<max; ++i) {
            var x = list[i];
            if (predicate.Invoke(x)) {
                result.Add(x);
            }
        }
        return result;
    }

    /// <summary>
    /// Stops at the first match; an empty list gives false.
    /// </summary>
    public static bool IsAny<T>(this List<T> list, System.Predicate<T> predicate) {
        for (int i = 0, max = list.Count; i<max; ++i) {
            if (predicate.Invoke(list[i])) {
                return true;
            }
        }
        return false;
    }

    public static bool IsAny<T>(this T[] list, System.Predicate<T> predicate){
        for (int i = 0, max = list.Length; i<max; ++i){
            if (predicate.Invoke(list[i])){
                return true; 
            }
        }
        return false;
    }

    /// <summary>
    /// Stops at the first failing element; an empty list gives true.
    /// </summary>
    public static bool All<T>(this List<T> list, System.Predicate<T> predicate) {
        for (int i = 0, max = list.Count; i<max; ++i) {
            if (!predicate.Invoke(list[i])) {
                return false;
            }
        }
        return true;
    }

    public static bool All<T>(this T[] list, System.Predicate<T> predicate){
        for (int i = 0, max = list.Length; i<max; ++i){
            if (!predicate.Invoke(list[i])){
                return false; 
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the first element that satisfies the predicate, or def when none does, so a
    /// default(T) result can mean either a match or no match.
    /// </summary>
    public static T First<T>(this T[] arr, System.Predicate<T> predicate, T def = default(T)) {
        for (int i = 0, max = arr.Length; i<max; ++i) {
            if (predicate.Invoke(arr[i])) {
                return arr[i];
            }
        }
        return def;
    }

    public static T First<T>(this List<T> list, System.Predicate<T> predicate, T def = default(T)) {
        for (int i = 0, max = list.Count; i<max; ++i) {
            if (predicate.Invoke(list[i])) {
                return list[i];
            }
        }
        return def;
    }

    /// <summary>
    /// Puts sep between neighbours but not at the ends: [a, b, c] becomes [a, sep, b, sep, c]. An
    /// empty or single-item list is copied unchanged.
    /// </summary>
    public static List<A> Intercalate<A>(this List<A> list, A sep) {
        List<A> newlist = new List<A>();
        for (int i = 0, max = list.Count; i < max ; ++i) {
            newlist.Add(list[i]);
            if (i != max-1) {
                newlist.Add(sep);
            }
        }
        return newlist;
    }

    /// <summary>
    /// Left fold starting from zero: for [1, 2, 3] with addition and zero 0 the steps are 0+1, 1+2,
    /// 3+3, giving 6.
    /// </summary>
    public static A Concat<A>(this List<A> list, System.Func<A, A, A> concat, A zero = default(A)) {
        A result = zero;
        for (int i = 0, max = list.Count; i<max; ++i) {
            result = concat.Invoke(result, list[i]);
        }
        return result;
    }

    /// <summary>
    /// Walks the list front to back, passing each element first and the running value second. For
    /// [1, 2, 3] with (a, b) =&gt; a - b and zero 0 it computes 1-0=1, then 2-1=1, then 3-1=2.
    /// </summary>
    public static B Foldr<A, B>(this List<A> list, System.Func<A, B, B> append, B zero = default(B)) {
        B newItem = zero;
        for (int i = 0, max = list.Count; i<max; ++i) {
            newItem = append.Invoke(list[i], newItem);
        }
        return newItem;
    }

    /// <summary>
    /// Each element of b is looked up with List.Contains, so a value repeated in b needs only one
    /// match in a; an empty b gives true.
    /// </summary>
    public static bool ContainsAll<A>(this List<A> a, List<A> b) {
        for (int i = 0, max = b.Count; i<max; ++i) {
            if (!a.Contains(b[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// For each element of b, scans a with Equals and returns false once the scan reaches a's last
    /// element without a match. An empty a with a non-empty b gives false; an empty b gives true.
    /// </summary>
    public static bool ContainsAll<A>(this A[] a, A[] b) {
        for (int i = 0, max = b.Length; i<max; ++i) {
            if (a.Length == 0) {
                return false;
            }
            for (int j = 0, k = a.Length; j < k; ++j) {
                if (a[j].Equals(b[i])){
                    break;
                }else if (j == k - 1) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Wraps the joined ToString values in the brackets, so [1, 2] with ", " gives "[1, 2]".
    /// </summary>
    public static string ToFancyString<T>(this List<T> list, string separator, string br1 = "[", string br2 = "]") {
        return string.Format("{0}{1}{2}", br1, string.Join(separator, list.MapArr(x => x.ToString())), br2);
    }

    public static string ToFancyString<T>(this T[] array, string separator, string br1, string br2) {
        return string.Format("{0}{1}{2}", br1, string.Join(separator, array.Map(x => x.ToString())), br2);
    }

    /// <summary>
    /// This overload adds no brackets, so [1, 2] with ", " gives "1, 2".
    /// </summary>
    public static string ToFancyString<T>(this T[] array, string separator) {
        return string.Join(separator, array.Map(x => x.ToString()));
    }

    /// <summary>
    /// Returns the same list after adding, so calls can be chained.
    /// </summary>
    public static List<T> Add<T>(this List<T> list, T item) {
        list.Add(item);
        return list;
    }

    /// <summary>
    /// Builds a new array one element longer and leaves the original unchanged. Calling
    /// CollectionExtensions.Add by name picks the list extension that returns the list. List's own
    /// Add returns void and could not be chained into ToArray.
    /// </summary>
    public static T[] Add<T>(this T[] array, T item) {
        return CollectionExtensions.Add(new List<T>(array), item).ToArray();
    }

    /// <summary>
    /// Not an extension method, so it is called as CollectionExtensions.RemoveAt(list, index); it
    /// returns the same list.
    /// </summary>
    public static List<T> RemoveAt<T>(List<T> list, int index) {
        list.RemoveAt(index);
        return list;
    }

    /// <summary>
    /// Copies around the removed slot: for length 5 and index 2, elements 0..1 go to 0..1 and
    /// elements 3..4 go to 2..3. The guards skip a copy when the slot is first or last, and the
    /// index must lie inside the array.
    /// </summary>
    public static T[] RemoveAt<T>(T[] source, int index) {
        T[] dest = new T[source.Length - 1];
        if (index > 0)
            Array.Copy(source, 0, dest, 0, index);
        if (index < source.Length - 1)
            Array.Copy(source, index + 1, dest, index, source.Length - index - 1);
        return dest;
    }

    public static int Count<T>(this List<T> list){
        return list.Count;
    }

    public static int Count<T>(this T[] arr){
        return arr.Length;
    }

    public static List<T> NullSafe<T>(this List<T> list){
        return list == null ? new List<T>() : list;
    }

    public static T[] NullSafe<T>(this T[] array){
        return array == null ? new T[0] : array;
    }

    /// <summary>
    /// Removes from the front in place and returns the same list. If n is larger than Count, the
    /// range count goes negative and RemoveRange throws.
    /// </summary>
    public static List<T> TakeLast<T>(this List<T> list, int n){
        list.RemoveRange(0, list.Count - n);
        return list;
    }

    /// <summary>
    /// Allocates a new array of n and copies the last n elements into it; unlike the list version,
    /// the source is untouched.
    /// </summary>
    public static T[] TakeLast<T>(this T[] arr, int n){
        T[] arrres = new T[n];
        Array.Copy(arr, arr.Length-n, arrres, 0, n);
        return arrres;
    }

    /// <summary>
    /// Enumerating a multidimensional array varies the last index fastest, so a 2x2 array [[a, b],
    /// [c, d]] becomes a, b, c, d.
    /// </summary>
    public static List<T> ToList<T>(this T[,] arr) {
        var list = new List<T>();
        T item;
        foreach (T cell in arr) {
            item = cell;
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// Returns the first key the dictionary's enumerator yields, or def when it is empty;
    /// Dictionary does not define which key comes first.
    /// </summary>
    public static TKey GetAnyKeyOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey def = default(TKey)) {
        var pair = dic.Keys.GetEnumerator();
        return pair.MoveNext() ? pair.Current : def;
    }

    /// <summary>
    /// Like GetAnyKeyOrDefault but ignores the MoveNext result, so the caller must make sure the
    /// dictionary is not empty.
    /// </summary>
    public static TKey GetAnyKey<TKey, TValue>(this Dictionary<TKey, TValue> dic) {
        var pair = dic.Keys.GetEnumerator();
        pair.MoveNext();
        return pair.Current;
    }

    /// <summary>
    /// Keys pass through ToString so they can serve as JSON object keys. Two keys with the same
    /// string form collapse into one, and the later one wins.
    /// </summary>
    public static string DictToJSON<A, B>(Dictionary<A, B> dictionary){
        Dictionary<String, B> fixedDict = new Dictionary<String, B>();
        foreach(KeyValuePair<A, B> kvp in dictionary){
            fixedDict[kvp.Key.ToString()] = kvp.Value;
        }
        return JsonWriter.Serialize(fixedDict);
    }

    /// <summary>
    /// Reverses DictToJSON: read turns each string key back into A, and keys that parse to the same
    /// A overwrite earlier ones.
    /// </summary>
    public static Dictionary<A, B> JSONToDict<A, B>(string json, System.Func<string, A> read){
        var dictWithStrings = JsonReader.Deserialize<Dictionary<String, B>>(json);
        var res = new Dictionary<A, B>();
        foreach (KeyValuePair<String, B> kvp in dictWithStrings){
            var key = read.Invoke(kvp.Key);
            res[key] = kvp.Value;
        }
        return res;
    }

    /// <summary>
    /// Returns def instead of throwing when the key is absent.
    /// </summary>
    public static TValue SafeGet<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue def = default(TValue)) {
        TValue res;
        return dict.TryGetValue(key, out res) ? res : def;
    }

    /// <summary>
    /// Gives null both when the key is missing and when the stored value is not a T, since the cast
    /// uses as.
    /// </summary>
    public static T SafeGet<T>(this Dictionary<string, object> dict, string key) where T : class {
        object res;
        return dict.TryGetValue(key, out res) ? (res as T) : null;
    }

    /// <summary>
    /// Same effect as assigning through the indexer: replaces an existing value or adds a new key.
    /// </summary>
    public static void SafeSet<T>(this Dictionary<string, T> dict, string key, T val) {
        if (dict.ContainsKey(key)) {
            dict[key] = val;
        }else {
            dict.Add(key, val);
        }
    }

}
