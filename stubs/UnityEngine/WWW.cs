// Stand-in for the Unity engine (not rebuilt): WWW and WWWForm over System.Net.Http (and file:// reads), run in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's WWW, this stub has no Dispose, no response headers and no texture accessor.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient s_client = new HttpClient();
		/// <summary>
		/// Counts requests still running; Unity's WWW has no such counter.
		/// </summary>
		internal static int s_pending;
		volatile bool m_done;
		volatile float m_progress;
		string m_error;
		byte[] m_bytes = new byte[0];

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			System.Threading.Interlocked.Increment(ref s_pending);
			Task.Run(() => Run(url, form));
		}

		public bool isDone => m_done;
		public float progress => m_done ? 1f : m_progress;
		public string error => m_done ? m_error : null;
		public byte[] bytes => m_done ? m_bytes : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);

		async Task Run(string url, WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					m_bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
				else
				{
					using var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (form != null) request.Content = form.Content();
					using HttpResponseMessage response = await s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
					long? length = response.Content.Headers.ContentLength;
					using Stream stream = await response.Content.ReadAsStreamAsync();
					var data = new MemoryStream();
					var buffer = new byte[16384];
					int n;
					while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
					{
						data.Write(buffer, 0, n);
						if (length > 0) m_progress = Math.Min(0.99f, (float)data.Length / length.Value);
					}
					m_bytes = data.ToArray();
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
			m_done = true;
			System.Threading.Interlocked.Decrement(ref s_pending);
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		readonly List<(string field, byte[] data, string file, string mime)> m_files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
			=> m_files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

		internal HttpContent Content()
		{
			if (m_files.Count == 0) return new FormUrlEncodedContent(m_fields);
			var content = new MultipartFormDataContent();
			foreach (var f in m_fields)
			{
				var field = new StringContent(f.Value, Encoding.UTF8);
				field.Headers.ContentType = null;
				content.Add(field, Quote(f.Key));
			}
			foreach (var f in m_files)
			{
				var part = new ByteArrayContent(f.data);
				part.Headers.ContentType = MediaTypeHeaderValue.Parse(f.mime);
				part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = Quote(f.field), FileName = Quote(f.file) };
				content.Add(part);
			}
			return content;
		}

		static string Quote(string s) => "\"" + s + "\"";
	}
}
