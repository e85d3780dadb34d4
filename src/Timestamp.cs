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

		public static Timestamp E() => new Timestamp();

		public long Ex() => new DateTimeOffset(this.value.ToUniversalTime()).ToUnixTimeSeconds();

		public static Timestamp p(long seconds, bool utc)
		{
			DateTime time = DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
			return new Timestamp(utc ? time : time.ToLocalTime());
		}

		public Timestamp U(string text, bool exact, bool utc)
		{
			DateTimeStyles styles = utc ? DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal;
			return new Timestamp(exact ? DateTime.ParseExact(text, ExactFormats, CultureInfo.InvariantCulture, styles) : DateTime.Parse(text, CultureInfo.InvariantCulture, styles));
		}

		public Timestamp R(string text) => new Timestamp(DateTimeOffset.ParseExact(text, "yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture).UtcDateTime);

		public int W(Timestamp other) => this.value.ToUniversalTime().CompareTo(other.value.ToUniversalTime());

		public string n() => this.A("yyyy-MM-dd");

		public string v() => this.A("HH:mm:ss");

		public string A(string format) => this.value.ToString(ValueHelper.ty(format) ? "HH:mm:ss" : format, CultureInfo.InvariantCulture);
	}
}
