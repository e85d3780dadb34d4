/*
 * Endpoints that each turn a parameter map into one API call through GraphConnection.
 * InsightsRequest reads from or posts to Target plus an optional relation edge. AsyncReportRequest
 * reads the object named by ID. MediaRequest uploads a local file as multipart form data to the
 * edge named by MediaType.
 */
namespace SocialInsights
{
	internal interface IRequest
	{
		RowList Execute(GraphConnection connection, ParameterMap parameters);
	}

	internal class InsightsRequest : IRequest
	{
		public RowList Execute(GraphConnection connection, ParameterMap parameters)
		{
			// With Target me and RelationType feed the path is me/feed, and an empty RelationType
			// leaves just me.
			string path = parameters.Get("Target") + (ValueHelper.IsEmpty(parameters.Get("RelationType")) ? "" : "/" + parameters.Get("RelationType"));
			if (!ValueHelper.SameText(parameters.Get("method"), "POST"))
			{
				return connection.Send(HttpMethod.Get, connection.Url(parameters, path), null);
			}
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			// Form fields are read as FieldName#1 with Fieldvalue#1, then #2 and so on, stopping
			// at the first missing name. These match the suffixes that ParameterMap.Set gives to
			// names ending in #.
			for (int index = 1; parameters.Get("FieldName#" + index) != null; index++)
			{
				form.Add(new KeyValuePair<string, string>(parameters.Get("FieldName#" + index), parameters.Get("Fieldvalue#" + index)));
			}
			return connection.Send(HttpMethod.Post, connection.Url(parameters, path), new FormUrlEncodedContent(form));
		}
	}

	internal class AsyncReportRequest : IRequest
	{
		public RowList Execute(GraphConnection connection, ParameterMap parameters) => connection.Send(HttpMethod.Get, connection.Url(parameters, parameters.Get("ID")), null);
	}

	internal class MediaRequest : IRequest
	{
		private static readonly string[] VideoTypes = { ".mp4", ".mov", ".avi", ".wmv", ".mkv", ".webm", ".m4v" };

		public static string MediaType(string source)
		{
			if (!File.Exists(source))
			{
				// A source that is not an existing local file gives notlocalmedia instead of a
				// media edge.
				return "notlocalmedia";
			}
			// Extensions are matched after lower-casing, so clip.MOV counts as a video.
			return VideoTypes.Contains(Path.GetExtension(source).ToLower()) ? "videos" : "photos";
		}

		public RowList Execute(GraphConnection connection, ParameterMap parameters)
		{
			MultipartFormDataContent content = new MultipartFormDataContent();
			content.Add(new ByteArrayContent(File.ReadAllBytes(parameters.Get("Source"))), "source", Path.GetFileName(parameters.Get("Source")));
			foreach (string name in new[] { "published", "title", "description" })
			{
				if (parameters.Get(name) != null)
				{
					content.Add(new StringContent(parameters.Get(name)), name);
				}
			}
			return connection.Send(HttpMethod.Post, connection.Url(parameters, parameters.Get("Target") + "/" + parameters.Get("MediaType")), content);
		}
	}
}
