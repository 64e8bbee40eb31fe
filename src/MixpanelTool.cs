/*
 * Builds the string-keyed parameter dictionaries and string encodings sent with analytics events.
 * Each Build...Event method creates a new dictionary, fills fixed keys from its arguments,
 * singleton managers or Unity state, and returns it. The Build...Properties methods instead add
 * keys to a dictionary the caller owns. Several builders stamp the current local hour, and those
 * with connection_type use Unity's internet reachability. Lists, maps and the
 * completed-subscription event are encoded only on Android; other platforms get an empty string or
 * dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MixpanelTool
{
	public static class FlagOptions
	{
		/// <summary>
		/// Bitwise OR of the six listed provider type values from AnalyticsManager, giving one
		/// value that selects them all together.
		/// </summary>
		public const int AllProviders = AnalyticsManager.TYPE_FLURRY | AnalyticsManager.TYPE_MIXPANEL | AnalyticsManager.TYPE_KIWI |
			AnalyticsManager.TYPE_LOCALYTICS | AnalyticsManager.TYPE_FIREBASE | AnalyticsManager.TYPE_FACEBOOK;
	}

	public static class Channel
	{
		public const int mixpanel = AnalyticsManager.TYPE_MIXPANEL;
	}

	/// <summary>
	/// Maps internal game identifiers to the names reported in game_name. BuildPlayAGameEvent
	/// indexes it directly, so any game name not listed here throws KeyNotFoundException.
	/// </summary>
	static readonly Dictionary<string, string> _gameNames = new Dictionary<string, string>()
	{
		{"AnimalsGame", "LupiAndAnimals"},
		{"ColoringBookGame", "ColoringBook"},
		{"ConnectDotsGame", "ConnectStars"},
		{"LearnToDrawGame", "LearnToDraw"},
		{"MagicPianoGame", "MagicPiano"},
		{"MemoryGame", "Memory"},
		{"PuzzlesGame", "Puzzle"},
		{"ShadowsGame", "Shadows"}
	};
	
	public static string ConvertToMixpanelDate(DateTime date)
	{
		// Parts are joined with '-', 'T' and ':' and are not zero-padded, so a month of 3 and a
		// minute of 5 appear as 3 and 5, not 03 and 05. The result is in whatever time kind the
		// caller's DateTime holds.
		string formatedDate = date.Year + "-" + date.Month + "-" + date.Day + "T" + date.Hour + ":" + date.Minute + ":" + date.Second;
		
		return formatedDate;
	}
	
	/// <summary>
	/// On Android each pair becomes key/value followed by ';' in dictionary enumeration order, so
	/// {a:1, b:2} gives a/1;b/2; with a trailing separator. On other platforms values is not read
	/// and an empty string is returned.
	/// </summary>
	public static string BuildStringParameters(Dictionary<string, string> values)
	{
		string result = string.Empty;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			foreach(KeyValuePair<string, string> keyValuePair in values)
			{
				result += keyValuePair.Key + "/" + keyValuePair.Value + ";";
			}			
		}
		
		return result;
	}
	
	/// <summary>
	/// On Android the items are joined with commas and no trailing separator, so [x, y, z] gives
	/// x,y,z and an empty list gives an empty string. Other platforms return an empty string and
	/// log nothing.
	/// </summary>
	public static string BuildListParameter(List<string> values)
	{
		string result = string.Empty;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			for (int i = 0; i < values.Count; i++)
			{
				result += values[i];
				if (i < values.Count - 1)
				{
					result += ",";
				}
			}
			
			Debug.Log("converted parameters are " + result);
		}
		
		return result;
	}
	
	/// <summary>
	/// Adds the default super properties only when the dictionary and the subscription, scenario
	/// and video singletons all exist; otherwise it logs and adds nothing. Add is used, so a
	/// dictionary that already holds any of these keys makes it throw ArgumentException.
	/// </summary>
	public static void BuildDefaultSuperProperties(Dictionary<string, string> superProperties, int sessionNumber, int daysSinceInstall)
	{
		if(superProperties != null && SubscriptionManager.Instance != null && ScenarioManager.Instance != null && VideoManager.Instance != null)
		{
			string subscriptionType = SubscriptionManager.Instance.CurrentSubscriptionType.ToString().ToLower();
			if(subscriptionType.Equals("none"))
			{
				subscriptionType = "free";
			}
			
			// account_type depends only on the Subscribed flag and is either subscribed or free.
			superProperties.Add("account_type", SubscriptionManager.Instance.Subscribed ? "subscribed" : "free");
			
			// session_number is sent only for installs that AnalyticsManager flags as installed
			// after the update, so other installs omit the key.
			if(AnalyticsManager.Instance.InstalledAfterMixpanelUpdate)
			{
				superProperties.Add("session_number", sessionNumber.ToString());
			}
			
			superProperties.Add("scenario_id", ScenarioManager.Instance.GetCurrentScenarioId().ToString());
			superProperties.Add("skin", SkinManager.Instance.CurrentSkin.ToString().ToLower());
			superProperties.Add("free_videos_amount", VideoManager.Instance.GetNumberOfFreeVideos().ToString());
			superProperties.Add("days_since_install", daysSinceInstall.ToString());
			
			superProperties.Add("streaming_on", VideoManager.Instance.StreamVideos.ToString());
			superProperties.Add("test_version", "3");
		}
		else
		{
			Debug.Log("super properties dic null");
		}
	}
	
	/// <summary>
	/// The default "none" acts as a marker: passing it or leaving it out omits the character key,
	/// while scenario_event is always added to a non-null dictionary.
	/// </summary>
	public static void BuildSubscriptionExtraProperties(Dictionary<string, string> extraProperties, string scenarioEvent, string characterThatAchievedSub = "none")
	{
		if(extraProperties != null)
		{
			extraProperties.Add("scenario_event", scenarioEvent);
			
			if(!characterThatAchievedSub.Equals("none"))
			{
				extraProperties.Add("character", characterThatAchievedSub);
			}
		}
	}
	
	public static void BuildWatchExtraProperties(Dictionary<string, string> extraProperties, string videoType, string source, string videoName, int videoPosition, bool isNewVideo, int videoLength)
	{
		if(extraProperties != null)
		{	
			extraProperties.Add("video_type", videoType);
			
			extraProperties.Add("source", source);
			extraProperties.Add("video_name", videoName);
			// hour is the local clock hour, 0 to 23, at the moment of the call.
			extraProperties.Add("hour", System.DateTime.Now.Hour.ToString());
			// videoPosition is zero-based and is sent one-based, so 0 becomes 1; a negative
			// position leaves out the key.
			if (videoPosition >= 0)
			{
				extraProperties.Add("video_position", (videoPosition + 1).ToString());	
			}
			extraProperties.Add("is_new_video", isNewVideo.ToString());
		}
	}
	
	public static Dictionary<string, string> BuildShowSubscriptionBannerEvent(string colorTemplate, bool isOnlineChar = false)
	{
		// A carrier flow with opt-in gives optin, a carrier flow without it gives carrier, and any
		// other flow gives google.
		string purchaseType = AnalyticsManager.Instance.IsCarrierFlow ? (AnalyticsManager.Instance.HasOptin ? "optin" : "carrier") : "google";
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		// colorTemplate must be non-null. It is lowercased, so Blue and BLUE both become native,
		// and any other name is sent lowercased.
		colorTemplate = colorTemplate.ToLower();
		if(colorTemplate.Equals("blue"))
		{
			colorTemplate = "native";
		}
		
		parameters.Add("popup_template", colorTemplate);
		parameters.Add("purchase_type", purchaseType);
		
		return parameters;
	}
	
	public static Dictionary<string, string> BuildClickedSubscribeButtonEvent(string textUsed, string sku)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		parameters.Add("text", textUsed);
		parameters.Add("product_sku", sku);
		
		return parameters; 
	}
	
	public static Dictionary<string, string> BuildUserCompletedSubscription(int numberOfVideosWatched, List<string> charactersWatched)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		// Off Android the returned dictionary is empty.
		if(Application.platform == RuntimePlatform.Android)
		{
			// List.Remove drops only the first empty string, and it changes the caller's list in
			// place before the list is joined with commas.
			charactersWatched.Remove(string.Empty);
			parameters.Add("hour", System.DateTime.Now.Hour.ToString());
			parameters.Add("number_of_videos_watched", numberOfVideosWatched.ToString());
			parameters.Add("characters_watched", BuildListParameter(charactersWatched));
		}
		
		return parameters;
	}
	
	public static Dictionary<string, string> BuildOpenedVideoCart(int cartPosition, string characterName, bool hasNewVideos)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// The zero-based cart position is sent one-based, so 0 becomes 1.
		parameters.Add("position", (cartPosition + 1).ToString());
		parameters.Add("character", characterName);
		parameters.Add("has_new_videos", hasNewVideos.ToString());
		return parameters;
	}
	
	public static Dictionary<string, string> BuildDownloadVideoBeginsEvent(string characterName, string accountType, int videoPosition, string videoId, string videoName, int videoDuration, bool isNewVideo)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("character", characterName);
		// video_type comes from ScenarioManager's free check on videoId, giving free or premium.
		parameters.Add("video_type", ScenarioManager.Instance.IsVideoFree(videoId) ? "free" : "premium");
		// connection_type is the NetworkReachability enum name, such as NotReachable or
		// ReachableViaLocalAreaNetwork.
		parameters.Add("connection_type", Application.internetReachability.ToString());
		parameters.Add("hour_video_was_downloaded", System.DateTime.Now.Hour.ToString());
		parameters.Add("video_id", videoId);
		parameters.Add("video_name", videoName);
		// The zero-based position is sent one-based, as in the other video events.
		parameters.Add("video_position", (videoPosition + 1).ToString());
		parameters.Add("video_length", videoDuration.ToString());
		parameters.Add("is_new_video", isNewVideo.ToString());
		return parameters;
	}
	
	public static Dictionary<string, string> BuildDownloadVideoEndsEvent(string characterName, string accountType, int secondsElapsed, string videoId, string videoName, int videoSize, bool isNewVideo)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("character", characterName);
		parameters.Add("video_type", ScenarioManager.Instance.IsVideoFree(videoId) ? "free" : "premium");
		parameters.Add("connection_type", Application.internetReachability.ToString());
		// The elapsed time is sent exactly as the caller measured it, in seconds.
		parameters.Add("time_elapsed", secondsElapsed.ToString());
		parameters.Add("video_id", videoId);
		parameters.Add("video_name", videoName);
		parameters.Add("video_size", videoSize.ToString());
		parameters.Add("is_new_video", isNewVideo.ToString());
		return parameters;
	}
	
	public static Dictionary<string,string> BuildTVClickedEvent(int numberOfAvailableVideos)
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		parameter.Add("hour",System.DateTime.Now.Hour.ToString());
		parameter.Add("number_of_available_videos", numberOfAvailableVideos.ToString());
		return parameter;
	}
	
	public static Dictionary<string,string> BuildOpensPlaygroundEvent()
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		parameter.Add("hour",System.DateTime.Now.Hour.ToString());
		return parameter;
	}
	public static Dictionary<string,string> BuildPlayAGameEvent(string gameName)
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		// gameName must be a key of _gameNames; game_type is always downloaded.
		parameter.Add("game_name", _gameNames[gameName]);
		parameter.Add("game_type", "downloaded");
		parameter.Add("hour",System.DateTime.Now.Hour.ToString());
		return parameter;
	}

	public static Dictionary<string,string> BuildOpensBookCarEvent(int hourWhenClicked)
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		// The hour comes from the caller, not the clock, so it reflects when the click happened
		// rather than when the event is built.
		parameter.Add("hour",hourWhenClicked.ToString());
		return parameter;
	}
	public static Dictionary<string,string> BuildStartReadingBookEvent(string titleOfTheBook, int hourStartedReading, int pagesRead)
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		parameter.Add("title", titleOfTheBook);
		parameter.Add("hour", hourStartedReading.ToString());
		parameter.Add("pages", pagesRead.ToString());
		
		return parameter;
	}
	public static Dictionary<string,string> BuildOpensLullabyEvent()
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		parameter.Add("hour",System.DateTime.Now.Hour.ToString());
		return parameter;
	}
	public static Dictionary<string,string> BuildListensToLullabyEvent(string songTitle, int hourWhenStartedListening, int durationInMinutes)
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		parameter.Add("song",songTitle);
		parameter.Add("hour",hourWhenStartedListening.ToString());
		parameter.Add("duration",durationInMinutes.ToString());
		return parameter;
	}
	
	public static Dictionary<string,string> BuildClickOnlineShowCartEvent(int hourWhenClicked, string errorMessage)
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		// Both the click hour and the error text come from the caller, and connection_type is read
		// at build time.
		parameter.Add("hour_when_clicked",hourWhenClicked.ToString());
		parameter.Add("connection_type",Application.internetReachability.ToString());
		parameter.Add("error",errorMessage);
		return parameter;
	}
	
	public static Dictionary<string,string> BuildClicksOnlineShowCharacterEvent(string character)
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		// character must be non-null, because ToString is called on it.
		parameter.Add("character",character.ToString());
		return parameter;
	}
	public static Dictionary<string,string> BuildClicksOnlineShowVideoEvent(string character, string videoName)
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		parameter.Add("character", character);
		parameter.Add("video_name", videoName);
		return parameter;
	}
	public static Dictionary<string,string> BuildWatchesOnlineShowVideoEvent(string character, string videoName)
	{
		Dictionary<string,string> parameter = new Dictionary<string, string>();
		parameter.Add("character", character);
		parameter.Add("video_name", videoName);
		parameter.Add("connection_type", Application.internetReachability.ToString());
		return parameter;
	}
	
	/// <summary>
	/// The won-minutes, free-minutes-over and Facebook login builders produce the same three keys,
	/// with the numbers sent as decimal strings.
	/// </summary>
	public static Dictionary<string, string> BuildWonMinutesPopupEvent(string freeMinutesMode, int freeMinutes, int bonusPerInvite)
	{
		Dictionary<string, string> parameter = new Dictionary<string, string>();
		parameter.Add("free_minutes_mode", freeMinutesMode);
		parameter.Add("free_minutes", freeMinutes.ToString());
		parameter.Add("bonus_for_each_invite", bonusPerInvite.ToString());
		return parameter;
	}
	
	public static Dictionary<string, string> BuildFreeMinutesOverEvent(string freeMinutesMode, int freeMinutes, int bonusPerInvite)
	{
		Dictionary<string, string> parameter = new Dictionary<string, string>();
		parameter.Add("free_minutes_mode", freeMinutesMode);
		parameter.Add("free_minutes", freeMinutes.ToString());
		parameter.Add("bonus_for_each_invite", bonusPerInvite.ToString());
		return parameter;
	}
	
	public static Dictionary<string, string> BuildFacebookLoginEvent(string freeMinutesMode, int freeMinutes, int bonusPerInvite)
	{
		Dictionary<string, string> parameter = new Dictionary<string, string>();
		parameter.Add("free_minutes_mode", freeMinutesMode);
		parameter.Add("free_minutes", freeMinutes.ToString());
		parameter.Add("bonus_for_each_invite", bonusPerInvite.ToString());
		return parameter;
	}
	
	public static Dictionary<string, string> BuildFacebookInviteEvent(int invitedFriends, string freeMinutesMode, int freeMinutes, int bonusPerInvite)
	{
		Dictionary<string, string> parameter = new Dictionary<string, string>();
		// The invite event adds invited_friends to the same three free-minutes keys used by the
		// events above.
		parameter.Add("invited_friends", invitedFriends.ToString());
		parameter.Add("free_minutes_mode", freeMinutesMode);
		parameter.Add("free_minutes", freeMinutes.ToString());
		parameter.Add("bonus_for_each_invite", bonusPerInvite.ToString());
		return parameter;
	}
}
