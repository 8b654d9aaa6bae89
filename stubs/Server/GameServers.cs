// Stand-in for the survey and app-version servers, which are the maker's and can't be had: one local
// HTTP server that answers what SurveyManager, SurveyData and AppVersion request, from the data file
// servers.txt beside it. Start it with `dotnet run --project stubs/Server -- PORT` (8080 by default)
// and point the program's hosts at it with GAMES_HOSTS (see README).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class GameServers
{
	class Survey { public string id, gameName, questions; }

	readonly List<Survey> surveys = new List<Survey>();
	readonly Dictionary<string, string> versions = new Dictionary<string, string>();

	public GameServers(string dataFile)
	{
		foreach (string line in File.ReadAllLines(dataFile).Where(l => l.Length > 0 && !l.StartsWith("#")))
		{
			string[] f = line.Split('\t');
			if (f[0] == "survey") surveys.Add(new Survey { id = f[1], gameName = f[2], questions = f[3] });
			if (f[0] == "version") versions[f[1] + "/" + f[2]] = f[3];
		}
	}

	/// <summary>The answer to one request, or null for a path that neither server has.</summary>
	public string Answer(string path, NameValueCollection query)
	{
		switch (path)
		{
		case "/survey/surveyGetSurveyList.php":
			string[] ids = surveys.Where(s => s.gameName == query["GameName"]).Select(s => s.id).ToArray();
			return ids.Length == 0 ? "-1" : string.Join(",", ids);
		case "/survey/surveyGetSurvey.php":
			return surveys.Where(s => s.id == query["SurveyID"]).Select(s => s.questions).FirstOrDefault() ?? "";
		case "/appversion/appversion.php":
			string version;
			return versions.TryGetValue(query["gamename"] + "/" + query["platform"], out version) ? version : "0";
		}
		return null;
	}

	/// <summary>Serves on 127.0.0.1 at the port until the listener is stopped.</summary>
	public HttpListener Start(int port)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); } catch (Exception) { return; }
				string answer = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
				Console.WriteLine("[Server] " + context.Request.Url.PathAndQuery + " -> " + (answer ?? "404"));
				context.Response.StatusCode = answer == null ? 404 : 200;
				byte[] body = Encoding.UTF8.GetBytes(answer ?? "not found");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		new GameServers(Path.Combine(AppContext.BaseDirectory, "servers.txt")).Start(port);
		Console.WriteLine("[Server] serving the survey and app-version requests on 127.0.0.1:" + port);
		Thread.Sleep(Timeout.Infinite);
	}
}
