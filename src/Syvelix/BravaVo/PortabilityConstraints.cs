/*
 * Maps the running device's hardware to asset variants and feature switches: memory size, GPU name
 * and the shorter screen side pick texture compression and quality suffixes, thumbnail and bundle
 * resolution, video quality, and whether to load an empty scene between levels. Static string
 * tables are indexed either by enum values or by a resolution level from 0 (largest assets) to 2
 * (smallest), so each table must stay in step with its enum or with that range. Several one-time
 * decisions are stored in PlayerPrefs, so their results hold across launches until the stored key
 * changes.
 */
namespace Syvelix.BravaVo
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class PortabilityConstraints
	{
		/// <summary>
		/// Thresholds compared against SystemInfo.systemMemorySize, which Unity reports in
		/// megabytes.
		/// </summary>
		private const int MinMemoryForPlayOtherMP3 = 256;
		private const int MinMemoryToUseEmptyScene = 1024;

		public enum TextureCompression {None, ATC, DXT, PVRTC, ETC, Alpha8};
		public enum TextureQuality {Normal, Half, Quarter};

		private PortabilityConstraints()
		{
		}
		
		/// <summary>
		/// Indexed by the TextureCompression value, so this order must match the enum: ATC (1)
		/// gives "_atc".
		/// </summary>
		static readonly string[] _textureCompressionSuffixes = { "_none", "_atc", "_dxt", "_pvrtc", "_etc", "_a8" };
		public static string GetTextureCompressionSuffix(TextureCompression compression)
		{
			return _textureCompressionSuffixes[(int)compression];
		}

		/// <summary>
		/// Unlike the per-texture suffixes below, these have no leading underscore and are
		/// capitalised: Half (1) gives "Half".
		/// </summary>
		static readonly string[] _atlasTextureQualitySuffixes = { "Normal", "Half", "Quarter" };
		public static string GetAtlasTextureQualitySuffix(TextureQuality quality)
		{
			return _atlasTextureQualitySuffixes[(int)quality];
		}

		static readonly string[] _textureQualitySuffixes = { "_normal", "_half", "_quarter" };
		public static string GetTextureQualitySuffix(TextureQuality quality)
		{
			return _textureQualitySuffixes[(int)quality];
		}

		/// <summary>
		/// Indexed by TextureQuality: Quarter (2) gives 0.25.
		/// </summary>
		static readonly float[] _textureQualityScales = { 1.0f, 0.5f, 0.25f };
		public static float GetTextureQualityScale(TextureQuality quality)
		{
			return _textureQualityScales[(int)quality];
		}

		// Show some info related to gpu
		public static void ShowGraphicCardInfo()
		{
			Debug.Log("SystemInfo.graphicsDeviceID: " + SystemInfo.graphicsDeviceID);
			Debug.Log("SystemInfo.graphicsDeviceName: " + SystemInfo.graphicsDeviceName);
			Debug.Log("SystemInfo.graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor);
			Debug.Log("SystemInfo.graphicsDeviceVendorID: " + SystemInfo.graphicsDeviceVendorID);
			Debug.Log("SystemInfo.graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion);
			Debug.Log("SystemInfo.graphicsMemorySize: " + SystemInfo.graphicsMemorySize);
			Debug.Log("SystemInfo.graphicsShaderLevel: " + SystemInfo.graphicsShaderLevel);
			Debug.Log("Screen resulution: " + Screen.currentResolution.width + "x" + Screen.currentResolution.height);
		}

		/// <summary>
		/// True only with more than 256 MB of system memory; a device reporting exactly 256 gets
		/// false.
		/// </summary>
		public static bool CanIExecuteWhistle()
		{
			return SystemInfo.systemMemorySize > MinMemoryForPlayOtherMP3;
		}

		// Returns true if application should load an empty scene before
		// assets folder change. The objective is free memory before new-level
		// scene load - possibly avoinding a crash
		public static bool UseEmptyScene()
		{
			// The test is inclusive, so a device reporting exactly 1024 MB still gets the empty
			// scene.
			return SystemInfo.systemMemorySize <= MinMemoryToUseEmptyScene;
		}

		static readonly string[] _embeddedThumbsResolutionFolders = { "Normal", "Half", "Quarter" };
		/// <summary>
		/// Level 0 maps to an empty suffix, so the largest screens use the unsuffixed thumbnails.
		/// </summary>
		static readonly string[] _thumbResolutionSuffixes = { "", "_iPad", "_iPhone" };
		public static string GetThumbResolutionSuffix()
		{
			return _thumbResolutionSuffixes[GetResolutionLevel()];
		}
		
		public static string GetLearnToDrawVideoResolutionSuffix()
		{
			return _learnToDrawVideoQualitySuffixes[GetResolutionLevel()];
		}		

		
		static readonly string[] _bundleResolutionSuffixes = { "_normal", "_half", "_quarter" };
		public static string GetBundleResolutionSuffix()
		{
			return _bundleResolutionSuffixes[GetResolutionLevel(false)];
		}
		
		public static string GetEmbeddedThumbsResolutionFolder()
		{
			return _embeddedThumbsResolutionFolders[GetResolutionLevel()];
		}		
		
		static readonly string[] _learnToDrawVideoQualitySuffixes = { "_normal", "_half", "_quarter" };		
		
		/// <summary>
		/// Returns 0, 1 or 2, from largest to smallest assets, by the shorter side of the current
		/// resolution, so orientation does not matter: 1080x1920 gives 1080 and level 0, 600x1024
		/// gives level 1, 320x480 gives level 2. When considerMinimal is true, the
		/// minimal-resolution check can force level 2 before the screen is measured.
		/// </summary>
		public static int GetResolutionLevel(bool considerMinimal = true)
		{			
			if ( considerMinimal && isMinimalResolution() )
			{
				return 2;
			}
			else 
			{
				var deviceResolution = Math.Min(Screen.currentResolution.height, Screen.currentResolution.width);
				if ( deviceResolution < 480 )
				{
					return 2;
				}
				else if ( deviceResolution < 720 )
				{
					return 1;
				}
				else 
				{
					return 0;
				}
			}
		}
		
		/// <summary>
		/// Uses the same thresholds as GetResolutionLevel but numbers them the other way, 1
		/// smallest to 3 largest, and always applies the minimal-resolution check. A shorter side
		/// of 720 or more gives 3, which is the value UseHighResolutionVideos tests for.
		/// </summary>
		public static int DeviceResolutionLevel()
		{			
			if ( isMinimalResolution() )
			{
				return 1;
			}
			else
			{
				var deviceResolution = Math.Min(Screen.currentResolution.height, Screen.currentResolution.width);
				if ( deviceResolution < 480 )
				{
					return 1;
				}
				else if ( deviceResolution < 720 )
				{
					return 2;
				}
				else
				{
					return 3;
				}
			}
		}

		/// <summary>
		/// The three isHeuristicChanged methods share one PlayerPrefs key holding the highest
		/// heuristic version already applied. Each returns true at most once: only when the stored
		/// value is below its own version and its device test matches, after which it raises and
		/// saves the stored value. Because a later version lifts the value past earlier ones,
		/// calling V3 first stops V1 and V2 from ever returning true.
		/// </summary>
		public static bool isHeuristicChangedV1()
		{
			if ( PlayerPrefs.GetInt("heuristicVersionChanged", 0) < 1 )
			{							
				if ( SystemInfo.graphicsDeviceName.ToLower().Contains("sgx") && SystemInfo.systemMemorySize >= MinMemoryToUseEmptyScene)
				{
					PlayerPrefs.SetInt("heuristicVersionChanged", 1);
					PlayerPrefs.Save();
					return true;
				}
				
				// Second trigger: a shorter screen side from 720 up to 767, e.g. 720x1280.
				var deviceResolution = Math.Min(Screen.currentResolution.height, Screen.currentResolution.width);
				if ( deviceResolution >= 720 && deviceResolution < 768) 
				{
					PlayerPrefs.SetInt("heuristicVersionChanged", 1);
					PlayerPrefs.Save();
					return true;
				}
			}
			
			return false;
		}
		
		public static bool isHeuristicChangedV2()
		{
			if ( PlayerPrefs.GetInt("heuristicVersionChanged", 0) < 2 )
			{
				if ( SystemInfo.graphicsDeviceName.ToLower().Contains("adreno") )
				{
					PlayerPrefs.SetInt("heuristicVersionChanged", 2);
					PlayerPrefs.Save();
					return true;
				}
			}
			return false;
		}
		
		public static bool isHeuristicChangedV3()
		{
			if ( PlayerPrefs.GetInt("heuristicVersionChanged", 0) < 3 )
			{
				// Narrows V1's SGX test to devices with 1024 to 2047 MB of memory.
				if ( SystemInfo.graphicsDeviceName.ToLower().Contains("sgx")
						&& SystemInfo.systemMemorySize >= MinMemoryToUseEmptyScene
						&& SystemInfo.systemMemorySize < 2048)
				{
					PlayerPrefs.SetInt("heuristicVersionChanged", 3);
					PlayerPrefs.Save();
					return true;
				}
			}
			return false;
		}
		
		private static bool isMinimalResolution()
		{
			// Goes through GetBundleResolutionSuffix, which calls GetResolutionLevel(false); that
			// skips this check, so the two methods do not call each other in a loop.
			if ( string.IsNullOrEmpty(GetBundleResolutionSuffix()) 
					&& SystemInfo.systemMemorySize <= 512)
			{
				return true;
			}
			else 
			{
				return false;
			}
		}
		
		/// <summary>
		/// Tests GPU name keywords case-insensitively in a fixed order, and the first match wins:
		/// an SGX GPU with under 2048 MB gets PVRTC, otherwise Adreno gets ATC, Tegra or GeForce
		/// gets DXT, and anything else gets the "_none" suffix. An SGX device with 2048 MB or more
		/// falls through to the later tests. ETC and Alpha8 are never chosen here.
		/// </summary>
		public static string GetTextureCompressionSuffix()
		{
			var deviceName = SystemInfo.graphicsDeviceName;

			if ( deviceName.ToLower().Contains("sgx") && SystemInfo.systemMemorySize < 2048)
			{				
				return GetTextureCompressionSuffix(TextureCompression.PVRTC);

			} 
			else if ( deviceName.ToLower().Contains("adreno") )
			{
				return GetTextureCompressionSuffix(TextureCompression.ATC);

			}
			else if ( deviceName.ToLower().Contains("tegra") || deviceName.ToLower().Contains("geforce") )
			{
				return GetTextureCompressionSuffix(TextureCompression.DXT);

			}
			else 
			{
				return GetTextureCompressionSuffix(TextureCompression.None);
			}
		}
		
		public static void SendDeviceInformation()
		{			
			// Sends the device summary once per install. The flag is set only after LogEvent
			// returns, so if that call throws, the send is tried again on a later run.
			if ( PlayerPrefs.GetInt("DeviceInfoSent", 0) == 0 )
			{
				var analyticData = new Dictionary<string, string>();

				analyticData.Add("DeviceModel", SystemInfo.deviceModel);
				analyticData.Add("DeviceName", SystemInfo.deviceName);
				analyticData.Add("GPU", SystemInfo.graphicsDeviceName);
				analyticData.Add("Resolution", string.Format("{0}x{1}", 
						Screen.currentResolution.width, Screen.currentResolution.height));
				
				AnalyticsManager.Instance.LogEvent("DeviceInfo", analyticData, 1, true);
				PlayerPrefs.SetInt("DeviceInfoSent", 1);
				PlayerPrefs.Save();
			}
		}
		
		/******************************************************************
		 * 
		 * @return True to allow reproduce high resolution videos
		 * 
		 ******************************************************************/
		public static bool UseHighResolutionVideos()
		{
			// Possible settings: -1 = not set; 0 = use low; 1 = use high
			int customMode = PlayerPrefs.GetInt("UseHighQualityVideos", -1);
			// The first call decides from the screen and stores 1 or 0, so later calls return the
			// stored choice even if the resolution changes. Any stored value other than 1 means
			// low quality.
			if ( customMode == -1 )
			{
				if ( DeviceResolutionLevel() == 3 )
				{
					PlayerPrefs.SetInt("UseHighQualityVideos", 1);
					PlayerPrefs.Save();
					return true;
				}
				else
				{
					PlayerPrefs.SetInt("UseHighQualityVideos", 0);
					PlayerPrefs.Save();
					return false;
				}
			}
			else
			{
				return (customMode == 1);
			}
		}
		
		/// <summary>
		/// Ratio of the longer to the shorter side of the current screen, so it is at least 1 in
		/// either orientation: 1920x1080 gives about 1.78.
		/// </summary>
		public static float AspectRatio()
		{ 
			// Converted to float before dividing so the ratio is not truncated by integer
			// division.
			float max = Math.Max(Screen.width, Screen.height);
			float min = Math.Min(Screen.width, Screen.height);
			return (max/min);
		}
		
	}
}
