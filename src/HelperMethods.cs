using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using JsonFx.Json;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// The game's shared helpers: delayed calls, text splitting, short number notation, layers,
/// timers and JSON. Most are extension methods, so callers use them either way. The helpers that
/// read the game's own state are in HelperMethods.Game.cs.
/// </summary>
public static partial class HelperMethods
{
    public static readonly string[] SPLIT_NEWLINES = { "\r\n", "\n", "\r" };
    public static readonly char[] SPLIT_TAB = { '\t' };
    public static readonly char[] SPLIT_COMMA = { ',' };
    public static readonly char[] SPLIT_COMMA_OR_SPACE = { ',', ' ' };

    /// <summary>
    /// Letters of the short number notation, one per power of a thousand.
    /// </summary>
    static readonly string[] NUMBER_LETTERS = { "", "K", "M", "B", "T", "Q" };

    static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    #region Delayed calls

    /// <summary>
    /// Calls function after delay seconds (game time). With cancelOnMachineExit the call runs on
    /// the slot machine's CallAfterDelay object while there is a machine, so leaving the machine
    /// cancels it; otherwise it runs on one that lasts.
    /// </summary>
    public static void CallAfterDelay(Action function, float delay, bool cancelOnMachineExit = true)
    {
        CallAfterDelayObj host = CallAfterDelayObj.Get(cancelOnMachineExit);
        host.StartCoroutine(CallAfterDelayObj.CallWithDelay(function, delay));
    }

    /// <summary>
    /// Calls function on the first frame condition returns true.
    /// </summary>
    public static void CallAfterCondition(Action function, Func<bool> condition)
    {
        CallAfterDelayObj.Get(false).StartCoroutine(CallAfterDelayObj.CallAfterCondition(function, condition));
    }

    #endregion

    #region Numbers

    /// <summary>
    /// The power of a thousand of value: 0 below 1,000, 1 for thousands (K), 2 for millions (M)...
    /// </summary>
    public static int GetLetterIndex(double value)
    {
        int index = 0;
        value = Math.Abs(value);
        while (value >= 1000d && index < NUMBER_LETTERS.Length - 1)
        {
            value /= 1000d;
            index++;
        }
        return index;
    }

    /// <summary>
    /// 2,500,000 gives "2.5M" with decimals and "2M" without. Values under 1,000 are written in
    /// full.
    /// </summary>
    public static string ConvertToShortNumberNotation(this double value, bool allowDecimals = true)
    {
        int letterIndex = GetLetterIndex(value);
        if (letterIndex == 0)
        {
            return Math.Floor(value).ToString("N0");
        }
        double scaled = value / Math.Pow(1000d, letterIndex);
        scaled = allowDecimals ? Math.Floor(scaled * 10d) / 10d : Math.Floor(scaled);
        return scaled.ToString("0.#") + NUMBER_LETTERS[letterIndex];
    }

    /// <summary>
    /// Writes value with the letter of letterIndex, or with its own letter when letterIndex is
    /// negative, and returns the letter index used, so a set of numbers can share one letter.
    /// </summary>
    public static string ConvertToShortNumberNotation(this double value, out int usedLetterIndex, int letterIndex = -1)
    {
        usedLetterIndex = letterIndex >= 0 ? Math.Min(letterIndex, NUMBER_LETTERS.Length - 1) : GetLetterIndex(value);
        double scaled = value / Math.Pow(1000d, usedLetterIndex);
        return scaled.ToString("#,0.##") + NUMBER_LETTERS[usedLetterIndex];
    }

    /// <summary>
    /// Three significant digits: 1,234,567 gives "1.23M", 12,345,678 "12.3M". Values under a
    /// million are written in full unless shortenThousands, and under 1,000 always.
    /// </summary>
    public static string ConvertToShortNumberNotation3(double value, bool shortenThousands = false)
    {
        int letterIndex = GetLetterIndex(value);
        if (letterIndex == 0 || (letterIndex == 1 && !shortenThousands))
        {
            return Math.Floor(value).ToString("N0");
        }
        double scaled = value / Math.Pow(1000d, letterIndex);
        int decimals = scaled >= 100d ? 0 : (scaled >= 10d ? 1 : 2);
        double factor = Math.Pow(10d, decimals);
        scaled = Math.Floor(scaled * factor) / factor;
        return scaled.ToString("0.##") + NUMBER_LETTERS[letterIndex];
    }

    public static string ConvertToShortNumberNotationAlways3(double value)
    {
        return ConvertToShortNumberNotation3(value, true);
    }

    /// <summary>
    /// A message number without float noise: 2.4999999 gives "2.5", 1500 gives "1,500".
    /// </summary>
    public static string FixRounding(double value)
    {
        return Math.Round(value, 2).ToString("#,0.##");
    }

    /// <summary>
    /// Rounds to a number of significant digits: 1,234,567 to 2 digits is 1,200,000.
    /// </summary>
    public static double RoundToDigits(double value, int digits)
    {
        if (value == 0d)
        {
            return 0d;
        }
        double scale = Math.Pow(10d, Math.Floor(Math.Log10(Math.Abs(value))) + 1 - digits);
        return Math.Round(value / scale) * scale;
    }

    /// <summary>
    /// Modulo that stays positive: Mod(-1, 5) is 4.
    /// </summary>
    public static int Mod(this int value, int n)
    {
        int r = value % n;
        return r < 0 ? r + n : r;
    }

    public static double RandomDouble(double min, double max)
    {
        return min + (max - min) * Random.value;
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates).
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// Shuffles the list in place with the given generator.
    /// </summary>
    public static void Shuffle<T>(IList<T> list, UnityRandom rnd)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = (int)rnd.Range(0, i);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    #endregion

    #region Tweens

    /// <summary>
    /// Moves t to endPosition on a curve that bends towards the middle point plus curveOffset.
    /// </summary>
    public static Tweener DOCurvedMove(this Transform t, Vector3 endPosition, Vector3 curveOffset, float duration)
    {
        bool started = false;
        Vector3 start = Vector3.zero;
        Vector3 control = Vector3.zero;
        return DOTween.To(x =>
        {
            if (!started)
            {
                started = true;
                start = t.position;
                control = (start + endPosition) * 0.5f + curveOffset;
            }
            t.position = Bezier(start, control, endPosition, x);
        }, 0f, 1f, duration).SetTarget(t);
    }

    /// <summary>
    /// Moves t to endPosition on a curve that bends sideways (in the screen's plane) by power.
    /// </summary>
    public static Tweener DOCurvedMove2D(this Transform t, Vector3 endPosition, float power, float duration)
    {
        Vector3 direction = endPosition - t.position;
        Vector3 side = new Vector3(-direction.y, direction.x, 0f).normalized * power;
        return t.DOCurvedMove(endPosition, side, duration);
    }

    static Vector3 Bezier(Vector3 a, Vector3 b, Vector3 c, float x)
    {
        float u = 1f - x;
        return u * u * a + 2f * u * x * b + x * x * c;
    }

    #endregion

    #region Time

    /// <summary>
    /// A date left at its default value counts as not set.
    /// </summary>
    public static bool IsSet(this DateTime date)
    {
        return date != default(DateTime);
    }

    public static long ConvertToUnixTimestamp(DateTime date)
    {
        return (long)Math.Floor((date.ToUniversalTime() - UNIX_EPOCH).TotalSeconds);
    }

    public static DateTime ConvertFromUnixTimestamp(long timestamp)
    {
        return UNIX_EPOCH.AddSeconds(timestamp);
    }

    /// <summary>
    /// The largest unit of the time left, e.g. "3" and "DAYS", "1" and "HOUR", "45" and "SECONDS".
    /// </summary>
    public static void GetTimerText(TimeSpan time, out string value, out string modifier)
    {
        int amount;
        string unit;
        if (time.TotalDays >= 1d)
        {
            amount = (int)time.TotalDays;
            unit = "DAY";
        }
        else if (time.TotalHours >= 1d)
        {
            amount = (int)time.TotalHours;
            unit = "HOUR";
        }
        else if (time.TotalMinutes >= 1d)
        {
            amount = (int)time.TotalMinutes;
            unit = "MINUTE";
        }
        else
        {
            amount = Math.Max(0, (int)Math.Ceiling(time.TotalSeconds));
            unit = "SECOND";
        }
        value = amount.ToString();
        modifier = amount == 1 ? unit : unit + "S";
    }

    public static string GetTimerText(TimeSpan time)
    {
        string value, modifier;
        GetTimerText(time, out value, out modifier);
        return value + " " + modifier;
    }

    /// <summary>
    /// "2d 05h" from a day on, "05:04:03" below that.
    /// </summary>
    public static string GetTimerTextSmall(TimeSpan time)
    {
        if (time.TotalSeconds < 0d)
        {
            time = TimeSpan.Zero;
        }
        if (time.TotalDays >= 1d)
        {
            return string.Format("{0}d {1:00}h", (int)time.TotalDays, time.Hours);
        }
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// A final tournament rank: 1 gives "1st" (or "1" without the suffix); no rank gives "-".
    /// </summary>
    public static string GetEndedRank(long rank, bool ordinalSuffix)
    {
        if (rank <= 0)
        {
            return "-";
        }
        if (!ordinalSuffix)
        {
            return rank.ToString("N0");
        }
        string suffix = "th";
        if (rank % 100 < 11 || rank % 100 > 13)
        {
            switch (rank % 10)
            {
                case 1: suffix = "st"; break;
                case 2: suffix = "nd"; break;
                case 3: suffix = "rd"; break;
            }
        }
        return rank.ToString("N0") + suffix;
    }

    #endregion

    #region Objects and layers

    public static void ChangeLayer(GameObject go, int layer, bool includeChildren = true)
    {
        if (go == null || layer < 0)
        {
            return;
        }
        go.layer = layer;
        if (includeChildren)
        {
            foreach (Transform child in go.transform)
            {
                ChangeLayer(child.gameObject, layer, true);
            }
        }
    }

    public static void ChangeLayer(GameObject go, string layerName, bool includeChildren = true)
    {
        ChangeLayer(go, LayerMask.NameToLayer(layerName), includeChildren);
    }

    public static void ChangeLayersRecursively(this Transform t, string layerName)
    {
        if (t != null)
        {
            ChangeLayer(t.gameObject, layerName, true);
        }
    }

    /// <summary>
    /// Depth-first search of all descendants by name.
    /// </summary>
    public static Transform FindDeepChild(this Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindDeepChild(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }

    public static T GetOrAddComponent<T>(this Component owner) where T : Component
    {
        return owner.gameObject.GetOrAddComponent<T>();
    }

    #endregion

    #region Json and enums

    /// <summary>
    /// Null when the text does not parse.
    /// </summary>
    public static T ParseJson<T>(string json)
    {
        try
        {
            return JsonReader.Deserialize<T>(json);
        }
        catch (Exception e)
        {
            FC.Debug.LogWarning("HelperMethods.ParseJson<" + typeof(T).Name + ">: " + e.Message);
            return default(T);
        }
    }

    public static string WriteJson<T>(T obj)
    {
        return JsonWriter.Serialize(obj);
    }

    public static bool TryParseEnum<T>(string value, out T result) where T : struct
    {
        return Enum.TryParse(value, true, out result);
    }

    public static T ParseEnum<T>(string value) where T : struct
    {
        return (T)Enum.Parse(typeof(T), value, true);
    }

    #endregion

    #region Device and game

    const string DEVICE_ID_PREF = "deviceId";
    static string _deviceId;

    /// <summary>
    /// The device's id (its advertising id, else its Android id) with the platform's prefix
    /// ("a-"), as the server and the admin lists know it. A device that has neither gets an id of
    /// its own, kept in the player prefs.
    /// </summary>
    public static string DeviceId
    {
        get
        {
            if (_deviceId == null)
            {
                string id = AdjustExtension.deviceUniqueIdentifier;
                if (id.IsEmpty())
                {
                    id = PlayerPrefs.GetString(DEVICE_ID_PREF, string.Empty);
                    if (id.IsEmpty())
                    {
                        id = Guid.NewGuid().ToString();
                        PlayerPrefs.SetString(DEVICE_ID_PREF, id);
                        PlayerPrefs.Save();
                    }
                }
                _deviceId = "a-" + id;
            }
            return _deviceId;
        }
    }

    /// <summary>
    /// The build platform's name, as the asset bundle manifests are named.
    /// </summary>
    public static string Platform
    {
        get { return "Android"; }
    }

    public static string OperatingSystem
    {
        get { return "android"; }
    }

    public static bool IsApplicationPlaying()
    {
        return Application.isPlaying;
    }

    public static List<string> GetLoggingHeaderGetDeviceInfo()
    {
        return new List<string>
        {
            "device=" + SystemInfo.deviceModel,
            "os=" + SystemInfo.operatingSystem,
            "platform=" + Platform,
            "ram=" + SystemInfo.systemMemorySize,
            "cpu=" + SystemInfo.processorType + " x" + SystemInfo.processorCount,
            "gpu=" + SystemInfo.graphicsDeviceVersion,
            "screen=" + Screen.width + "x" + Screen.height + " dpi=" + Screen.dpi,
        };
    }
    #endregion
}
