// Stand-in for the game engine's web requests: file:// reads the file, http(s) goes through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
/// <summary>Form fields and files, sent as multipart/form-data.</summary>
public class WWWForm {
	internal readonly MultipartFormDataContent content = new MultipartFormDataContent();
	public void AddField(string fieldName, string value) { content.Add(new StringContent(value ?? ""), fieldName); }
	public void AddBinaryData(string fieldName, byte[] contents) {
		var part = new ByteArrayContent(contents);
		part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
		content.Add(part, fieldName, fieldName + ".dat");
	}
	public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = content.Headers.ContentType.ToString() };
}
}

namespace UnityEngine.Networking {
public class DownloadHandler {
	public byte[] data { get; internal set; }
}
public sealed class DownloadHandlerBuffer : DownloadHandler { }

public class UnityWebRequestAsyncOperation : AsyncOperation {
	public UnityWebRequest webRequest { get; internal set; }
	public override bool isDone => webRequest.isDone;
}

/// <summary>A request run on a Task; isDone polls it.</summary>
public class UnityWebRequest : IDisposable {
	static readonly HttpClient client = new HttpClient();
	public string url { get; set; }
	public string method { get; set; }
	public DownloadHandler downloadHandler { get; set; }
	public long responseCode { get; private set; }
	public string error { get; private set; }
	HttpContent body;
	readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
	Dictionary<string, string> responseHeaders;
	Task task;
	bool networkError;

	public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
	public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
	public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");
	public static UnityWebRequest Put(string uri, byte[] bodyData) =>
		new UnityWebRequest(uri, "PUT") { body = new ByteArrayContent(bodyData), downloadHandler = new DownloadHandlerBuffer() };
	public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));
	public static UnityWebRequest Post(string uri, WWWForm formData) =>
		new UnityWebRequest(uri, "POST") { body = formData.content, downloadHandler = new DownloadHandlerBuffer() };

	public bool isDone => task != null && task.IsCompleted;
	public bool isNetworkError => isDone && networkError;
	public bool isHttpError => isDone && !networkError && responseCode >= 400;

	public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
	public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

	public UnityWebRequestAsyncOperation SendWebRequest() {
		if (url.StartsWith("file://")) {
			task = Task.CompletedTask;
			try {
				SetData(File.ReadAllBytes(new Uri(url).LocalPath));
				responseCode = 200;
				responseHeaders = new Dictionary<string, string>();
			} catch (Exception e) {
				networkError = true;
				error = "Cannot connect to destination host";
				responseCode = 0;
				Debug.Log(e.Message);
			}
		} else {
			// The HTTP send runs on a thread-pool task, so responseCode, error, response headers
			// and data are written from that task. Read them only after isDone is true.
			task = Task.Run(Send);
		}
		return new UnityWebRequestAsyncOperation { webRequest = this };
	}
	void SetData(byte[] d) { if (downloadHandler != null) downloadHandler.data = d; }

	async Task Send() {
		try {
			var req = new HttpRequestMessage(new HttpMethod(method), url) { Content = body };
			foreach (var h in requestHeaders) {
				if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) {
					req.Content ??= new ByteArrayContent(new byte[0]);
					req.Content.Headers.Remove(h.Key);
					req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			using var resp = await client.SendAsync(req);
			var bytes = await resp.Content.ReadAsByteArrayAsync();
			var headers = new Dictionary<string, string>();
			foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
			foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
			responseHeaders = headers;
			responseCode = (long)resp.StatusCode;
			if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
			SetData(bytes);
		} catch (Exception e) {
			networkError = true;
			error = e.InnerException?.Message ?? e.Message;
		}
	}

	/// <summary>
	/// Does nothing here. The request holds nothing to release beyond its task, and the HttpClient
	/// is shared by every request.
	/// </summary>
	public void Dispose() { }
}
}
