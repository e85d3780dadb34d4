/*
 * Holds the parsed connection string and makes all HTTP calls. Url builds the address from the
 * parameters and the BaseURL property, and Send issues the request with a bearer token and turns
 * the JSON reply into rows. Each object in the reply's data array becomes one flattened ResultRow;
 * when there is no data array, the whole reply becomes one row. Paging and usage ride on the rows
 * themselves: Nextpage goes on the last row and throttlepercent on the first.
 */
using System.Globalization;
using System.Net.Http.Headers;
using System.Text.Json;

namespace SocialInsights
{
	internal class GraphConnection
	{
		/// <summary>
		/// Being static, one HttpClient is shared by every connection.
		/// </summary>
		private static readonly HttpClient Client = new HttpClient();
		private readonly ParameterMap properties = new ParameterMap();
		private readonly string connectionString;

		public GraphConnection(string connectionString)
		{
			this.connectionString = connectionString;
			foreach (string property in connectionString.Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				int index = property.IndexOf('=');
				// Each property is split at its first '=', and names match case-insensitively. A
				// later duplicate overwrites an earlier one, and a part with no '=' throws.
				this.properties.Set(property.Substring(0, index).Trim(), property.Substring(index + 1).Trim());
			}
		}

		public string GetConnectionProperty(string name) => this.properties.Get(name);

		public int GetConnectionProperty(string name, int defaultValue) => (int)ValueHelper.ToLong(this.GetConnectionProperty(name), defaultValue);

		public string ConnectionString() => this.connectionString;

		public string Url(ParameterMap parameters, string path)
		{
			// A full URL parameter, such as a paging link, is returned as it is, and every other
			// setting is skipped.
			if (!ValueHelper.IsEmpty(parameters.Get("URL")))
			{
				return parameters.Get("URL");
			}
			List<string> query = new List<string>();
			foreach (string name in new[] { FieldNames.Fields, FieldNames.Format })
			{
				if (!ValueHelper.IsEmpty(parameters.Get(name)))
				{
					// Names are sent lower-cased, so Fields=id,name becomes fields=id%2Cname.
					query.Add(name.ToLower() + "=" + Uri.EscapeDataString(parameters.Get(name)));
				}
			}
			if (!ValueHelper.IsEmpty(parameters.Get(FieldNames.ExtraUrlParameters)))
			{
				// Extra parameters are appended without escaping.
				query.Add(parameters.Get(FieldNames.ExtraUrlParameters));
			}
			return InsightsReaderBase.EnsureTrailingSlash(this.GetConnectionProperty("BaseURL")) + path + (query.Count > 0 ? "?" + string.Join("&", query) : "");
		}

		public RowList Send(HttpMethod method, string url, HttpContent content)
		{
			HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content };
			request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.GetConnectionProperty("AccessToken"));
			HttpResponseMessage response = Client.Send(request);
			string body = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
			// A body that does not start with { leaves root as default, whose ValueKind is
			// Undefined. Such a body then fails the status check below.
			JsonElement root = body.TrimStart().StartsWith("{") ? JsonDocument.Parse(body).RootElement : default;
			if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("error", out JsonElement error))
			{
				// An error object wins even on a success status, and its code is kept as raw JSON
				// text.
				throw new ApiException(error.GetProperty("code").GetRawText(), error.GetProperty("message").GetString());
			}
			if (!response.IsSuccessStatusCode || root.ValueKind != JsonValueKind.Object)
			{
				throw new ApiException(((int)response.StatusCode).ToString(), body);
			}
			RowList rows = new RowList();
			foreach (JsonElement item in root.TryGetProperty("data", out JsonElement data) ? data.EnumerateArray().ToArray() : new[] { root })
			{
				ResultRow row = new ResultRow();
				Add(row, "", item);
				rows.Add(row);
			}
			if (rows.Size() > 0 && root.TryGetProperty("paging", out JsonElement paging) && paging.TryGetProperty("next", out JsonElement next))
			{
				((ResultRow)rows.Get(rows.Size() - 1)).Set("Nextpage", next.GetString());
			}
			if (rows.Size() > 0 && response.Headers.TryGetValues("x-app-usage", out IEnumerable<string> usage))
			{
				// The header is a JSON object of percentages, and the largest one is divided by
				// 100: {"call_count":12,"total_time":40} gives 0.4.
				double largest = JsonDocument.Parse(usage.First()).RootElement.EnumerateObject().Max(entry => entry.Value.GetDouble());
				((ResultRow)rows.Get(0)).Set("throttlepercent", (largest / 100).ToString(CultureInfo.InvariantCulture));
			}
			return rows;
		}

		private static void Add(ResultRow row, string name, JsonElement value)
		{
			if (value.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty property in value.EnumerateObject())
				{
					// Nested keys are joined with underscores, so {"from":{"name":"x"}} yields a
					// from_name column.
					Add(row, name.Length == 0 ? property.Name : name + "_" + property.Name, property.Value);
				}
			}
			else if (value.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement item in value.EnumerateArray())
				{
					// Array items keep the parent's name, so each value is appended to that
					// column's list, and the column is read by position.
					Add(row, name, item);
				}
			}
			else if (value.ValueKind != JsonValueKind.Null)
			{
				// JSON null adds nothing, so a null-only field leaves no column at all, rather
				// than an empty one.
				row.TryAdd(name, new List<string>());
				row[name].Add(value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText());
			}
		}
	}
}
