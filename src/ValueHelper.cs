using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SocialInsights
{
	internal static class ValueHelper
	{
		public static bool ty(string value) => string.IsNullOrEmpty(value);

		public static bool vd(string first, string second) => string.Equals(first, second, StringComparison.OrdinalIgnoreCase);

		public static double c(string value, double defaultValue) => double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : defaultValue;

		public static bool n(string value, bool defaultValue) => bool.TryParse(value, out bool result) ? result : defaultValue;

		public static long p(string value, long defaultValue) => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long result) ? result : defaultValue;

		public static int tc(string value) => int.Parse(value, CultureInfo.InvariantCulture);

		public static bool tg(string value) => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);

		public static string th(string actionType) => Regex.Replace(actionType.ToLower(), @"[^\p{L}\p{N}]", "_");

		public static string[] vK(string value, string separator) => value.Split(separator);

		public static void mN(ParameterMap from, ParameterMap to, bool onlyMissing)
		{
			foreach (string name in from.QL())
			{
				if (!onlyMissing || to.Qt(name) == null)
				{
					to.SL(name, from.Qt(name));
				}
			}
		}

		public static void U(ParameterMap map, string name1, string name2, string name3, string name4, string value1, string value2, string value3, string value4)
		{
			string[] names = { name1, name2, name3, name4 };
			string[] values = { value1, value2, value3, value4 };
			for (int index = 0; index < names.Length; index++)
			{
				if (values[index] != null)
				{
					map.SL(names[index], values[index]);
				}
			}
		}
	}

	internal static class FieldNames
	{
		public const string j = "Operator";
		public const string v = "Fields";
		public const string F = "ExtraUrlParameters";
		public const string P = "Format";
	}

	internal static class TypeMapper
	{
		public static string p(int dbType) => ((DbType)dbType).ToString();
	}

	internal static class StringSlicer
	{
		public static string l(string value, int start, int end) => value.Substring(start, end - start);

		public static string f(string value, int start) => value.Substring(start);
	}
}
