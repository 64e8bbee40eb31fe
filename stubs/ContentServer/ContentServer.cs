// Stand-in for the content server (CDN and content host): an HttpListener on 127.0.0.1 serving the
// files of a data folder by URL path, 404 for anything else. A missing file "X" is served from
// "X.tmpl" with its "@..." string tokens filled at serve time (paths relative to the template):
//   "@bundle:F" -> {"path":<template folder name>,"fileSize","fileCrc","bundleCrc"} of file F,
//   "@crc:F"    -> CRC-32 of file F,
//   "@days:N"   -> now minus N days, in milliseconds since the epoch.
// Each request is logged to Requests and the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace StandIn
{
	public static class ContentServer
	{
		static readonly string[] Hosts = { "cdn.example", "stage.example", "content.example" };

		static readonly object Lock = new object();
		static readonly List<string> RequestLog = new List<string>();
		static HttpListener _listener;
		static string _dataDir;

		public static int Port { get; private set; }

		// Paths (with query) of the requests seen since Start, in order.
		public static List<string> Requests
		{
			get { lock (Lock) return new List<string>(RequestLog); }
		}

		// Default data folder: ContentServer/data next to the Stubs assembly.
		public static void Start(string dataDir = null)
		{
			Stop();
			_dataDir = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetDirectoryName(typeof(ContentServer).Assembly.Location), "ContentServer", "data"));
			lock (Lock) RequestLog.Clear();
			for (int attempt = 0; ; attempt++)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					if (attempt == 4)
						throw;
					continue;
				}
				_listener = listener;
				Port = port;
				break;
			}
			HttpListener started = _listener;
			Task.Run(() => Serve(started));
		}

		public static void Stop()
		{
			HttpListener listener = _listener;
			_listener = null;
			if (listener != null)
				listener.Close();
		}

		// Sends the content host names to this server.
		public static void MapHosts()
		{
			foreach (string host in Hosts)
				Settings.HostMap[host] = "127.0.0.1:" + Port;
		}

		static async Task Serve(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		static void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			lock (Lock) RequestLog.Add(context.Request.Url.PathAndQuery);
			int status = 200;
			byte[] body;
			try
			{
				body = Read(Uri.UnescapeDataString(path));
				if (body == null)
				{
					status = 404;
					body = Encoding.UTF8.GetBytes("Not Found");
				}
			}
			catch (Exception e)
			{
				status = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
			}
			Console.WriteLine("[ContentServer] " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + status + " (" + body.Length + " bytes)");
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = status == 200 && path.EndsWith(".json") ? "application/json" : "application/octet-stream";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		static byte[] Read(string urlPath)
		{
			string file = Path.GetFullPath(Path.Combine(_dataDir, urlPath.TrimStart('/')));
			if (!file.StartsWith(_dataDir + Path.DirectorySeparatorChar))
				return null;
			if (File.Exists(file))
				return File.ReadAllBytes(file);
			if (File.Exists(file + ".tmpl"))
				return Encoding.UTF8.GetBytes(Expand(file + ".tmpl"));
			return null;
		}

		static string Expand(string template)
		{
			string dir = Path.GetDirectoryName(template);
			return Regex.Replace(File.ReadAllText(template), "\"@(bundle|crc|days):([^\"]*)\"", m =>
			{
				string arg = m.Groups[2].Value;
				if (m.Groups[1].Value == "days")
				{
					double days = double.Parse(arg, CultureInfo.InvariantCulture);
					return DateTimeOffset.UtcNow.AddDays(-days).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
				}
				byte[] data = File.ReadAllBytes(Path.Combine(dir, arg));
				string crc = UnityEngine.WWW.Crc32(data).ToString(CultureInfo.InvariantCulture);
				if (m.Groups[1].Value == "crc")
					return crc;
				return "{\"path\":\"" + Path.GetFileName(dir) + "\",\"fileSize\":" + data.Length + ",\"fileCrc\":" + crc + ",\"bundleCrc\":" + crc + "}";
			});
		}
	}
}
