using System;
using System.Collections.Generic;
using System.Globalization;

namespace Economy {
	/// <summary>
	/// Reads one key of a decoded JSON map, falling back to the default when the key is missing or
	/// null, or, for numbers, when its value does not read as one.
	/// </summary>
	public static class DictionaryUtils {
		public static string OptString(Dictionary<string, object> data, string key, string defaultValue) {
			object value;
			if (data.TryGetValue(key, out value) && value != null) {
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}

		public static int OptInt(Dictionary<string, object> data, string key, int defaultValue) {
			return (int)OptLong(data, key, defaultValue);
		}

		/// <summary>Numbers may come boxed as any numeric type or as text; a fraction is cut off.</summary>
		public static long OptLong(Dictionary<string, object> data, string key, long defaultValue) {
			double number;
			if (double.TryParse(OptString(data, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
				return (long)number;
			}
			return defaultValue;
		}
	}
}
