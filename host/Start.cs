// The start as Unity plays it on the phone: the content server stand-in and host map, the asset
// data read with JsonUtility, the entry scene opened, frames run until the world's intro has run.
using System;
using System.IO;
using System.Linq;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BravaVo.Host
{
	public static class Start
	{
		public static string AssetsPath = Path.Combine(AppContext.BaseDirectory, "Assets");

		public static string ReadAsset(string file)
		{
			return File.ReadAllText(Path.Combine(AssetsPath, file));
		}

		public static T Asset<T>(string file) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			JsonUtility.FromJsonOverwrite(ReadAsset(file), asset);
			return asset;
		}

		/// <summary>Starts the content server stand-in and maps the content hosts to it.</summary>
		public static void Serve()
		{
			ContentServer.Start();
			ContentServer.MapHosts();
		}

		/// <summary>A fresh app process: the scenes registered and the entry scene loaded.</summary>
		public static void Open()
		{
			Player.Reset();
			SceneStateUtils.SetSceneState("intro_started", false);
			Scenes.Register();
			Application.LoadLevelAdditive(Scenes.EntryScene);
		}

		/// <summary>Runs frames until the world is up and its intro has run.</summary>
		public static bool RunToWorld(float maxSeconds = 120f)
		{
			return Player.RunUntil(IntroDone, maxSeconds);
		}

		public static bool IntroDone()
		{
			return Object.FindObjectOfType<WorldManager>() != null && Object.FindObjectOfType<ParachuteController>() == null && WorldManager.WorldStarted();
		}

		/// <summary>The train's cars in order: wagon ids (the cars' names for those without one).</summary>
		public static string[] Train()
		{
			SkinnableLocomotiveController train = Object.FindObjectOfType<SkinnableLocomotiveController>();
			return train == null ? new string[0] : train.GetComponentsInChildren<CircleController>(true).Select(c => c.GetComponent<WagonController>()?.WagonId ?? c.name).ToArray();
		}
	}
}
