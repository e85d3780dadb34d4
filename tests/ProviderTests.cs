/*
 * Integration tests that call Program.Run with the shared GraphApiFixture's connection string plus
 * extra properties, a SQL statement and named parameters, then check the returned rows or the
 * ApiException thrown. They cover reading Posts, date and LIMIT filters across pages, several
 * targets, error messages, AdInsights action columns, throttling delays, async reports, and
 * inserting posts with media uploads. Some results are also checked against the fixture's stored
 * data through api.Get.
 */
using System.Diagnostics;

namespace SocialInsights.Tests
{
	public class ProviderTests : IClassFixture<GraphApiFixture>
	{
		private readonly GraphApiFixture api;

		public ProviderTests(GraphApiFixture api)
		{
			this.api = api;
		}

		private List<ResultRow> Run(string properties, string sql, params string[] parameters) => Program.Run(new[] { this.api.ConnectionString + properties, sql }.Concat(parameters).ToArray(), out _).Cast<ResultRow>().ToList();

		/// <summary>
		/// Returns one value per row, keeping row order.
		/// </summary>
		private List<string> Column(List<ResultRow> rows, string name) => rows.Select(row => row.Get(name)).ToList();

		[Fact]
		public void ReadsPostsOfTheTargetFromWhereConnectionOrMe()
		{
			ResultRow post = Assert.Single(this.Run("", "SELECT * FROM Posts"));
			// With no Target in either the connection or the WHERE clause, the post read comes
			// from target "me".
			Assert.Equal(new[] { "me_1", "me", "Hello from me", "https://example.com/me", "2026-02-20T08:00:00+0000" }, new[] { "Id", "Target", "Message", "Link", "CreatedTime" }.Select(post.Get));
			Assert.All(this.Run(";Target=page2", "SELECT * FROM Posts"), row => Assert.Equal("page2", row.Get("Target")));
			// A Target in the WHERE clause wins over the Target connection property.
			Assert.All(this.Run(";Target=page2", "SELECT * FROM Posts WHERE Target = @t", "@t=me"), row => Assert.Equal("me", row.Get("Target")));
			string location = Directory.CreateTempSubdirectory().FullName;
			// A Tables.csv in Location defines the columns; Updated and Created map through
			// InternalName to updated_time and created_time, and the test expects null for Updated
			// but the creation time for Created.
			File.WriteAllText(Path.Combine(location, "Tables.csv"), "Table,Column,DbType,ReadOnly,InternalName\nPosts,Target,16,false,\nPosts,Updated,17,true,updated_time\nPosts,Created,17,true,created_time\n");
			post = Assert.Single(this.Run(";Location=" + location, "SELECT * FROM Posts"));
			Assert.Equal(new[] { null, "2026-02-20T08:00:00+0000" }, new[] { "Updated", "Created" }.Select(post.Get));
		}

		[Fact]
		public void DateRangeAndLimitHoldAcrossPages()
		{
			// Only page1_2 and page1_3 fall between 2026-03-04 and 2026-03-12, so the range must
			// hold on every page fetched.
			Assert.Equal(new[] { "page1_2", "page1_3" }, this.Column(this.Run("", "SELECT * FROM Posts WHERE Target = 'page1' AND FromDateTime = '2026-03-04' AND ToDateTime = '2026-03-12'"), "Id"));
			// LIMIT 3 stops after page1_3 even though page1_4 exists.
			Assert.Equal(new[] { "page1_1", "page1_2", "page1_3" }, this.Column(this.Run("", "SELECT * FROM Posts WHERE Target = 'page1' LIMIT 3"), "Id"));
		}

		[Fact]
		public void PagingBringsEveryPostOnce()
		{
			List<string> ids = this.Column(this.Run("", "SELECT * FROM Posts WHERE Target = 'page1'"), "Id");
			// A list equal to its distinct form has no repeated Id.
			Assert.Equal(ids.Distinct(), ids);
			Assert.Subset(ids.ToHashSet(), new HashSet<string> { "page1_1", "page1_2", "page1_3", "page1_4" });
		}

		[Fact]
		public void SeveralTargetsArePagedOneAfterTheOther()
		{
			List<ResultRow> rows = this.Run("", "SELECT * FROM Posts WHERE Target IN ('page1', 'page2')");
			// Each Id is prefixed by its own Target, so rows are not mixed between targets.
			Assert.All(rows, row => Assert.StartsWith(row.Get("Target") + "_", row.Get("Id")));
			// page2's posts come last, showing page1 is read to the end before page2 starts.
			Assert.Equal(new[] { "page2_1", "page2_2" }, this.Column(rows, "Id").TakeLast(2));
			Assert.Contains("page1_4", this.Column(rows, "Id"));
		}

		[Fact]
		public void ErrorsEndInAPlainMessage()
		{
			// Swapping the token in the connection string makes the API reject it.
			Assert.Contains("Invalid OAuth access token", Assert.Throws<ApiException>(() => Program.Run(new[] { this.api.ConnectionString.Replace("test-token", "wrong"), "SELECT * FROM Posts" }, out _)).Message);
			Assert.Contains("Unknown table: Comments", Assert.Throws<ApiException>(() => this.Run("", "SELECT * FROM Comments")).Message);
		}

		[Fact]
		public void ActionColumnsTakeTheFirstListedTypeTheRowHolds()
		{
			List<ResultRow> rows = this.Run("", "SELECT * FROM AdInsights WHERE Target = 'act_1' AND ActionType = 'link_click'");
			Assert.Equal(new[] { "2026-03-01", "1000", "40", "link_click", "12" }, new[] { "DateStart", "Impressions", "Clicks", "ActionType", "ActionValue" }.Select(rows[0].Get));
			rows = this.Run("", "SELECT * FROM AdInsights WHERE Target = 'act_1' AND ActionType IN ('post_reaction', 'link_click')");
			// Each row reports the first listed type it holds, so one row gives post_reaction 3
			// and the other link_click 7.
			Assert.Equal(new[] { "post_reaction:3", "link_click:7" }, rows.Select(row => row.Get("ActionType") + ":" + row.Get("ActionValue")));
		}

		/// <summary>
		/// Times three identical AdInsights queries, one after the other.
		/// </summary>
		private double[] SecondsOfThreeCalls(string properties) => Enumerable.Range(0, 3).Select(call =>
		{
			Stopwatch watch = Stopwatch.StartNew();
			this.Run(properties, "SELECT * FROM AdInsights WHERE Target = 'act_1'");
			return watch.Elapsed.TotalSeconds;
		}).ToArray();

		[Fact]
		public void ThrottledCallsWaitAfterEachUpdate()
		{
			// The first call is skipped because any wait follows an earlier call; with
			// ThrottleMaxPercent=0 each later call waits over a second.
			Assert.All(this.SecondsOfThreeCalls(";ThrottleMaxPercent=0;ThrottleSeconds=2").Skip(1), seconds => Assert.True(seconds > 1));
			// Without ThrottleMaxPercent the same ThrottleSeconds causes no wait.
			Assert.All(this.SecondsOfThreeCalls(";ThrottleSeconds=2"), seconds => Assert.True(seconds < 1));
		}

		[Fact]
		public void AsyncReportsGiveThePlainRowsOrFail()
		{
			string plain = "SELECT * FROM AdInsights WHERE Target = 'act_1'";
			Assert.Equal(this.Column(this.Run("", plain), "Impressions"), this.Column(this.Run("", plain + " AND UseAsync = 'true'"), "Impressions"));
			// The act_2 report fails on the fixture, and the message starts with AsyncFailed.
			Assert.StartsWith("AsyncFailed", Assert.Throws<ApiException>(() => this.Run("", "SELECT * FROM AdInsights WHERE Target = 'act_2' AND UseAsync = 'true'")).Message);
			// AsyncTimeout=0 gives up at once with a Timeout message.
			Assert.StartsWith("Timeout", Assert.Throws<ApiException>(() => this.Run(";AsyncTimeout=0", plain + " AND UseAsync = 'true'")).Message);
		}

		private ResultRow Insert(string properties, string columns, string values, params string[] parameters)
		{
			// The INSERT returns a single row carrying the new Id, which is then looked up among
			// page1's posts.
			string id = this.Run(properties, $"INSERT INTO Posts (Target, Message, {columns}) VALUES ('page1', {values})", parameters).Single().Get("Id");
			return this.Run("", "SELECT * FROM Posts WHERE Target = 'page1'").Single(row => row.Get("Id") == id);
		}

		[Fact]
		public void InsertStoresThePost()
		{
			Assert.Equal("Posted text", this.Insert("", "Link", "@m, 'https://example.com/a'", "@m=Posted text").Get("Message"));
			// An ObjectId becomes a media_fbid entry in attached_media.
			Assert.Equal("[{\"media_fbid\":\"555\"}]", this.Insert("", "ObjectId", "'with object', '555'").Get("attached_media"));
		}

		[Fact]
		public void LinkedMediaIsUploadedOrKeptAsLink()
		{
			string image = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			File.WriteAllText(image, "image");
			string media = this.Insert(";UploadLinkedMedia=true", "Link", $"'with image', '{image}'").Get("attached_media");
			// Splitting [{"media_fbid":"ID"}] on quotes puts the photo id at index 3.
			string photo = media.Split('"')[3];
			Assert.Contains($"\"id\":\"{photo}\",", this.api.Get("page1/photos"));
			// The uploaded photo is stored unpublished.
			Assert.Contains("\"published\":\"False\"", this.api.Get("page1/photos"));
			// A web address is kept as the post's Link rather than uploaded.
			Assert.Equal("https://example.com/b", this.Insert(";UploadLinkedMedia=true", "Link", "'with web link', 'https://example.com/b'").Get("Link"));
		}

		[Fact]
		public void LinkedVideoIsUploadedWithoutAPost()
		{
			string video = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp4");
			File.WriteAllText(video, "video");
			// A video path returns no rows: the video is uploaded with the message as its title,
			// and no feed post is made.
			Assert.Empty(this.Run(";UploadLinkedMedia=true", $"INSERT INTO Posts (Target, Message, Link) VALUES ('page1', 'my clip', '{video}')"));
			Assert.Contains("\"title\":\"my clip\"", this.api.Get("page1/videos"));
			Assert.DoesNotContain("my clip", this.api.Get("page1/feed?limit=100"));
		}
	}
}
