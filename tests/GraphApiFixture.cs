/*
 * Test fixture that picks a free port and launches the stub server as a separate dotnet process.
 * It polls the server until it answers, then gives tests a connection string and a raw GET helper.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace SocialInsights.Tests
{
	// Starts the Graph API stand-in on a free 127.0.0.1 port, with pages of two items, and stops it.
	public class GraphApiFixture : IDisposable
	{
		private readonly Process server;
		private readonly HttpClient client = new HttpClient();

		public GraphApiFixture()
		{
			// Binding to port 0 lets the system pick a free port, which is released just before
			// the server claims it.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			string root = AppContext.BaseDirectory;
			// Walks up from the test output folder to the folder holding stubs. Because of
			// --no-build, the server must already be built.
			while (!Directory.Exists(Path.Combine(root, "stubs")))
			{
				root = Path.GetDirectoryName(root);
			}
			this.server = Process.Start("dotnet", $"run --no-build --project {Path.Combine(root, "stubs", "GraphApi")} -- --urls {url} --AccessToken test-token --PageSize 2 --Logging:LogLevel:Default=Warning");
			this.client.BaseAddress = new Uri(url + "/v1/");
			this.client.DefaultRequestHeaders.Add("Authorization", "Bearer test-token");
			this.ConnectionString = $"BaseURL={url}/v1;AccessToken=test-token";
			for (int attempt = 0; ; attempt++)
			{
				try
				{
					this.Get("me/feed");
					return;
				}
				catch (HttpRequestException) when (attempt < 60)
				{
					Thread.Sleep(500);
				}
				catch
				{
					this.Dispose();
					throw;
				}
			}
		}

		public string ConnectionString { get; }

		public string Get(string path) => this.client.GetStringAsync(path).GetAwaiter().GetResult();

		/// <summary>
		/// Kill(true) also ends the process tree, which includes the server that dotnet run starts
		/// as a child.
		/// </summary>
		public void Dispose() => this.server.Kill(true);
	}
}
