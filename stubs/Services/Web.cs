// Stand-in for Unity's WWW and WWWForm, and for the network: a loopback HTTP server made the
// process's proxy, answering any address with 200 and serving the VK API replacement. https goes
// as http to it; no request leaves the machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine {

	public class WWWForm {
		internal readonly List<(string name, string value, byte[] data, string file, string mime)> fields = new List<(string, string, byte[], string, string)> ();

		public void AddField (string fieldName, string value) {
			fields.Add ((fieldName, value, null, null, null));
		}

		public void AddBinaryData (string fieldName, byte[] contents, string fileName = null, string mimeType = null) {
			fields.Add ((fieldName, null, contents, fileName ?? fieldName, mimeType ?? "application/octet-stream"));
		}
	}

	/// <summary>Done when made: the request is sent at once to the network stand-in.</summary>
	public class WWW : IDisposable {
		public string error;
		public byte[] bytes = new byte[0];
		public bool isDone = true;

		public WWW (string url) : this (url, null) {
		}

		public WWW (string url, WWWForm form) {
			// https becomes http so the loopback proxy can read the request; Unity's WWW keeps the
			// scheme and speaks TLS.
			url = url.StartsWith ("https://") ? "http://" + url.Substring (8) : url;
			try {
				var request = new HttpRequestMessage (form == null ? System.Net.Http.HttpMethod.Get : System.Net.Http.HttpMethod.Post, url);
				if (form != null) {
					var content = new MultipartFormDataContent ();
					foreach (var f in form.fields) {
						if (f.data != null) {
							var part = new ByteArrayContent (f.data);
							part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue (f.mime);
							content.Add (part, f.name, f.file);
						} else {
							content.Add (new StringContent (f.value), f.name);
						}
					}
					request.Content = content;
				}
				// The request is sent and read synchronously, so bytes and error are set before
				// the constructor returns; Unity's WWW fills them in over later frames.
				HttpResponseMessage response = Network.client.Send (request);
				bytes = response.Content.ReadAsByteArrayAsync ().Result;
				if (!response.IsSuccessStatusCode) {
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}

		public string text { get { return Encoding.UTF8.GetString (bytes); } }

		public Texture2D texture { get { return Texture2D.fromPNG (bytes); } }

		public static string EscapeURL (string s) {
			return WebUtility.UrlEncode (s);
		}

		/// <summary>
		/// Does nothing, unlike Unity, where Dispose aborts a download still running.
		/// </summary>
		public void Dispose () {
		}
	}

	internal static class Network {
		static TcpListener listener;
		internal static HttpClient client;

		/// <summary>Starts the loopback server and makes it the proxy; offline, the proxy is a closed port.</summary>
		internal static void start (bool offline) {
			if (!offline && listener == null) {
				listener = new TcpListener (IPAddress.Loopback, 0);
				listener.Start ();
				new Thread (accept) { IsBackground = true }.Start ();
			}
			int port = offline ? 9 : ((IPEndPoint)listener.LocalEndpoint).Port;
			var proxy = new WebProxy ("http://127.0.0.1:" + port);
			WebRequest.DefaultWebProxy = proxy;
			HttpClient.DefaultProxy = proxy;
			client = new HttpClient (new HttpClientHandler { Proxy = proxy, UseProxy = true });
		}

		static void accept () {
			while (true) {
				TcpClient c = listener.AcceptTcpClient ();
				ThreadPool.QueueUserWorkItem (_ => serve (c));
			}
		}

		static void serve (TcpClient c) {
			using (c) {
				NetworkStream stream = c.GetStream ();
				var head = new MemoryStream ();
				while (!head.ToArray ().Skip (Math.Max (0, (int)head.Length - 4)).SequenceEqual (new byte[] { 13, 10, 13, 10 })) {
					int b = stream.ReadByte ();
					if (b < 0) {
						return;
					}
					head.WriteByte ((byte)b);
				}
				string[] lines = Encoding.ASCII.GetString (head.ToArray ()).Split (new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				var headers = lines.Skip (1).Where (l => l.Contains (":")).ToDictionary (l => l.Split (':') [0].Trim ().ToLowerInvariant (), l => l.Substring (l.IndexOf (':') + 1).Trim ());
				byte[] body = new byte[headers.ContainsKey ("content-length") ? int.Parse (headers ["content-length"]) : 0];
				for (int read = 0; read < body.Length;) {
					read += stream.Read (body, read, body.Length - read);
				}
				var uri = new Uri (lines [0].Split (' ') [1]);
				int status = 200;
				byte[] answer = uri.Host == VkApi.host ? VkApi.handle (uri, headers.ContainsKey ("content-type") ? headers ["content-type"] : null, body, out status)
					: uri.AbsolutePath.EndsWith (".png") ? new Texture2D (64, 64).EncodeToPNG () : Encoding.ASCII.GetBytes ("OK");
				byte[] response = Encoding.ASCII.GetBytes ("HTTP/1.1 " + status + (status == 200 ? " OK" : " Unauthorized") + "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write (response, 0, response.Length);
				stream.Write (answer, 0, answer.Length);
			}
		}
	}

	/// <summary>
	/// Stand-in for VK's web API: checks the token the native login handed out, keeps uploaded
	/// photos and wall posts and gives out their ids.
	/// </summary>
	internal static class VkApi {
		internal const string host = "api.vk.com";
		internal const string userId = "100001";
		static readonly HashSet<string> tokens = new HashSet<string> ();
		internal static readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]> ();
		internal static readonly List<string> savedPhotos = new List<string> ();
		internal static readonly List<Dictionary<string, string>> posts = new List<Dictionary<string, string>> ();

		internal static string login () {
			lock (tokens) {
				string token = Guid.NewGuid ().ToString ("N");
				tokens.Add (token);
				return token;
			}
		}

		internal static void reset () {
			logout ();
			uploads.Clear ();
			savedPhotos.Clear ();
			posts.Clear ();
		}

		internal static void logout () {
			lock (tokens) {
				tokens.Clear ();
			}
		}

		internal static byte[] handle (Uri uri, string contentType, byte[] body, out int status) {
			var query = System.Web.HttpUtility.ParseQueryString (uri.Query);
			lock (tokens) {
				status = 200;
				string method = uri.AbsolutePath;
				if (method == "/upload") {
					if (!tokens.Contains (query ["token"] ?? string.Empty) || body.Length == 0) {
						status = 401;
						return Encoding.ASCII.GetBytes ("{\"error\":\"upload refused\"}");
					}
					string photo = "photo" + (uploads.Count + 1);
					uploads [photo] = body;
					return json ("{\"server\":1,\"photo\":\"[{\\\"photo\\\":\\\"" + photo + "\\\"}]\",\"hash\":\"h" + photo + "\"}");
				}
				if (!tokens.Contains (query ["access_token"] ?? string.Empty)) {
					status = 401;
					return json ("{\"error\":{\"error_code\":5,\"error_msg\":\"User authorization failed\"}}");
				}
				if (method == "/method/photos.getWallUploadServer") {
					return json ("{\"response\":{\"upload_url\":\"https:\\/\\/" + host + "\\/upload?token=" + query ["access_token"] + "\"}}");
				}
				if (method == "/method/photos.saveWallPhoto") {
					string photo = (query ["photo"] ?? string.Empty).Split ('"').FirstOrDefault (p => uploads.ContainsKey (p));
					if (photo == null || query ["hash"] != "h" + photo) {
						status = 401;
						return json ("{\"error\":{\"error_code\":100,\"error_msg\":\"photo or hash wrong\"}}");
					}
					savedPhotos.Add (photo);
					return json ("{\"response\":[{\"id\":" + (456000 + savedPhotos.Count) + ",\"owner_id\":" + userId + "}]}");
				}
				if (method == "/method/wall.post") {
					posts.Add (new Dictionary<string, string> { { "message", query ["message"] }, { "attachments", query ["attachments"] ?? query ["attachment"] } });
					return json ("{\"response\":{\"post_id\":" + posts.Count + "}}");
				}
				status = 401;
				return json ("{\"error\":{\"error_code\":3,\"error_msg\":\"Unknown method\"}}");
			}
		}

		static byte[] json (string s) {
			return Encoding.UTF8.GetBytes (s);
		}
	}
}
