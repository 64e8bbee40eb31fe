// Stand-in control API for the app's Android side (stand-in only; tests and host drive it): the
// calls made to Java, UnitySendMessage (queued, delivered from the next frame on to the active
// object of that name), device facts, the billing answers a test may set, and the analytics log.
// Player.Reset resets all of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using UnityEngine;

namespace StandIn
{
	public sealed class AndroidCall
	{
		public string Class, Method;
		public object[] Args;
	}

	/// <summary>Marks a Java stand-in whose calls are written to Android.AnalyticsLogPath.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	sealed class LoggedAttribute : Attribute
	{
	}

	public static class Android
	{
		sealed class Message
		{
			public string Object, Method, Arg;
			public double Due;
		}

		static List<Message> s_queue = new List<Message>();

		/// <summary>Every call made through AndroidJavaObject/AndroidJavaClass, in order.</summary>
		public static readonly List<AndroidCall> Calls = new List<AndroidCall>();
		/// <summary>Default 1.</summary>
		public static int VersionCode;
		/// <summary>The SIM's number; empty (default): no SIM.</summary>
		public static string Msisdn;
		/// <summary>Free bytes the device reports; null: the data folder's drive.</summary>
		public static long? FreeSpace;
		/// <summary>What the last playVideo was given to play (the path, or the URL when streamed).</summary>
		public static readonly List<string> PlayedVideos = new List<string>();
		internal static readonly List<string> Playlist = new List<string>();
		/// <summary>Bumped by Reset, so a download still running from before sends nothing.</summary>
		internal static int Generation;
		/// <summary>Downloads in flight: meanwhile a frame waits up to its time step in real time for a message.</summary>
		internal static int Pending;
		static readonly ManualResetEventSlim s_arrived = new ManualResetEventSlim();

		/// <summary>One JSON line per call to the analytics and Flurry classes: {"class","method","args"}.</summary>
		public static string AnalyticsLogPath { get { return Path.Combine(Settings.DataPath, "analytics.jsonl"); } }

		static Android()
		{
			Player.BeforeUpdate += Deliver;
			Player.Resetting += Reset;
			Reset();
		}

		public static void UnitySendMessage(string gameObject, string method, string message)
		{
			Send(gameObject, method, message, 0f);
		}

		internal static void Send(string gameObject, string method, string message, float delay)
		{
			lock (s_queue)
				s_queue.Add(new Message { Object = gameObject, Method = method, Arg = message, Due = Time.time + delay });
			s_arrived.Set();
		}

		static void Deliver()
		{
			if (Volatile.Read(ref Pending) > 0)
				s_arrived.Wait(TimeSpan.FromSeconds(Player.TimeStep));
			s_arrived.Reset();
			List<Message> due;
			lock (s_queue)
			{
				due = s_queue.Where(m => m.Due <= Time.time).ToList();
				s_queue = s_queue.Except(due).ToList();
			}
			foreach (Message m in due)
			{
				GameObject target = GameObject.Find(m.Object);
				if (target == null)
				{
					Debug.LogWarning("UnitySendMessage: object " + m.Object + " not found for " + m.Method);
					continue;
				}
				try
				{
					target.SendMessage(m.Method, m.Arg);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void Record(string javaClass, string method, object[] args, bool logged)
		{
			Calls.Add(new AndroidCall { Class = javaClass, Method = method, Args = args });
			if (!logged)
				return;
			object[] values = args.Select(a => a == null || a is string || a is Dictionary<object, object> || a.GetType().IsPrimitive ? a : JavaVM.Name(a.GetType())).ToArray();
			Directory.CreateDirectory(Settings.DataPath);
			File.AppendAllText(AnalyticsLogPath, JsonSerializer.Serialize(new Dictionary<string, object> { { "class", javaClass }, { "method", method }, { "args", values } }) + "\n");
		}

		public static void Reset()
		{
			Generation++;
			Java.com.syvelix.bravavo.download.DownloadManager.StopAllDownloads();
			lock (s_queue)
				s_queue.Clear();
			Calls.Clear();
			Playlist.Clear();
			PlayedVideos.Clear();
			VersionCode = 1;
			Msisdn = "";
			FreeSpace = null;
			Billing.CarrierId = null;
			Billing.ApproveCarrierPin = Billing.ApproveCarrierSim = Billing.CarrierSubscribed = Billing.ApproveBoku = false;
			Billing.PinCaptureSeconds = 45f;
			Billing.KiwiSku = null;
			Billing.Promocodes.Clear();
			Billing.FreeDays = 0;
		}

		/// <summary>What the billing services answer; the defaults (set by Reset) are unpaid.</summary>
		public static class Billing
		{
			// Android's first use resets these answers: it comes before a test sets them.
			static Billing() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Android).TypeHandle); }
			/// <summary>The carrier found for any phone number; null: the lookup fails.</summary>
			public static string CarrierId;
			/// <summary>A PIN typed for a carrier subscribe or restore is accepted.</summary>
			public static bool ApproveCarrierPin;
			/// <summary>A subscription charged to the phone's SIM with no PIN typed (PIN request, SMS, one click) is accepted.</summary>
			public static bool ApproveCarrierSim;
			/// <summary>The carrier holds a subscription (set by an accepted subscribe PIN, SMS or one click); only then does cancel succeed.</summary>
			public static bool CarrierSubscribed;
			/// <summary>How long the carrier plugin waits to intercept the PIN SMS before asking for it (default 45 s).</summary>
			public static float PinCaptureSeconds;
			/// <summary>The SKU Kiwi holds for this user; null: none.</summary>
			public static string KiwiSku;
			public static bool ApproveBoku;
			/// <summary>Promocode (as typed, with dashes) to the validation reply JSON; others get "".</summary>
			public static readonly Dictionary<string, string> Promocodes = new Dictionary<string, string>();
			/// <summary>Free days won, answered once by checkIfReceivedFreeDays.</summary>
			public static int FreeDays;
		}
	}
}
