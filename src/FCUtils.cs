/*
 * Static helpers for Unity scenes: converting between hex strings and Color32, instantiating
 * prefabs under a parent or at a position, rewinding Spine skeleton animations and particle
 * systems in a hierarchy, null-tolerant activation and destruction of game objects, and
 * Levenshtein-based string similarity. The methods share no state and work only on their
 * arguments. Several entry points funnel into one body: RewindSkeletonAnimations(MonoBehaviour)
 * passes its game object on, SafeSetStatusInv reuses SafeSetStatus, and EnableGameObjects and
 * DisableGameObjects both call GameObjectsSetActive. GetSimilarity turns the private
 * ComputeDistance edit count into a fraction of the longer string's length.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Utility functions.
/// </summary>
public static class FCUtils
{
    /// <summary>
    /// Convert RGB color to hex string.
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static string RgbToHex(Color32 color)
    {
        // Each channel adds two uppercase hex digits, so the result is always six characters and
        // alpha is dropped. Example: (255, 128, 0) gives "FF8000".
        string hexStringColor = string.Empty;

        hexStringColor += string.Format("{0:X2}", color.r);

        hexStringColor += string.Format("{0:X2}", color.g);

        hexStringColor += string.Format("{0:X2}", color.b);

        return hexStringColor;
    }

    /// <summary>
    /// Convert hex string to RGB color.
    /// </summary>
    /// <param name="hexColor"></param>
    /// <returns></returns>
    public static Color32 HexToRgb(string hexColor)
    {
        int rVal;
        int gVal;
        int bVal;

        // Expects at least six hex digits with no leading '#'. A shorter string throws
        // ArgumentOutOfRangeException from Substring, and a non-hex pair throws FormatException.
        // Example: "FF8000" reads as 255, 128, 0.
        rVal = System.Convert.ToInt32((hexColor.Substring(0, 2)).ToUpper(), 16);
        gVal = System.Convert.ToInt32((hexColor.Substring(2, 2)).ToUpper(), 16);
        bVal = System.Convert.ToInt32((hexColor.Substring(4, 2)).ToUpper(), 16);

        // Alpha is always 255, so a color passed through RgbToHex and back here loses its
        // transparency.
        return new Color32((byte)rVal, (byte)gVal, (byte)bVal, 255);
    }

    /// <summary>
    /// Extends Unity's Instantiate to add child to parent. Also resets pos and scale to default.
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="parent"></param>
    /// <param name="resetPosAndScale"></param>
    /// <returns></returns>
    public static Transform InstantiateAsChild(this Transform prefab, Transform parent, bool resetPosAndScale = true)
    {
        if (prefab == null)
        {
            return null;
        }

        Transform go = Object.Instantiate(prefab);
        // Passing false keeps the clone's local position, rotation and scale as they were on the
        // prefab instead of preserving its world placement. The reset below then zeroes position
        // and sets unit scale, but leaves rotation as the prefab had it.
        go.SetParent(parent, false);
        if (resetPosAndScale)
        {
            go.localPosition = Vector3.zero;
            go.localScale = Vector3.one;
        }

        return go;
    }

    /// <summary>
    /// Places a clone at the world position of posTarget without parenting it, so posTarget must be
    /// non-null. Because the clone has no parent, resetting local rotation and scale also resets
    /// them in world space.
    /// </summary>
    public static Transform InstantiateAt(this Transform prefab, Transform posTarget, bool resetRotAndScale = true)
    {
        if (prefab == null)
        {
            return null;
        }

        Transform go = Object.Instantiate(prefab);
        go.position = posTarget.position;

        if (resetRotAndScale)
        {
            go.localRotation = Quaternion.identity;
            go.localScale = Vector3.one;
        }

        return go;
    }

    /// <summary>
    /// Works like the Transform overload but takes the world position directly, and is not an
    /// extension method.
    /// </summary>
    public static Transform InstantiateAt(Transform prefab, Vector3 posTarget, bool resetRotAndScale = true)
    {
        if (prefab == null)
        {
            return null;
        }

        Transform go = Object.Instantiate(prefab);
        go.position = posTarget;

        if (resetRotAndScale)
        {
            go.localRotation = Quaternion.identity;
            go.localScale = Vector3.one;
        }

        return go;
    }

    public static void RewindSkeletonAnimations(MonoBehaviour comp)
    {
        if (comp != null)
        {
            RewindSkeletonAnimations(comp.gameObject);
        }
    }

    public static void RewindSkeletonAnimations(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // Passing true includes inactive children, so animations under disabled objects are
        // rewound too.
        SkeletonAnimation[] anims = go.GetComponentsInChildren<SkeletonAnimation>(true);
        for (int i = 0, len = anims.Length; i < len; ++i)
        {
            SkeletonAnimation anim = anims[i];
            if (anim != null && anim.state != null)
            {
                // Restores normal playback speed, then rewinds only the entry on track 0.
                // Animations on other tracks keep their current time.
                anim.timeScale = 1.0f;
                Spine.TrackEntry entry = anim.state.GetCurrent(0);
                if (entry != null)
                {
                    entry.Time = 0.0f;
                }
            }
        }
    }

    public static void RewindParticleSystems(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        ParticleSystem[] pSystems = go.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0, len = pSystems.Length; i < len; ++i)
        {
            ParticleSystem pSystem = pSystems[i];
            // Stop followed by Clear halts emission and removes particles already alive. The
            // systems are left stopped, not restarted.
            pSystem.Stop();
            pSystem.Clear();
        }
    }

    /// <summary>
    /// Returns true only when the object existed and its game object's active state was set, so
    /// callers can tell whether the target was present. Unity's null comparison also treats
    /// destroyed objects as null.
    /// </summary>
    public static bool SafeSetStatus(this Component obj, bool status)
    {
        if (obj != null)
        {
            obj.gameObject.SetActive(status);
            return true;
        }

        return false;
    }

    /// <summary>
    /// For Transform arguments the compiler picks this overload over the Component one, with the
    /// same result.
    /// </summary>
    public static bool SafeSetStatus(this Transform obj, bool status)
    {
        if (obj != null)
        {
            obj.gameObject.SetActive(status);
            return true;
        }

        return false;
    }

    public static bool SafeSetStatus(this GameObject obj, bool status)
    {
        if (obj != null)
        {
            obj.SetActive(status);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Destroys the whole game object that owns each component, not just the component, and skips
    /// null entries. It then empties the list so no destroyed references remain in it. Unity
    /// carries out the destruction at the end of the current frame.
    /// </summary>
    public static void DestroyGameObjects<T>(List<T> objects) where T : Component
    {
        if (objects == null)
        {
            return;
        }

        foreach (T comp in objects)
        {
            if (comp != null)
            {
                Object.Destroy(comp.gameObject);
            }
        }

        objects.Clear();
    }

    /// <summary>
    /// Null collections and null entries are ignored rather than throwing.
    /// </summary>
    public static void GameObjectsSetActive(IEnumerable<GameObject> objects, bool val)
    {
        if (objects == null)
        {
            return;
        }

        foreach (GameObject go in objects)
        {
            if (go != null)
            {
                go.SetActive(val);
            }
        }
    }

    /// <summary>
    /// Shows one object and hides the other. Either argument may be null, in which case only the
    /// other one changes.
    /// </summary>
    public static void SafeSetStatusInv(GameObject active, GameObject inactive)
    {
        SafeSetStatus(active, true);
        SafeSetStatus(inactive, false);
    }

    public static void DisableGameObjects(IEnumerable<GameObject> objects)
    {
        GameObjectsSetActive(objects, false);
    }

    public static void EnableGameObjects(IEnumerable<GameObject> objects)
    {
        GameObjectsSetActive(objects, true);
    }

    #region String Similarity Calculation

    /// <summary>
    /// Implementation of the Levenshtein distance algorithm, borrowed from 
    /// Wikipedia: http://en.wikipedia.org/wiki/Levenshtein_distance
    /// </summary>
    public static class LevenshteinDistance
    {
        /// <summary>
        /// Compute the distance between 2 strings.
        /// </summary>
        public static int Compute(string s, string t)
        {
            // Both arguments must be non-null, because Length is read before any check.
            var n = s.Length;
            var m = t.Length;
            // d[i, j] holds the edit distance between the first i characters of s and the first j
            // characters of t, so d[n, m] is the answer. Example: "kitten" and "sitting" fill a 7
            // by 8 table ending in 3, for two substitutions and one insertion.
            var d = new int[n + 1, m + 1];

            // Step 1
            if (n == 0)
            {
                return m;
            }
            if (m == 0)
            {
                return n;
            }

            // Step 2
            for (var i = 0; i <= n; d[i, 0] = i++)
                ;

            for (var j = 0; j <= m; d[0, j] = j++)
                ;

            // Step 3
            for (var i = 1; i <= n; i++)
            {
                //Step 4
                for (var j = 1; j <= m; j++)
                {
                    // Step 5
                    var cost = t[j - 1] == s[i - 1] ? 0 : 1;

                    // Step 6
                    d[i, j] = System.Math.Min(System.Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }
            }

            // Step 7
            return d[n, m];
        }
    }

    /// <summary>
    /// Builds the same dynamic-programming table as LevenshteinDistance.Compute. It compares
    /// one-character substrings and takes the minimum of deletion, insertion and substitution
    /// through Mathf.Min over an array. GetSimilarity is its caller.
    /// </summary>
    static int ComputeDistance(string s, string t)
    {
        int n = s.Length;
        int m = t.Length;
        int[,] d = new int[n + 1, m + 1];

        var cost = 0;

        // Step 1
        if (n == 0)
        {
            return m;
        }
        if (m == 0)
        {
            return n;
        }

        // Step 2
        for (var i = 0; i <= n; d[i, 0] = i++)
            ;

        for (var j = 0; j <= m; d[0, j] = j++)
            ;

        // Step 3
        for (var i = 1; i <= n; i++)
        {
            //Step 4
            for (var j = 1; j <= m; j++)
            {
                // Step 5
                cost = (t.Substring(j - 1, 1) == s.Substring(i - 1, 1) ? 0 : 1);

                // Step 6
                d[i, j] = Mathf.Min(new int[] { d[i - 1, j] + 1, d[i, j - 1] + 1, d[i - 1, j - 1] + cost });
            }
        }

        // Step 7
        return d[n, m];
    }

    /// <summary>
    /// This function calculate the similarity of two strings.
    /// </summary>
    /// <param name="string1"></param>
    /// <param name="string2"></param>
    /// <returns>Percentage of similarity</returns>
    public static float GetSimilarity(string string1, string string2)
    {
        // The distance never exceeds the longer length, so the result stays between 0 and 1.
        // Example: "abc" and "abd" differ by 1 edit over length 3, giving about 0.667.
        float dis = (float)ComputeDistance(string1, string2);
        float maxLen = (float)string1.Length;

        if (maxLen < string2.Length)
        {
            maxLen = (float)string2.Length;
        }

        // Two empty strings would divide by zero here, so they count as fully similar.
        if (maxLen == 0)
        {
            return 1.0f;
        }

        return 1.0f - ((float)dis / maxLen);
    }
    #endregion // String Similarity Calculation
}
