/*
 * Stores settings as strings and reads them back as bool, int, double or enum values. Each type
 * has three readers. Get throws when the key is missing or the text does not parse, TryGet reports
 * failure by returning false, and OrDefault wraps TryGet to return the caller's fallback. Writers
 * store value.ToString(), so a read succeeds only for text that the matching Parse accepts.
 */
using System;
using System.Collections.Generic;

public class GenericKeyValueCollection : Dictionary<string, string> {
	public bool GetBool(string key) {
		return bool.Parse(this[key]);
	}

	public bool GetBoolOrDefault(string key, bool defaultValue) {
		bool value = defaultValue;
		if (TryGetBool(key, out value)) {
			return value;
		}
		return defaultValue;
	}

	public bool TryGetBool(string key, out bool value) {
		value = false;
		string svalue;
		if (!TryGetValue(key, out svalue)) {
			return false;
		}
		// TryParse resets value to false on failure, which is why GetBoolOrDefault returns
		// defaultValue explicitly rather than the out value.
		if (!bool.TryParse(svalue, out value)) {
			return false;
		}
		return true;
	}

	public int GetInt(string key) {
		return int.Parse(this[key]);
	}

	public int GetIntOrDefault(string key, int defaultValue) {
		int value = defaultValue;
		if (TryGetInt(key, out value)) {
			return value;
		}
		return defaultValue;
	}

	public bool TryGetInt(string key, out int value) {
		value = 0;
		string svalue;
		if (!TryGetValue(key, out svalue)) {
			return false;
		}
		if (!int.TryParse(svalue, out value)) {
			return false;
		}
		return true;
	}

	public double GetDouble(string key) {
		return double.Parse(this[key]);
	}

	public double GetDoubleOrDefault(string key, double defaultValue) {
		double value = defaultValue;
		if (TryGetDouble(key, out value)) {
			return value;
		}
		return defaultValue;
	}

	public bool TryGetDouble(string key, out double value) {
		value = 0d;
		string svalue;
		if (!TryGetValue(key, out svalue)) {
			return false;
		}
		if (!double.TryParse(svalue, out value)) {
			return false;
		}
		return true;
	}

	public TEnum GetEnum<TEnum>(string key) where TEnum : struct, IConvertible {
		Type enumType = typeof(TEnum);
		if (!enumType.IsEnum) {
			throw new ArgumentException("TEnum must be an enumerated type");
		}
		// Enum.Parse also accepts numeric strings and comma-separated names, and throws on unknown
		// text.
		return (TEnum)Enum.Parse(enumType, this[key]);
	}

	public TEnum GetEnumOrDefault<TEnum>(string key, TEnum defaultValue) where TEnum : struct, IConvertible {
		TEnum value = defaultValue;
		if (TryGetEnum<TEnum>(key, out value)) {
			return value;
		}
		return defaultValue;
	}

	public bool TryGetEnum<TEnum>(string key, out TEnum value) where TEnum : struct, IConvertible {
		value = default(TEnum);
		Type enumType = typeof(TEnum);
		// Unlike GetEnum, a non-enum TEnum is reported as a failure instead of an exception.
		if (!enumType.IsEnum) {
			return false;
		}
		string svalue;
		if (!TryGetValue(key, out svalue)) {
			return false;
		}
		if (!Enum.TryParse<TEnum>(svalue, out value)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// This goes through base.Add, so an existing key throws, whereas Set overwrites it.
	/// </summary>
	public void Add<TValue>(string key, TValue value) {
		base.Add(key, value.ToString());
	}

	public void Set<TValue>(string key, TValue value) {
		this[key] = value.ToString();
	}

	/// <summary>
	/// The round-trip format keeps every significant digit, so the stored text parses back through
	/// GetDouble to the same double; for example, 0.1 is stored as "0.1".
	/// </summary>
	public void SafeSet(string key, double value) {
		if (!ContainsKey(key)) {
			Add(key, value.ToString("R"));
		}
		else {
			Set(key, value.ToString("R"));
		}
	}

	/// <summary>
	/// A missing key is ignored instead of causing an error.
	/// </summary>
	public void SafeRemove(string key) {
		if(ContainsKey(key)) {
			Remove(key);
		}
	}
}
