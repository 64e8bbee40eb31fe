// Stand-in for the app's Java downloader (com.syvelix.bravavo.download.DownloadManager): fetches
// the URL through the stand-in network (Settings.MapUrl) on a background task into path + ".part",
// renamed to the path when complete, and reports UnitySendMessage("DownloadManager",
// "DownloadSubtitleAndVideoProgress", {"url","progress","sizeInBytes"}): 0..99 while running, 100
// when done, -1 on failure or StopAllDownloads.
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace StandIn.Java.com.syvelix.bravavo.download
{
	public static class DownloadManager
	{
		static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false });
		static CancellationTokenSource s_stop = new CancellationTokenSource();

		public static void Download(string url, string path) { Fetch(url, path); }

		/// <summary>The device signs the protected URL; here it is fetched as it is.</summary>
		public static void SVMDownload(string url, string path) { Fetch(url, path); }

		public static void StopAllDownloads()
		{
			Interlocked.Exchange(ref s_stop, new CancellationTokenSource()).Cancel();
		}

		static void Fetch(string url, string path)
		{
			CancellationToken stop = s_stop.Token;
			int generation = Android.Generation;
			Action<int, long> report = (progress, size) =>
			{
				if (generation == Android.Generation)
					Android.UnitySendMessage("DownloadManager", "DownloadSubtitleAndVideoProgress", JsonSerializer.Serialize(new { url, progress, sizeInBytes = size }));
			};
			string part = path + ".part";
			Interlocked.Increment(ref Android.Pending);
			Task.Run(async () =>
			{
				long size = 0;
				try
				{
					using (HttpResponseMessage response = await Client.GetAsync(Settings.MapUrl(url), HttpCompletionOption.ResponseHeadersRead, stop))
					{
						response.EnsureSuccessStatusCode();
						size = response.Content.Headers.ContentLength ?? 0;
						report(0, size);
						Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
						using (Stream source = await response.Content.ReadAsStreamAsync(stop))
						using (FileStream file = File.Create(part))
						{
							byte[] buffer = new byte[65536];
							long read = 0;
							int n, last = 0;
							while ((n = await source.ReadAsync(buffer, stop)) > 0)
							{
								await file.WriteAsync(buffer.AsMemory(0, n), stop);
								read += n;
								int progress = size > 0 ? (int)Math.Min(99, read * 100 / size) : 0;
								if (progress > last)
									report(last = progress, size);
							}
						}
					}
					File.Move(part, path, true);
					report(100, size);
				}
				catch (Exception e)
				{
					Debug.Log("[Java DownloadManager] " + url + ": " + e.Message);
					if (File.Exists(part))
						File.Delete(part);
					report(-1, size);
				}
				finally
				{
					Interlocked.Decrement(ref Android.Pending);
				}
			});
		}
	}
}
