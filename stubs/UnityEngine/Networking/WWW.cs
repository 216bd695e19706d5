// Stand-in for Unity's UnityEngine.WWW: a real HTTP request (GET, or POST with a form or bytes) made
// on a background task; file:// addresses are read from disk. A coroutine that yields it waits until
// it is done. An address whose file names a bundle that the host registered (Host.RegisterBundleAsset)
// is done at once, without a request, with that bundle; any other assetBundle is null and says so.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _client = new HttpClient();

		readonly string _url;
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _isDone;
		byte[] _bytes;
		string _error;
		long _bytesDownloaded;
		long _length = -1;
		volatile bool _sent;
		AssetBundle _bundle;

		public WWW(string url) : this(url, (byte[])null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data)
		{
		}

		public WWW(string url, byte[] postData)
		{
			_url = url;
			_bundle = AssetBundle.ForFile(url);
			if (_bundle != null)
			{
				// The file's bytes: its bundle's name.
				_bytes = System.Text.Encoding.UTF8.GetBytes(_bundle.name);
				_isDone = true;
				return;
			}
			Task.Run(() => Fetch(postData));
		}

		WWW(string url, string error)
		{
			_url = url;
			_error = error;
			_isDone = true;
		}

		public bool isDone
		{
			get { return _isDone; }
		}

		public override bool keepWaiting
		{
			get { return !_isDone; }
		}

		public string error
		{
			get { return _isDone ? _error : null; }
		}

		public byte[] bytes
		{
			get { return _isDone ? _bytes : null; }
		}

		public string text
		{
			get { return _isDone && _bytes != null ? System.Text.Encoding.UTF8.GetString(_bytes) : ""; }
		}

		public int bytesDownloaded
		{
			get { return (int)Interlocked.Read(ref _bytesDownloaded); }
		}

		// The share of the body received so far; 0 while its length is not known.
		public float progress
		{
			get
			{
				if (_isDone)
				{
					return 1f;
				}
				long length = Interlocked.Read(ref _length);
				return length > 0 ? Mathf.Clamp01((float)bytesDownloaded / length) : 0f;
			}
		}

		// The share of the request body sent: 1 once the server has answered (or at the end).
		public float uploadProgress
		{
			get { return _isDone || _sent ? 1f : 0f; }
		}

		// The image's size is read from its header; its pixels are not decoded.
		public Texture2D texture
		{
			get
			{
				var texture = new Texture2D(2, 2);
				LoadImageIntoTexture(texture);
				return texture;
			}
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
			texture.LoadImage(bytes);
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_bundle == null)
				{
					Debug.LogWarning("WWW.assetBundle: no asset bundle is registered for " + _url);
				}
				return _bundle;
			}
		}

		public void Dispose()
		{
			_cancel.Cancel();
		}

		public static string EscapeURL(string s)
		{
			return System.Net.WebUtility.UrlEncode(s);
		}

		// A registered bundle is had at once; any other request ends at once with an error that says so.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return AssetBundle.ForFile(url) != null ? new WWW(url) : new WWW(url, "no asset bundle is registered for " + url);
		}

		async Task Fetch(byte[] postData)
		{
			try
			{
				var uri = new Uri(_url);
				if (uri.IsFile)
				{
					_bytes = File.ReadAllBytes(uri.LocalPath);
					Interlocked.Exchange(ref _bytesDownloaded, _bytes.Length);
					return;
				}

				var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				using (var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
				{
					_sent = true;
					Interlocked.Exchange(ref _length, response.Content.Headers.ContentLength ?? -1);
					var body = new MemoryStream();
					using (var stream = await response.Content.ReadAsStreamAsync(_cancel.Token))
					{
						var buffer = new byte[16384];
						int read;
						while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
						{
							body.Write(buffer, 0, read);
							Interlocked.Add(ref _bytesDownloaded, read);
						}
					}
					_bytes = body.ToArray();
					if (!response.IsSuccessStatusCode)
					{
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				_error = e is OperationCanceledException ? "Request aborted" : e.Message;
			}
			finally
			{
				_isDone = true;
			}
		}
	}

	// Stand-in for Unity's UnityEngine.WWWForm: fields sent url-encoded, as Unity sends a form without files.
	public class WWWForm
	{
		readonly System.Text.StringBuilder _body = new System.Text.StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (_body.Length > 0)
			{
				_body.Append('&');
			}
			_body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public byte[] data
		{
			get { return System.Text.Encoding.UTF8.GetBytes(_body.ToString()); }
		}
	}
}
