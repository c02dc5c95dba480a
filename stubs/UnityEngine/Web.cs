// Stand-in for Unity's WWW and WWWForm (engine); real HTTP to this machine only, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { files.Add(new KeyValuePair<string, byte[]>(fieldName, contents)); }

		internal HttpContent Content()
		{
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			MultipartFormDataContent m = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in fields) m.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
			foreach (KeyValuePair<string, byte[]> f in files) {
				ByteArrayContent b = new ByteArrayContent(f.Value);
				b.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
				m.Add(b, f.Key, f.Key + ".dat");
			}
			return m;
		}
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		byte[] _bytes = new byte[0];
		string _error;

		public bool isDone { get { return done; } }
		public string error { get { return done ? _error : null; } }
		public byte[] bytes { get { return done ? _bytes : new byte[0]; } }
		public string text { get { return done ? new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF') : ""; } }
		public float uploadProgress { get; private set; }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) {
				Finish(null, "Malformed URL: " + url);
				return;
			}
			IPAddress ip;
			// Only loopback hosts are fetched, and any other host finishes at once with a resolve
			// error, unlike Unity, which sends the request over the network.
			if (!uri.IsLoopback && !(IPAddress.TryParse(uri.Host, out ip) && IPAddress.IsLoopback(ip))) {
				Finish(null, "Could not resolve host: " + uri.Host);
				return;
			}
			HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (form != null) request.Content = form.Content();
			Interlocked.Increment(ref Engine.requests);
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try {
				using (HttpResponseMessage response = await client.SendAsync(request)) {
					// Upload progress jumps from 0 to 1 only once the response has arrived, unlike
					// Unity, which reports it while the body is sent.
					uploadProgress = 1f;
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					int code = (int)response.StatusCode;
					Finish(body, code >= 200 && code < 300 ? null : code + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e) {
				Finish(null, e is TaskCanceledException ? "Request timeout" : e.Message);
			}
			finally {
				Interlocked.Decrement(ref Engine.requests);
			}
		}

		void Finish(byte[] body, string err)
		{
			_bytes = body ?? new byte[0];
			_error = err;
			done = true;
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}
}
