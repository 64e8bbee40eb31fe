using System;
using System.IO;
using System.Linq;
using BravaVo.Host;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The player's part in the window and subscription tests (taps, the parental gate's digits as its keys show them, the keypads)
// and the strings the tests read from the project's localisation data, on the host's start.
static class Ui
{
	/// <summary>A fresh data folder and the host's start (its prefs set by before), run up to the world.</summary>
	public static WindowsManager Open(string country = null, bool toWorld = true, Action before = null)
	{
		// The last test's app is closed first, so what it writes as it closes stays in its own data folder.
		Player.Reset();
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "windows-" + Guid.NewGuid().ToString("N"));
		Settings.Quiet = true;
		Start.Serve();
		Start.Open();
		if (country != null)
			PlayerPrefs.SetString("CountryCodeKey", country);
		before?.Invoke();
		Player.Frame();
		if (toWorld)
			Assert.True(Start.RunToWorld());
		return WindowsManager.Instance;
	}

	public static void Close()
	{
		Settings.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		ContentServer.Stop();
		Player.Reset();
	}

	/// <summary>The shipped scenario of a location (GLOBAL's where it has none).</summary>
	public static string Scenario(string code)
	{
		return Start.ReadAsset(Path.Combine("Scenarios", (File.Exists(Path.Combine(Start.AssetsPath, "Scenarios", code + ".json")) ? code : "GLOBAL") + ".json"));
	}

	public static string Text(string key)
	{
		return LocationProvider.Instance.GetString(key);
	}

	/// <summary>The last live window of exactly this class.</summary>
	public static T Open<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().LastOrDefault(popup => popup.GetType() == typeof(T));
	}

	public static void Tap(Component button)
	{
		Player.Click(button.gameObject);
		Player.RunFrames(2);
	}

	public static void Press(ParentalGateOrangePopup gate, char digit)
	{
		Player.Click(gate._keys.Single(key => key._buttonLabel.text == digit.ToString()).gameObject);
	}

	/// <summary>Types the three digits the open gate shows; true when it then closes.</summary>
	public static bool PassGate()
	{
		ParentalGateOrangePopup gate = Open<ParentalGateOrangePopup>();
		foreach (char digit in gate._randomNumbers.text)
			Press(gate, digit);
		return Player.RunUntil(() => Open<ParentalGateOrangePopup>() == null, 3f);
	}

	/// <summary>The key of a popup's on-screen keypad that types this digit ("" for backspace).</summary>
	public static Key KeyOf(GameObject keyboard, string input)
	{
		return keyboard.GetComponentsInChildren<Key>().Single(key => key._input == input);
	}

	/// <summary>Taps the digits on a popup's on-screen keypad.</summary>
	public static void Type(GameObject keyboard, string digits)
	{
		foreach (char digit in digits)
			Tap(KeyOf(keyboard, digit.ToString()));
	}
}
