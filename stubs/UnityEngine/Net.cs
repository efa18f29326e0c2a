// Stand-in for the Unity engine: WWW and WWWForm over real HTTP. Every request goes to the address of
// the setting GAME_SERVER (default http://127.0.0.1:5080) with the path and query the code gives.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<(string name, string value)> fields = new List<(string, string)>();
		internal readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
		public void AddField(string fieldName, string value) { fields.Add((fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			files.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
		}

		internal HttpContent Content()
		{
			var content = new MultipartFormDataContent();
			foreach (var f in fields) content.Add(new StringContent(f.value), f.name);
			foreach (var f in files)
			{
				var part = new ByteArrayContent(f.data);
				part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mime);
				content.Add(part, f.name, f.file);
			}
			return content;
		}
	}

	public class WWW
	{
		internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		volatile bool done;
		byte[] _bytes = new byte[0];
		string _error;

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public string error { get { return done ? _error : null; } }
		public byte[] bytes { get { return _bytes; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
		public string data { get { return text; } }
		/// <summary>
		/// Each call makes a new blank 8×8 texture named after the address, whatever bytes came
		/// back. Unity decodes the downloaded PNG or JPG.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(8, 8) { name = url }; } }
		public AudioClip audioClip { get { return GetAudioClip(true, false); } }
		public AudioClip GetAudioClip(bool threeD, bool stream = false, AudioType audioType = AudioType.UNKNOWN)
		{
			// audioType is ignored and only WAV bytes decode. Other data, such as MPEG, gives a
			// clip that is not ready to play.
			return AudioClip.FromWav(_bytes, url);
		}

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Engine.Track(Send(form == null ? new HttpRequestMessage(HttpMethod.Get, Target(url)) : new HttpRequestMessage(HttpMethod.Post, Target(url)) { Content = form.Content() }));
		}

		// The code's address with its scheme and host replaced by the setting GAME_SERVER.
		internal static string Target(string url)
		{
			string server = Settings.Get("GAME_SERVER", "http://127.0.0.1:5080").TrimEnd('/');
			if (!url.StartsWith("http://") && !url.StartsWith("https://") || !Uri.TryCreate(url, UriKind.Absolute, out Uri u))
				return server + "/" + url.TrimStart('/');
			return server + u.PathAndQuery;
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception ex) { _error = ex.Message; }
			done = true;
		}
	}
}
