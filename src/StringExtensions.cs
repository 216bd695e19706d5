/*
 * Extension helpers for strings and byte arrays: length capping, character filtering,
 * null-or-empty tests, a format shortcut, time-span text, a fixed-length message hash, and
 * encoding and Base64 conversions. Most are thin wrappers over Encoding and Convert. The plain
 * GetBytes, GetString, Base64Encode and Base64Decode use UTF-16 (Encoding.Unicode), while the Utf8
 * and Ascii variants name their encoding. The Base64 decoders return null for null input, and also
 * for malformed input after logging it. Base64UrlDecode rewrites URL-safe text into standard
 * Base64 before decoding it as UTF-16.
 */
using System;
using System.Text;

/// <summary>
/// String extension support class
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// The string cut to at most maxLength characters, e.g. a long answer shortened for the log.
    /// </summary>
    public static string MaxLength(this string value, int maxLength)
    {
        // A string no longer than maxLength is returned as is.
        return value.Length <= maxLength ? value : value.Substring(0, maxLength);
    }

    /// <summary>
    /// Replaces every character other than digits, ASCII letters, '.', '_', ' ' and '-' with '?'.
    /// The first pass only scans: if every character is allowed, the original string is returned
    /// and nothing is allocated. The first disallowed character sets startCleaning and breaks, and
    /// the second pass rebuilds the string. Example: "ab#c" becomes "ab?c".
    /// </summary>
    public static string CleanFromNonAscii(this string str)
    {
        int len = str.Length;
        StringBuilder sb = null;
        bool startCleaning = false;
        for (int pass = 0; pass < 2; pass++)
        {
            if (startCleaning)
                sb = new StringBuilder();

            for (int i = 0; i < len; i++)
            {
                char c = str[i];
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_' || c == ' ' || c == '-')
                {
                    if (startCleaning)
                        sb.Append(c);
                }
                else if (startCleaning)
                {
                    sb.Append('?');
                }
                else
                {
                    startCleaning = true;
                    break;
                }
            }

            if (!startCleaning)
                return str;
        }
        // Reached only after the second pass, by which point sb has been created.
        string rv = sb.ToString();
        return rv;
    }

    /// <summary>
    /// Test is the string is empty and return the result
    /// </summary>
    /// <param name="value">string To Test</param>
    /// <returns></returns>
    public static bool IsNotEmpty(this string value)
    {
        // True for any non-null string of length one or more, including whitespace-only strings.
        return !String.IsNullOrEmpty(value);
    }

    public static bool IsEmpty(this string value)
    {
        return String.IsNullOrEmpty(value);
    }

    /// <summary>
    /// string.Format with this string as the format, e.g. "Subscribe to unlock {0}!".F(name).
    /// </summary>
    public static string F(this string format, params object[] args)
    {
        return String.Format(format, args);
    }

    /// <summary>
    /// Returns formatted time in format mm:ss[:xx]
    /// </summary>
    public static string ToStringMinutesSeconds(this TimeSpan timeSpan)
    {
        // Above one hour the hours come first, so 1 h 30 min 5 s gives "01:30:05". Otherwise it
        // shows total minutes and seconds, so 45 min 7 s gives "45:07". Exactly one hour is not
        // above one, so it gives "60:00".
        return (timeSpan.TotalHours > 1)
                   ? String.Format("{0:00.##}:{1:00.##}:{2:00.##}", Math.Floor(timeSpan.TotalHours), timeSpan.Minutes, timeSpan.Seconds)
                   : String.Format("{0:00.##}:{1:00.##}", Math.Floor(timeSpan.TotalMinutes), timeSpan.Seconds);
    }

    /// <summary>
    /// Returns formatted time in format mm:ss[:xx]
    /// </summary>
    public static string ToStringHoursMinutes(this TimeSpan timeSpan)
    {
        // Above one hour it shows hours and minutes, so 26.5 hours gives "26:30".
        return (timeSpan.TotalHours > 1)
                   ? String.Format("{0:00.##}:{1:00.##}", Math.Floor(timeSpan.TotalHours), timeSpan.Minutes)
                   : String.Format("{0:00.##}:{1:00.##}", Math.Floor(timeSpan.TotalMinutes), timeSpan.Seconds);
    }

    /// <summary>
    /// The UTF-8 bytes are hashed by SimpleHash.HashConstantLength and Base64-encoded. A result
    /// that is not 12 characters long is logged as an error but still returned.
    /// </summary>
    public static string GetValidatingMessageHash(this string source)
    {
        byte[] data = Encoding.UTF8.GetBytes(source);
        byte[] hash = SimpleHash.HashConstantLength(data);
        string rv = ToBase64(hash);
        if (rv.Length != 12)
            ZENLANIX.Debug.LogError( string.Format( "GetValidatingMessageHash wrong length. expected 12, got {0}, {1}", rv.Length, rv));
        return rv;
    }

    public static byte[] GetBytesUtf8(this string source)
    {
        return Encoding.UTF8.GetBytes(source);
    }

    public static byte[] GetBytesAscii(this string source)
    {
        return Encoding.ASCII.GetBytes(source);
    }

    public static byte[] GetBytes(this string source)
    {
        return Encoding.Unicode.GetBytes(source);
    }

    public static string GetString(this byte[] source)
    {
        return Encoding.Unicode.GetString(source);
    }

    public static string GetStringAscii(this byte[] source)
    {
        char[] chars = Encoding.ASCII.GetChars(source);
        return new string(chars);
    }

    public static string GetStringUtf8(this byte[] source, int index, int count)
    {
        return Encoding.UTF8.GetString(source, index, count);
    }

    public static string GetStringUtf8(this byte[] source)
    {
        return Encoding.UTF8.GetString(source);
    }

    /// <summary>
    /// '+' becomes a space first, as in form encoding, and then percent escapes are decoded, so a
    /// literal plus must arrive as %2B.
    /// </summary>
    public static string UrlDecode(this string source)
    {
        source = source.Replace("+", " ");
        return Uri.UnescapeDataString(source);
    }

    public static string ToBase64(this byte[] source)
    {
        return Convert.ToBase64String(source);
    }

    public static string Base64Encode(this string source)
    {
        byte[] bdata = Encoding.Unicode.GetBytes(source);
        return Convert.ToBase64String(bdata);
    }

    public static string Base64EncodeUtf8(this string source)
    {
        byte[] bdata = Encoding.UTF8.GetBytes(source);
        return Convert.ToBase64String(bdata);
    }

    /// <summary>
    /// Returns null instead of throwing on bad input, so callers must check for null.
    /// </summary>
    public static byte[] Base64DecodeIntoBytes(this string source)
    {
        if (source == null)
            return null;

        try
        {
            byte[] bdata = Convert.FromBase64String(source);
            return bdata;
        }
        catch (Exception e)
        {
            ZENLANIX.Debug.LogError("Base64Decode failed: " + source + "\n\n" + e);
            return null;
        }
    }

    public static string Base64Decode(this string source)
    {
        if (source == null)
            return null;

        try
        {
            byte[] dataBytes = Convert.FromBase64String(source);
            return Encoding.Unicode.GetString(dataBytes);
        }
        catch (Exception e)
        {
            ZENLANIX.Debug.LogError("Base64Decode failed: " + source + "\n\n" + e);
            return null;
        }
    }

    public static string Base64DecodeUtf8(this string source)
    {
        if (source == null)
            return null;

        try
        {
            byte[] dataBytes = Convert.FromBase64String(source);
            return Encoding.UTF8.GetString(dataBytes);
        }
        catch (Exception e)
        {
            ZENLANIX.Debug.LogError("Base64DecodeUtf8 failed: " + source + "\n\n" + e);
            return null;
        }
    }

    public static string Base64UrlDecode(this string source)
    {
        // Example: "ab-_" becomes "ab+/". A 6-character string gets two '=' to reach 8, since (4 -
        // 6 % 4) % 4 is 2, and a length already divisible by 4 gets none.
        string data = source.Replace('-', '+').Replace('_', '/');
        data = data.PadRight(data.Length + (4 - data.Length % 4) % 4, '=');
        return data.Base64Decode();
    }
}
