// Stand-in for the Unity engine: WWW and WWWForm, real HTTP through HttpClient (env GAME_SERVER redirects requests).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// The request starts in the constructor; a coroutine yielding a WWW waits until isDone.
	// On success error is null; on failure error says why and text is "".
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

		static int pending;
		// True while a request is on its way: the host waits for its answer before the next frame.
		public static bool AnyPending { get { return pending > 0; } }

		volatile bool done;
		string _text = "", _error;
		Texture2D _texture;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			System.Threading.Interlocked.Increment(ref pending);
			Task.Run(() => Fetch(url, form));
		}

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await client.GetAsync(Redirect(url))
					: await client.PostAsync(Redirect(url), new FormUrlEncodedContent(form.fields));
				byte[] body = await response.Content.ReadAsByteArrayAsync();
				if (response.IsSuccessStatusCode)
					_text = System.Text.Encoding.UTF8.GetString(body);
				else _error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			done = true;
			System.Threading.Interlocked.Decrement(ref pending);
		}

		// GAME_SERVER=http://127.0.0.1:PORT replaces scheme, host and port, keeping path and query.
		static string Redirect(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server)) return url;
			return server.TrimEnd('/') + new Uri(url).PathAndQuery;
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? _error : null; } }
		public string text { get { return done ? _text : ""; } }

		// A blank texture once the download succeeded.
		public Texture2D texture
		{
			get
			{
				if (!done || _error != null) return null;
				if (_texture == null) _texture = new Texture2D(128, 128);
				return _texture;
			}
		}

		public void Dispose() { }
	}
}
