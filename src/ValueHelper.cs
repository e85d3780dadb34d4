/*
 * Small string and conversion helpers shared by the readers, plus the FieldNames constants and
 * substring slicing. Conversions use the invariant culture. Except for ToInt, they return the
 * given default on bad or null input instead of throwing.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace SocialInsights
{
	internal static class ValueHelper
	{
		public static bool IsEmpty(string value) => string.IsNullOrEmpty(value);

		public static bool SameText(string first, string second) => string.Equals(first, second, StringComparison.OrdinalIgnoreCase);

		public static double ToDouble(string value, double defaultValue) => double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : defaultValue;

		public static bool ToBool(string value, bool defaultValue) => bool.TryParse(value, out bool result) ? result : defaultValue;

		public static long ToLong(string value, long defaultValue) => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long result) ? result : defaultValue;

		/// <summary>
		/// Unlike the other conversions, ToInt throws on null or non-numeric text, so a bad type
		/// field in Tables.csv stops ColumnReader.
		/// </summary>
		public static int ToInt(string value) => int.Parse(value, CultureInfo.InvariantCulture);

		public static bool IsInteger(string value) => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);

		/// <summary>
		/// After lower-casing, each character that is not a letter or digit becomes an underscore,
		/// so "Link Click" gives "link_click".
		/// </summary>
		public static string ToIdentifier(string actionType) => Regex.Replace(actionType.ToLower(), @"[^\p{L}\p{N}]", "_");

		/// <summary>
		/// Splitting an empty string yields one empty element, not an empty array.
		/// </summary>
		public static string[] Split(string value, string separator) => value.Split(separator);

		public static void Copy(ParameterMap from, ParameterMap to, bool onlyMissing)
		{
			foreach (string name in from.Names())
			{
				// With onlyMissing, names already set in the target keep their value. Otherwise
				// every source value overwrites.
				if (!onlyMissing || to.Get(name) == null)
				{
					to.Set(name, from.Get(name));
				}
			}
		}

		public static void SetValues(ParameterMap map, string name1, string name2, string name3, string name4, string value1, string value2, string value3, string value4)
		{
			// Only non-null values are set, so a null leaves any existing entry in place, where
			// ParameterMap.Set would remove it.
			string[] names = { name1, name2, name3, name4 };
			string[] values = { value1, value2, value3, value4 };
			for (int index = 0; index < names.Length; index++)
			{
				if (values[index] != null)
				{
					map.Set(names[index], values[index]);
				}
			}
		}
	}

	internal static class FieldNames
	{
		public const string Operator = "Operator";
		public const string Fields = "Fields";
		public const string ExtraUrlParameters = "ExtraUrlParameters";
		public const string Format = "Format";
	}

	internal static class StringSlicer
	{
		/// <summary>
		/// The end index is exclusive, so Slice("abcdef", 1, 3) gives "bc".
		/// </summary>
		public static string Slice(string value, int start, int end) => value.Substring(start, end - start);

		public static string Slice(string value, int start) => value.Substring(start);
	}
}
