using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The content helpers (DictionaryUtils, IOUtils, HTTPDownloader, the zip classes) against the
// content server stand-in, each test with its own data folder and server.
public class ContentHelpersTests : IDisposable
{
	const string Android = "https://cdn.example/bravavo_unity/bundles/android/";
	const string Main = Android + BundlesManagerConfig.Path + "/";
	readonly string _dataPath;

	public ContentHelpersTests()
	{
		_dataPath = Path.Combine(Path.GetTempPath(), "gameb-" + Guid.NewGuid().ToString("N"));
		StandIn.Settings.DataPath = _dataPath;
		StandIn.Player.Reset();
		StandIn.ContentServer.Start();
		StandIn.ContentServer.MapHosts();
	}

	public void Dispose()
	{
		StandIn.Player.Reset();
		StandIn.ContentServer.Stop();
		try { Directory.Delete(_dataPath, true); } catch (IOException) { }
	}

	[Fact]
	public void DictionaryUtilsGiveDefaultsForMissingKeysAndNullDictionaries()
	{
		Dictionary<string, object> data = new Dictionary<string, object> { { "text", "a" } };

		Assert.Equal("", data.GetString("none"));
		Assert.Equal("", DictionaryUtils.GetString(null, "text"));
		Assert.Equal(0, DictionaryUtils.GetLong(data, "none"));
		Assert.True(DictionaryUtils.GetBool(data, "none", true));
		Assert.Null(data.GetDictionary("text"));
	}

	[Fact]
	public void GetLongReadsEveryNumberKind()
	{
		Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(
			"{\"crc\":4294967295,\"ms\":1.7e12,\"cut\":2.9,\"text\":\"12\",\"flag\":true}");
		data["int"] = 5;

		Assert.Equal(4294967295L, data.GetLong("crc"));
		Assert.Equal(1700000000000L, data.GetLong("ms"));
		Assert.Equal(2, data.GetLong("cut"));
		Assert.Equal(12, data.GetLong("text"));
		Assert.Equal(5, data.GetLong("int"));
		Assert.Equal(0, data.GetLong("flag"));
	}

	[Fact]
	public void DecompressJsonIfNeededInflatesGzipAndReadsPlainUtf8()
	{
		byte[] plain = Encoding.UTF8.GetBytes("{\"name\":\"Dinô\"}");
		MemoryStream zipped = new MemoryStream();
		using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress))
		{
			gzip.Write(plain, 0, plain.Length);
		}

		Assert.Equal("{\"name\":\"Dinô\"}", IOUtils.DecompressJsonIfNeeded(zipped.ToArray()));
		Assert.Equal("{\"name\":\"Dinô\"}", IOUtils.DecompressJsonIfNeeded(plain));
		Assert.Equal("{}", IOUtils.DecompressJsonIfNeeded(new byte[] { 0xEF, 0xBB, 0xBF, (byte)'{', (byte)'}' }));
	}

	[Fact]
	public void HttpErrorStatusFailsAndLeavesNoFile()
	{
		string path = Path.Combine(_dataPath, "missing.json");
		HTTPDownloader downloader = new HTTPDownloader(Main + "missing.json", path, 16);

		Drive(downloader.Download(null, 1f));

		Assert.Equal(HTTPDownloader.State.Error, downloader.DownloadState);
		Assert.Equal(HTTPDownloader.Error.Http, downloader.DownloadError);
		Assert.Equal(404, downloader.DownloadHttpStatusCode);
		Assert.False(File.Exists(path));
	}

	[Fact]
	public void UnreachableServerIsNoInternet()
	{
		StandIn.ContentServer.Stop();
		HTTPDownloader downloader = new HTTPDownloader(Main + "bravavoZipsProperties.json");

		Drive(downloader.Download(null, 1f));

		Assert.Equal(HTTPDownloader.Error.NoInternet, downloader.DownloadError);
		Assert.Equal(0, downloader.DownloadHttpStatusCode);
	}

	[Fact]
	public void FileDownloadCrcMatchesTheBundleIndex()
	{
		HTTPDownloader index = new HTTPDownloader(Main + "bravavoBundlesProperties_none_normal.json");
		Drive(index.Download(null, 1f));
		BundleInformation world = BundlesProperties.FromJson(Encoding.UTF8.GetString(index.Bytes)).Bundles["worldsubmarine"];
		string path = Path.Combine(_dataPath, "world.unity3d");
		List<float> progress = new List<float>();
		HTTPDownloader bundle = new HTTPDownloader(Android + world.path + "/bravavoWorldSubmarine_none_normal.unity3d", path, 4);

		Drive(bundle.Download((p, read, total) => progress.Add(p), 0.75f));

		Assert.Equal(HTTPDownloader.State.Finished, bundle.DownloadState);
		Assert.Equal(world.fileCrc, bundle.Crc);
		Assert.Equal(world.fileCrc, FileHelper.GenerateCRC32(path));
		Assert.Equal(world.fileSize, new FileInfo(path).Length);
		Assert.Equal(0.75f, progress[progress.Count - 1]);
	}

	[Fact]
	public void ZipIndexFromTheServerWinsAndTheCachedOneStandsInWhenItFails()
	{
		ZipManager zips = NewZipManager();
		PlayerPrefs.SetString("learntodrawgameresource_zipVersion", "7");

		Run(zips, zips.SetupZip());
		Assert.True(zips.LearnToDrawResource.HasNewVersion());

		StandIn.ContentServer.Stop();
		File.WriteAllText(Path.Combine(_dataPath, "ZipsProperties", "bravavoZipsProperties.json"), "{\"learntodrawgameresource\":{\"crc\":1,\"version\":7}}");
		Run(zips, zips.SetupZip());
		Assert.False(zips.LearnToDrawResource.HasNewVersion());
	}

	[Fact]
	public void LearnToDrawZipIsDownloadedAndUnpacked()
	{
		ZipManager zips = NewZipManager();
		Run(zips, zips.SetupZip());
		ResourceZipManager resource = zips.LearnToDrawResource;
		bool? finished = null;
		resource.NotifyDownloadFinished = ok => finished = ok;

		Assert.False(resource.IsReady());
		resource.Load();
		Assert.True(RunUntil(() => finished != null));

		Assert.True(finished);
		Assert.True(resource.IsReady());
		Assert.True(File.Exists(Path.Combine(_dataPath, "MiniGames", "LearnToDraw", "learn_to_draw.json")));
		Assert.Contains("/bravavo_unity/bundles/android/2.2.5.unity5.0China/resources/bravavo_learntodrawgameresource_normal.zip", StandIn.ContentServer.Requests);
		Assert.Empty(Directory.GetFiles(Path.Combine(_dataPath, "Temp", "Zips")));
	}

	static ZipManager NewZipManager()
	{
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<DownloadManager>();
		managers.AddComponent<AnalyticsManager>();
		managers.AddComponent<BundlesManager>();
		return managers.AddComponent<ZipManager>();
	}

	static void Run(MonoBehaviour owner, IEnumerator routine)
	{
		bool done = false;
		owner.StartCoroutine(Then(routine, () => done = true));
		Assert.True(RunUntil(() => done));
	}

	static IEnumerator Then(IEnumerator routine, Action end)
	{
		yield return routine;
		end();
	}

	// Frames with a little wall-clock time between them, since the network answers in real time.
	static bool RunUntil(Func<bool> condition)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > 20)
				return false;
			StandIn.Player.Frame();
			Thread.Sleep(1);
		}
		return true;
	}

	static void Drive(IEnumerator routine)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (routine.MoveNext() && clock.Elapsed.TotalSeconds < 20)
			Thread.Sleep(1);
	}
}
