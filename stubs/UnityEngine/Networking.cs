// Stand-in for UnityEngine's web requests (UnityWebRequest, WWW, WWWForm): real HTTP through System.Net.Http to loopback hosts only; other hosts fail as unreachable. Completion is taken in between frames.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	/// <summary>
	/// Each request builds an HttpRequestMessage and hands it to the shared Start, which yields a
	/// response task and a body task, then registers itself in EngineLoop.s_requests. Poll returns
	/// false until the body task has finished, then sets error from the status code or the failure,
	/// copies the bytes and marks the request done. Dispose cancels the token and unregisters.
	/// </summary>
	public class DownloadHandler
	{
		internal byte[] m_data;

		public byte[] data { get { return m_data; } }
		public string text { get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); } }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable, EngineLoop.IRequest
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		CancellationTokenSource m_cancel;
		Task<HttpResponseMessage> m_response;
		Task<byte[]> m_body;
		Task m_task;
		UnityWebRequestAsyncOperation m_op;

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		/// <summary>
		/// Stays 0 until done and then is 1, where Unity reports the fraction received so far.
		/// </summary>
		public float downloadProgress { get { return isDone ? 1f : 0f; } }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

		public AsyncOperation Send() { return SendWebRequest(); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			// A second send returns the first operation, where Unity throws
			// InvalidOperationException.
			if (m_op != null)
			{
				return m_op;
			}
			m_op = new UnityWebRequestAsyncOperation { webRequest = this };
			m_cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			m_task = Start(new HttpRequestMessage(new HttpMethod(method), url), m_cancel.Token, out m_response, out m_body);
			EngineLoop.s_requests.Add(this);
			return m_op;
		}

		// Loopback only: any other host answers as unreachable without a request.
		internal static Task Start(HttpRequestMessage request, CancellationToken cancel, out Task<HttpResponseMessage> response, out Task<byte[]> body)
		{
			Uri uri = request.RequestUri;
			IPAddress ip;
			if (!uri.IsAbsoluteUri || !(uri.IsLoopback || (IPAddress.TryParse(uri.Host.Trim('[', ']'), out ip) && IPAddress.IsLoopback(ip))))
			{
				response = Task.FromException<HttpResponseMessage>(new HttpRequestException("Cannot resolve destination host"));
			}
			else
			{
				response = s_client.SendAsync(request, cancel);
			}
			// completes in every case: cancelled when the response failed
			body = response.ContinueWith(t => t.Result.Content.ReadAsByteArrayAsync(cancel), TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap();
			return body;
		}

		internal static string Describe(Exception e)
		{
			Exception inner = e is AggregateException a ? a.InnerException ?? e : e;
			return inner is TaskCanceledException || inner is OperationCanceledException ? "Request timeout" : inner.Message;
		}

		Task EngineLoop.IRequest.Task { get { return m_task; } }

		bool EngineLoop.IRequest.Poll()
		{
			if (!m_task.IsCompleted)
			{
				return false;
			}
			if (m_response.IsCompletedSuccessfully)
			{
				if (!m_response.Result.IsSuccessStatusCode)
				{
					error = "HTTP/1.1 " + (int)m_response.Result.StatusCode + " " + m_response.Result.ReasonPhrase;
				}
			}
			if (m_body.IsCompletedSuccessfully)
			{
				if (downloadHandler != null)
				{
					downloadHandler.m_data = m_body.Result;
				}
			}
			else if (error == null)
			{
				error = Describe(m_body.Exception ?? m_response.Exception ?? (Exception)new OperationCanceledException());
			}
			isDone = true;
			m_op.m_progress = 1f;
			m_op.m_done = true;
			return true;
		}

		public void Dispose()
		{
			m_cancel?.Cancel();
			EngineLoop.s_requests.Remove(this);
		}
	}
}

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly MultipartFormDataContent m_content = new MultipartFormDataContent();

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			m_content.Add(new ByteArrayContent(contents), fieldName, fileName ?? fieldName);
		}
	}

	// Starts at once; a yield instruction that waits until done.
	public class WWW : CustomYieldInstruction, IDisposable, EngineLoop.IRequest
	{
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		readonly Task<System.Net.Http.HttpResponseMessage> m_response;
		readonly Task<byte[]> m_body;
		readonly Task m_task;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(form == null ? System.Net.Http.HttpMethod.Get : System.Net.Http.HttpMethod.Post, url);
			if (form != null)
			{
				request.Content = form.m_content;
			}
			m_task = Networking.UnityWebRequest.Start(request, m_cancel.Token, out m_response, out m_body);
			EngineLoop.s_requests.Add(this);
		}

		public string url { get; private set; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public override bool keepWaiting { get { return !isDone; } }

		Task EngineLoop.IRequest.Task { get { return m_task; } }

		bool EngineLoop.IRequest.Poll()
		{
			if (!m_task.IsCompleted)
			{
				return false;
			}
			if (m_response.IsCompletedSuccessfully && !m_response.Result.IsSuccessStatusCode)
			{
				error = (int)m_response.Result.StatusCode + " " + m_response.Result.ReasonPhrase;
			}
			if (m_body.IsCompletedSuccessfully)
			{
				bytes = m_body.Result;
			}
			else if (error == null)
			{
				error = Networking.UnityWebRequest.Describe(m_body.Exception ?? m_response.Exception ?? (Exception)new OperationCanceledException());
			}
			isDone = true;
			return true;
		}

		public void Dispose()
		{
			m_cancel.Cancel();
			EngineLoop.s_requests.Remove(this);
		}
	}
}
