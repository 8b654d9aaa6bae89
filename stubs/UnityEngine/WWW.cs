// Stand-in for the Unity engine's WWW (UnityEngine): a real HTTP GET, done as the frames run. The
// setting GAMES_HOSTS ("host=127.0.0.1:port;host2=...") points the hosts that the game names at this
// machine; a host it does not name is asked as it is.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> task;
		string failure;

		public WWW(string url)
		{
			this.url = url;
			task = Fetch(Redirect(url));
		}

		internal static string Redirect(string url)
		{
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return url;
			string hosts = Environment.GetEnvironmentVariable("GAMES_HOSTS") ?? "";
			foreach (string pair in hosts.Split(';').Where(p => p.Contains("=")))
			{
				string[] kv = pair.Split(new[] { '=' }, 2);
				if (kv[0].Trim() == u.Host) return u.Scheme + "://" + kv[1].Trim() + u.PathAndQuery;
			}
			return url;
		}

		async Task<string> Fetch(string target)
		{
			try
			{
				HttpResponseMessage r = await client.GetAsync(target).ConfigureAwait(false);
				string body = await r.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
				return body;
			}
			catch (Exception e) { failure = e.GetBaseException().Message; return ""; }
		}

		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		/// <summary>Null when the request succeeded; waits for the answer if it has not come yet.</summary>
		public string error { get { task.Wait(); return failure; } }
		public string text { get { return task.Result; } }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
		public float progress { get { return isDone ? 1 : 0; } }
		public void Dispose() { }
	}
}
