using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using Syvelix.BravaVo;

public class GamebScratchTests
{
	[Fact]
	public void BundleRoundTrip()
	{
		StandIn.Settings.DataPath = Path.Combine(Path.GetTempPath(), "gameb-s-" + Guid.NewGuid().ToString("N"));
		StandIn.Player.Reset();
		StandIn.ContentServer.Start();
		StandIn.ContentServer.MapHosts();
		GameObject g = new GameObject("M");
		g.AddComponent<AnalyticsManager>();
		DownloadManager dm = g.AddComponent<DownloadManager>();
		BundlesProperties props = new BundlesProperties();
		bool done = false;
		string main = "https://cdn.example/bravavo_unity/bundles/android/";
		dm.StartCoroutine(Then(dm.DownloadBundlesProperties(StandIn.Settings.DataPath + "/idx.json", main + "2.2.5.unity5.0China/bravavoBundlesProperties_none_normal.json", props, null, null), () => done = true));
		Assert.True(RunUntil(() => done));
		Assert.True(props.IsValid());
		foreach (string key in new[] { "worldsubmarine", "contentcn", "localizedaudio_zh", "puzzlesgameresource" })
		{
			BundleInformation info = props.Bundles[key];
			string file = key == "worldsubmarine" ? "/bravavoWorldSubmarine_none_normal.unity3d" : key == "contentcn" ? "/banners/bravavoContentCNBundle_none_normal.unity3d" : key == "localizedaudio_zh" ? "/audio/bravavoLocalizedAudio_zh.unity3d" : "/resources/bravavo_puzzlesgameresource_none_normal.unity3d";
			BundleDownloader d = new BundleDownloader(dm, main + info.path + file, info, false, false, false);
			bool ok = false;
			d.NotifySuccess += () => ok = true;
			dm.StartCoroutine(d.Download());
			Assert.True(RunUntil(() => ok || d.DownloadError), key);
			Assert.True(d.IsReady(), key);
			Assert.Equal(info.fileCrc.ToString(), d.LastVersion);
		}
		HTTPDownloader cat = new HTTPDownloader("http://content.example/bravavo_android/cn/data/bravavo_main_v2.json");
		dm.StartCoroutine(cat.Download(null, 1f));
		Assert.True(RunUntil(() => cat.DownloadState == HTTPDownloader.State.Finished));
		CharacterResponse cr = CharacterResponse.FromJson(IOUtils.DecompressJsonIfNeeded(cat.Bytes));
		Assert.Equal(3, cr.data.characters.Count);
		Assert.Equal(2, cr.groupCollectionData.GetCharacterGroup("dino").characterArray.Length);
		foreach (CharacterData c in cr.data.characters)
		{
			HTTPDownloader col = new HTTPDownloader(c.collectionUrl);
			dm.StartCoroutine(col.Download(null, 1f));
			Assert.True(RunUntil(() => col.DownloadState == HTTPDownloader.State.Finished));
			VideoResponse vr = VideoResponse.FromJson(IOUtils.DecompressJsonIfNeeded(col.Bytes));
			Assert.True(vr.isReady());
			foreach (VideoData v in vr.data.videos)
			{
				double days = (DateTime.UtcNow - DateTimeOffset.FromUnixTimeMilliseconds(v.publishDate).UtcDateTime).TotalDays;
				Console.WriteLine(c.id + " " + v.id + " " + v.accountType + " days=" + days.ToString("0.0") + " svm=" + v.videoDownloadUrl.svm + " " + v.GetCurrentQualityURL().url + " sub=" + v.videoDownloadUrl.hasSubtitle);
			}
		}
		StandIn.ContentServer.Stop();
	}
	static IEnumerator Then(IEnumerator r, Action end) { yield return r; end(); }
	static bool RunUntil(Func<bool> c)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!c()) { if (clock.Elapsed.TotalSeconds > 20) return false; StandIn.Player.Frame(); Thread.Sleep(1); }
		return true;
	}
}
