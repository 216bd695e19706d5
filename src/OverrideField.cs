/*
 * Pairs a value with an _inUse flag that says whether it should replace a base value, and merges
 * such fields. Merging a single field takes the override's value when the override is in use and
 * the base's value otherwise, and returns a new field. OverrideFieldUtils applies this pairwise to
 * two lists of equal length. It also applies it by reflection to each public override-typed field
 * of a base object and an override object, writing the results into the matching fields of a
 * target object.
 */
using ZENLANIX;
using System;
using System.Collections.Generic;
using System.Reflection;

public class OverrideField<T> : BaseOverrideField {
	/// <summary>
	/// Set to true only by the value-taking constructor and by the implicit conversion from T; the
	/// default constructor leaves it false.
	/// </summary>
	public bool _inUse;
	
	/// <summary>
	/// Value will have unexpected results if placed in a control that does not support the type
	/// e.g., putting BoolOvr into a textbox will yield unexpected results
	/// </summary>
	public T _value;
	public OverrideField() {
		_inUse = false;
		_value = default(T);
	}
	public OverrideField(T val) {
		_inUse = true;
		_value = val;
	}
	/// <summary>
	/// Example: base _value 5 with an in-use override holding 8 gives 8. An unused override, or an
	/// argument that is not an OverrideField&lt;T&gt; of the same T, gives 5. The result is a plain
	/// OverrideField&lt;T&gt; with _inUse true.
	/// </summary>
	public override object Merge(object ovrObj) {
		OverrideField<T> ovr = ovrObj as OverrideField<T>;
		if (ovr == null)
			return new OverrideField<T>(_value);
		else
			return new OverrideField<T>(ovr._inUse ? ovr._value : _value);
	}

	public override string ToString() {
		return string.Format("{0} : inUse = {1}", _value.ToString(), _inUse);

	}

	public static implicit operator T(OverrideField<T> val) {
		return val._value;
	}

	/// <summary>
	/// Any plain T assigned to a field becomes an in-use override.
	/// </summary>
	public static implicit operator OverrideField<T>(T val) {
		return new OverrideField<T>(val);
	}
}

public static class OverrideFieldUtils {


	/// <summary>
	/// Pairs entries by index, so both lists must list the same fields in the same order. A count
	/// mismatch is logged and yields an empty list.
	/// </summary>
	public static List<BaseOverrideField> Merge(List<BaseOverrideField> baseValues, List<BaseOverrideField> overrides) {
		List<BaseOverrideField> ret = new List<BaseOverrideField>();
		if (baseValues.Count != overrides.Count) {
			Debug.LogError("Count mismatch");
			return ret;
		}

		for (int i = 0; i < baseValues.Count; i++) {
			ret.Add((BaseOverrideField)baseValues[i].Merge(overrides[i]));
		}

		return ret;
	}


	/// <summary>
	/// The target must already hold an initialized instance in every override field, because its
	/// _inUse and _value are written in place. A null ovrObj only logs a warning, and base values
	/// are then used.
	/// </summary>
	public static bool Merge<T>(T baseObj, T ovrObj, T target) {

		if (baseObj == null) {
			Debug.LogError("Base object cannot be null.");
			return false;
		}

		if (ovrObj == null) {
			Debug.LogWarning("Overrides not set.");
		
		}


	
		var fields = typeof(T).GetFields();
	
		foreach (var field in fields) {
			// IsSubclassOf skips fields declared exactly as BaseOverrideField; only fields of
			// derived override types are merged.
			if (!field.FieldType.IsSubclassOf(typeof(BaseOverrideField))) 
				continue;

			var baseField = field.GetValue(baseObj) as BaseOverrideField;

			BaseOverrideField ovrField = null;
			if (ovrObj != null)
				ovrField = field.GetValue(ovrObj) as BaseOverrideField;

			var targetField = field.GetValue(target) as BaseOverrideField;

			if (baseField == null) {
				Debug.LogError("Field not intialized in base: " + field.Name);
				continue;
			}

			var res = baseField.Merge(ovrField);

			// The merged field comes from the value constructor, so the target's _inUse is set to
			// true for every merged field.
			var inUse = res.GetType().GetField("_inUse").GetValue(res);
			targetField.GetType().GetField("_inUse").SetValue(targetField, inUse);
		
			var _value = res.GetType().GetField("_value").GetValue(res);
			// Cloneable values such as arrays are copied, so the target does not hold the same
			// array instance as the source.
			var clonable = _value as ICloneable;
			if (clonable != null) {
				_value = clonable.Clone();
			 
			}
			targetField.GetType().GetField("_value").SetValue(targetField, _value);

		}

		return true;

	}
}
