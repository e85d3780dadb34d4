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
			string path = parameters.Qt("Target") + (ValueHelper.ty(parameters.Qt("RelationType")) ? "" : "/" + parameters.Qt("RelationType"));
			if (!ValueHelper.vd(parameters.Qt("method"), "POST"))
			{
				return connection.Send(HttpMethod.Get, connection.Url(parameters, path), null);
			}
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			for (int index = 1; parameters.Qt("FieldName#" + index) != null; index++)
			{
				form.Add(new KeyValuePair<string, string>(parameters.Qt("FieldName#" + index), parameters.Qt("Fieldvalue#" + index)));
			}
			return connection.Send(HttpMethod.Post, connection.Url(parameters, path), new FormUrlEncodedContent(form));
		}
	}

	internal class AsyncReportRequest : IRequest
	{
		public RowList Execute(GraphConnection connection, ParameterMap parameters) => connection.Send(HttpMethod.Get, connection.Url(parameters, parameters.Qt("ID")), null);
	}

	internal class MediaRequest : IRequest
	{
		private static readonly string[] VideoTypes = { ".mp4", ".mov", ".avi", ".wmv", ".mkv", ".webm", ".m4v" };

		public static string l(string source)
		{
			if (!File.Exists(source))
			{
				return "notlocalmedia";
			}
			return VideoTypes.Contains(Path.GetExtension(source).ToLower()) ? "videos" : "photos";
		}

		public RowList Execute(GraphConnection connection, ParameterMap parameters)
		{
			MultipartFormDataContent content = new MultipartFormDataContent();
			content.Add(new ByteArrayContent(File.ReadAllBytes(parameters.Qt("Source"))), "source", Path.GetFileName(parameters.Qt("Source")));
			foreach (string name in new[] { "published", "title", "description" })
			{
				if (parameters.Qt(name) != null)
				{
					content.Add(new StringContent(parameters.Qt(name)), name);
				}
			}
			return connection.Send(HttpMethod.Post, connection.Url(parameters, parameters.Qt("Target") + "/" + parameters.Qt("MediaType")), content);
		}
	}
}
