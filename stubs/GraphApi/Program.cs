// Stand-in for the social network's Graph API server, which cannot be reached here: a small working
// server over the lists in seed.json, for the provider's requests (see ../../README.md).
using System.Text.Json.Nodes;

WebApplication app = WebApplication.CreateBuilder(args).Build();
string token = app.Configuration["AccessToken"] ?? "test-token";
int pageSize = app.Configuration.GetValue("PageSize", 25);
int callLimit = app.Configuration.GetValue("CallLimit", 10000);
JsonObject lists = JsonNode.Parse(File.ReadAllText(app.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json")))!.AsObject();
Dictionary<string, JsonObject> objects = lists.SelectMany(list => list.Value!.AsArray()).Select(item => item!.AsObject()).Where(item => item.ContainsKey("id")).ToDictionary(item => item["id"]!.ToString());
SemaphoreSlim gate = new SemaphoreSlim(1);
int calls = 0;

IResult Error(int status, string message, string type, int code) => Results.Json(new { error = new { message, type, code } }, statusCode: status);

app.Use(async (context, next) =>
{
	await gate.WaitAsync();
	try
	{
		int usage = ++calls * 100 / callLimit;
		// All three usage figures carry the same share of CallLimit calls, whereas the Graph API
		// reports call count, time and CPU time separately.
		context.Response.Headers["x-app-usage"] = $"{{\"call_count\":{usage},\"total_time\":{usage},\"total_cputime\":{usage}}}";
		if (context.Request.Headers.Authorization != "Bearer " + token)
		{
			await Error(400, "Invalid OAuth access token.", "OAuthException", 190).ExecuteAsync(context);
			return;
		}
		await next();
	}
	finally
	{
		gate.Release();
	}
});

app.MapGet("/v1/{id}/{edge}", (HttpRequest request, string id, string edge) =>
{
	if (!lists.TryGetPropertyValue(id + "/" + edge, out JsonNode? list))
	{
		return Error(404, $"Unknown edge {edge} on {id}", "GraphMethodException", 100);
	}
	int after = int.Parse(request.Query["after"].FirstOrDefault() ?? "0");
	int limit = int.Parse(request.Query["limit"].FirstOrDefault() ?? pageSize.ToString());
	JsonObject page = new JsonObject { ["data"] = new JsonArray(list!.AsArray().Skip(after).Take(limit).Select(item => item!.DeepClone()).ToArray()) };
	if (after + limit < list.AsArray().Count)
	{
		// Only a next link is returned, with a numeric offset in after. The Graph API's cursor
		// paging also returns cursors and a previous link.
		page["paging"] = new JsonObject { ["next"] = $"{request.Scheme}://{request.Host}{request.Path}?limit={limit}&after={after + limit}" };
	}
	return Results.Json(page);
});

app.MapGet("/v1/{id}", (string id) =>
{
	if (!objects.TryGetValue(id, out JsonObject? item))
	{
		return Error(404, $"Unknown object {id}", "GraphMethodException", 100);
	}
	IResult result = Results.Json(item.DeepClone());
	if (item["async_status"]?.ToString() == "Job Running")
	{
		bool done = lists[id + "/insights"]!.AsArray().Count > 0;
		item["async_status"] = done ? "Job Completed" : "Job Failed";
		item["async_percent_completion"] = done ? 100 : 0;
	}
	return result;
});

app.MapPost("/v1/{id}/{edge}", async (HttpRequest request, string id, string edge) =>
{
	string newId = id + "_" + (objects.Count + 1);
	if (edge == "insights")
	{
		if (!lists.TryGetPropertyValue(id + "/insights", out JsonNode? rows))
		{
			return Error(404, $"Unknown ad account {id}", "GraphMethodException", 100);
		}
		objects[newId] = new JsonObject { ["id"] = newId, ["async_status"] = "Job Running", ["async_percent_completion"] = 0 };
		lists[newId + "/insights"] = rows!.DeepClone();
		return Results.Json(new { report_run_id = newId });
	}
	IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
	JsonObject created = new JsonObject { ["id"] = newId, ["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000") };
	foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in form)
	{
		created[field.Key] = field.Value.ToString();
	}
	foreach (IFormFile file in form.Files)
	{
		created[file.Name] = new JsonObject { ["name"] = file.FileName, ["size"] = file.Length };
	}
	if (!lists.ContainsKey(id + "/" + edge))
	{
		lists[id + "/" + edge] = new JsonArray();
	}
	lists[id + "/" + edge]!.AsArray().Add(created);
	objects[newId] = created;
	return Results.Json(new { id = newId });
});

app.Run();
