/*
 * Wraps a DateTime for converting between Unix seconds, text and formatted dates, using the
 * invariant culture. Parse and ParseApiTime are instance methods that ignore the wrapped value and
 * return a new Timestamp.
 */
using System.Globalization;

namespace SocialInsights
{
	internal class Timestamp
	{
		private static readonly string[] ExactFormats = { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss" };
		private readonly DateTime value;

		public Timestamp() : this(DateTime.UtcNow)
		{
		}

		private Timestamp(DateTime value)
		{
			this.value = value;
		}

		public static Timestamp Now() => new Timestamp();

		public long UnixSeconds() => new DateTimeOffset(this.value.ToUniversalTime()).ToUnixTimeSeconds();

		public static Timestamp FromUnixSeconds(long seconds, bool utc)
		{
			DateTime time = DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
			// The result is the UTC time, or the same instant in local time when utc is false.
			return new Timestamp(utc ? time : time.ToLocalTime());
		}

		public Timestamp Parse(string text, bool exact, bool utc)
		{
			// With utc, text without an offset is read as UTC and the result is kept in UTC.
			// Otherwise, such text is taken as local time.
			DateTimeStyles styles = utc ? DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal;
			return new Timestamp(exact ? DateTime.ParseExact(text, ExactFormats, CultureInfo.InvariantCulture, styles) : DateTime.Parse(text, CultureInfo.InvariantCulture, styles));
		}

		/// <summary>
		/// The offset in the text is applied, and the result is stored as UTC.
		/// </summary>
		public Timestamp ParseApiTime(string text) => new Timestamp(DateTimeOffset.ParseExact(text, "yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture).UtcDateTime);

		/// <summary>
		/// Both sides are compared in UTC, so a local and a UTC timestamp of the same instant are
		/// equal.
		/// </summary>
		public int CompareTo(Timestamp other) => this.value.ToUniversalTime().CompareTo(other.value.ToUniversalTime());

		public string Date() => this.Format("yyyy-MM-dd");

		public string Time() => this.Format("HH:mm:ss");

		/// <summary>
		/// An empty format falls back to the time of day.
		/// </summary>
		public string Format(string format) => this.value.ToString(ValueHelper.IsEmpty(format) ? "HH:mm:ss" : format, CultureInfo.InvariantCulture);
	}
}
