// Game server stand-in: the host, started by Program.Main (http://localhost:8080 or --urls) or in-process by tests.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServerStandIn
{
	public static class GameServerHost
	{
		public const string DefaultUrl = "http://localhost:8080";

		/// <summary>Starts a server with its own empty state on url (e.g. http://127.0.0.1:5099) and returns it running.</summary>
		public static WebApplication Start(string url)
		{
			WebApplication app = Build(new string[0], url);
			app.Start();
			return app;
		}

		/// <summary>url null: --urls (or ASPNETCORE_URLS) when given, else DefaultUrl.</summary>
		public static WebApplication Build(string[] args, string url)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions {
				Args = args, ApplicationName = typeof(GameServerHost).Assembly.GetName().Name });
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			if (url != null || string.IsNullOrEmpty(builder.Configuration["urls"]))
				builder.WebHost.UseUrls(url ?? DefaultUrl);
			WebApplication app = builder.Build();
			new Server().Map(app);
			return app;
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			WebApplication app = GameServerHost.Build(args, null);
			app.Start();
			Console.WriteLine("Game server stand-in listening on " + string.Join(" ", app.Urls) + " (routes under /api/)");
			app.WaitForShutdown();
		}
	}
}
