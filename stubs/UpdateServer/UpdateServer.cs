// Stands in for the game's update server (DynamicUpdater's metaInfo.txt and packed config.ab): serves a folder's files over HTTP on 127.0.0.1, GET only, 404 for missing files.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace UpdateServer
{
	public sealed class FolderServer : IDisposable
	{
		readonly HttpListener m_listener = new HttpListener();
		readonly string m_folder;
		readonly string m_path;

		// address: where the files answer, e.g. http://127.0.0.1:47811/live/android (loopback only).
		public FolderServer(string folder, string address)
		{
			Uri uri = new Uri(address.TrimEnd('/') + "/");
			if (!uri.IsLoopback)
			{
				throw new ArgumentException("The update server stand-in serves on 127.0.0.1 only.", nameof(address));
			}
			m_folder = Path.GetFullPath(folder);
			m_path = uri.AbsolutePath;
			m_listener.Prefixes.Add(uri.ToString());
			m_listener.Start();
			Task.Run(Loop);
		}

		async Task Loop()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await m_listener.GetContextAsync(); }
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
				try { Serve(context); }
				catch (Exception e) when (e is HttpListenerException || e is IOException) { }
			}
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			string file = Path.GetFullPath(Path.Combine(m_folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring(m_path.Length))));
			if (context.Request.HttpMethod != "GET")
			{
				response.StatusCode = 405;
			}
			else if (!file.StartsWith(m_folder + Path.DirectorySeparatorChar) || !File.Exists(file))
			{
				response.StatusCode = 404;
			}
			else
			{
				byte[] bytes = File.ReadAllBytes(file);
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			response.Close();
		}

		public void Dispose()
		{
			m_listener.Close();
		}
	}
}
