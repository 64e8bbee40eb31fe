// The start: plays Unity's part when the app opens (see README.md) and prints the log.
using System;
using StandIn;
using UnityEngine;

namespace BravaVo.Host
{
	public static class Program
	{
		/// <summary>
		/// Runs the start in a fixed order: the server is mapped before Open loads the entry scene,
		/// and the request log, loaded scenes and train are read only after RunToWorld returns; the
		/// exit code is 0 when the world came up, otherwise 1.
		/// </summary>
		public static int Main()
		{
			Console.WriteLine("[Host] data folder: " + Application.persistentDataPath);
			Start.Serve();
			Start.Open();
			bool up = Start.RunToWorld();
			Console.WriteLine("[Host] requests the server saw:\n  " + string.Join("\n  ", ContentServer.Requests));
			Console.WriteLine("[Host] scenes loaded: " + string.Join(", ", Player.LoadedScenes));
			Console.WriteLine("[Host] train: " + string.Join(", ", Start.Train()));
			Console.WriteLine(up ? "[Host] world up, intro run at " + Time.time.ToString("0.0") + " s; quitting" : "[Host] the world did not come up");
			Player.Quit();
			ContentServer.Stop();
			return up ? 0 : 1;
		}
	}
}
