/*
 * Exercises the settings screen and its rows on a UI opened per test through Open, which can take
 * a country, and closed in Dispose. Show asks the window manager for the settings screen, runs one
 * frame and returns the open instance. TapRow reads a row's _button field by reflection and taps
 * it, so every row type passed to it needs that field. Tests then check PlayerPrefs, files under
 * the persistent data path, the recorded Android calls, the opened URLs and the analytics log to
 * see what each row did. The BR and FR tests pass their country to get their own screens and rows.
 */
using System;
using System.IO;
using System.Linq;
using BravaVo.Host;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;

// The settings screen and each of its rows, on the host's start (the settings prefabs hold
// their rows).
public class SettingsTests : IDisposable
{
	/// <summary>
	/// Set only by Open, so each test must call Open before Show or any window-stack check.
	/// </summary>
	WindowsManager _windows;

	public void Dispose()
	{
		Ui.Close();
	}

	void Open(string country = null)
	{
		_windows = Ui.Open(country);
	}

	SettingsScreen Show()
	{
		_windows.ShowSettingsScreen();
		Player.Frame();
		return Ui.Open<SettingsScreen>();
	}

	static void TapRow<T>() where T : Component
	{
		// GetField given only a name searches public fields, so T needs a public _button field.
		// Without one, GetField returns null and GetValue throws.
		Ui.Tap((Component)typeof(T).GetField("_button").GetValue(Ui.Open<T>()));
	}

	[Fact]
	public void SettingsButtonOpensSettingsBehindTheParentalGateAndBackClosesThem()
	{
		Open();
		Ui.Tap(UnityEngine.Object.FindObjectOfType<SettingsButton>());
		// The settings button alone does not open the screen; the screen appears only once the
		// parental gate is passed.
		Assert.Null(Ui.Open<SettingsScreen>());
		Assert.True(Ui.PassGate());
		SettingsScreen screen = Ui.Open<SettingsScreen>();
		// The instance is made from the default settings prefab, so its name starts with the
		// prefab's name.
		Assert.StartsWith("_settingsScreenPrefab", screen.name);
		Assert.Equal(Ui.Text("SettingsMenuItemMenuTitle"), screen._titleLabel.text);
		Assert.Equal(Ui.Text("SettingsMenuItemAutoRepeat"), Ui.Open<ListItemAutoRepeat>()._title.text);
		Player.Frame();
		// Back closes the screen and leaves the window stack empty.
		Ui.Tap(screen._backButtonController._button);
		Assert.Null(Ui.Open<SettingsScreen>());
		Assert.Equal(0, _windows.GetStackSize());
	}

	[Fact]
	public void TogglesShowAndWriteTheirSettings()
	{
		Open();
		// Auto repeat is switched on beforehand, so at least one toggle starts in the on state.
		PlayerPrefs.SetInt("auto_repeat", 1);
		Show();
		// Super-property calls are counted before any tap, so the final check sees only those
		// caused by the toggles.
		int superProperties = Android.Calls.Count(c => c.Method == "setMixpanelSuperProperty");
		// Each row's toggle is paired with a check of the setting it writes. The internet-stream
		// toggle is on when StreamVideos is false.
		foreach ((ToggleButton toggle, Func<bool> stored) in new (ToggleButton, Func<bool>)[]
		{
			(Ui.Open<ListItemAutoRepeat>()._toggleButton, () => PlayerPrefs.GetInt("auto_repeat") == 1),
			(Ui.Open<ListItemBabyMode>()._toggleButton, () => PlayerPrefs.GetInt("baby_mode") == 1),
			(Ui.Open<ListItemThreeGDownload>()._toggleButton, () => VideoManager.Instance.Download3G && PlayerPrefs.GetInt("DOWNLOAD_3_G") == 1),
			(Ui.Open<ListItemVideoQuality>()._toggleButton, () => PlayerPrefs.GetInt("UseHighQualityVideos") == 1),
			(Ui.Open<ListItemInternetStream>()._toggleButton, () => !VideoManager.Instance.StreamVideos),
		})
		{
			bool was = toggle.CurrentState;
			// Every toggle must start matching its stored value, flip both on the first tap, and
			// restore the stored value on the second tap.
			Assert.Equal(stored(), was);
			Ui.Tap(toggle);
			Assert.Equal(!was, toggle.CurrentState);
			Assert.Equal(!was, stored());
			// For the stream toggle, the skin-switch button is shown only while streaming is on.
			if (toggle == Ui.Open<ListItemInternetStream>()._toggleButton)
				Assert.Equal(VideoManager.Instance.StreamVideos, SwitchSkinButton.Instance.gameObject.activeSelf);
			Ui.Tap(toggle);
			Assert.Equal(was, stored());
		}
		// After the double taps, STREAM_VIDEOS holds 1 or 0 to match StreamVideos; the default of
		// -1 would mean it was never written.
		Assert.Equal(VideoManager.Instance.StreamVideos ? 1 : 0, PlayerPrefs.GetInt("STREAM_VIDEOS", -1));
		// The ten taps together add exactly two super-property calls.
		Assert.Equal(superProperties + 2, Android.Calls.Count(c => c.Method == "setMixpanelSuperProperty"));
	}

	[Fact]
	public void EraseRowErasesEveryVideoAndTheBadgesOnlyAfterYes()
	{
		Open();
		// One file per catalogue character is placed at Videos/<id>/v.mp4 under the persistent
		// data path.
		string[] videos = WagonCharacterDataProvider.Instance.CharacterResponse.data.characters.Select(c => Path.Combine(Application.persistentDataPath, "Videos", c.id, "v.mp4")).ToArray();
		Array.ForEach(videos, v => File.WriteAllText(v, "video"));
		string badges = Application.persistentDataPath + "/Data/badge.info";
		// Writes the badge file at Data/badge.info so that its removal can be checked.
		BadgeManager.Write();
		Show();
		TapRow<ListItemFreeSpace>();
		AlertPopup alert = Ui.Open<AlertPopup>();
		Assert.Equal(Ui.Text("AlertPopupEraseAllVideosMsg"), alert._message.text);
		// The left button declines, so every video file must survive.
		Ui.Tap(alert._leftButton);
		Assert.All(videos, v => Assert.True(File.Exists(v)));
		TapRow<ListItemFreeSpace>();
		// The right button confirms: all the videos and the badge file are deleted, and the
		// settings screen stays open.
		Ui.Tap(Ui.Open<AlertPopup>()._rightButton);
		Assert.All(videos, v => Assert.False(File.Exists(v)));
		Assert.False(File.Exists(badges));
		Assert.NotNull(Ui.Open<SettingsScreen>());
	}

	[Fact]
	public void TextLinkAndRatingRowsReachTheirPopupsPagesAndActivity()
	{
		Open();
		Show();
		TapRow<ListItemDataUsage>();
		// When opened from settings, the data-use popup is read only and its agree button is
		// hidden.
		Assert.False(Ui.Open<DataUseTextPopup>()._agreeButton.gameObject.activeSelf);
		Assert.Equal(Ui.Text("DataUseText"), Ui.Open<DataUseTextPopup>()._text.text);
		Ui.Tap(Ui.Open<DataUseTextPopup>()._closeButton);
		TapRow<ListItemTermsAndConditions>();
		Assert.Equal(Ui.Text("SettingsMenuItemTermsAndConditions"), Ui.Open<LegalTextPopup>()._title.text);
		Ui.Tap(Ui.Open<LegalTextPopup>()._closeButton);
		TapRow<ListItemSupport>();
		// Without a country, the support row opens the default help page.
		Assert.Equal("http://help.vendor.example/hc/", Player.OpenedUrls.Last());
		TapRow<ListItemQualification>();
		// The rating row asks the Android side to rate the app.
		Assert.Contains(Android.Calls, c => c.Method == "rateApp");
		TapRow<ListItemPromocodeScreen>();
		Assert.NotNull(Ui.Open<PromocodeScreen>());
		// A Unity object converts to false when absent, so this checks that the row was never
		// created for the default country.
		Assert.False(Ui.Open<ListItemRestoreSms>(), "restore is offered in BR and FR only");
		// The support tap is also logged to the analytics file as a Feature Hit with the Settings
		// context, and the trailing 16 is matched exactly.
		Assert.Contains(File.ReadAllLines(Android.AnalyticsLogPath), l => l.Contains("\"Feature Hit\",{\"Name\":\"SupportItem\",\"Context/State\":\"Settings\"},16]"));
	}

	[Fact]
	public void CornerTapsInTheSecretOrderOpenTheNativeScreenAndAWrongTapStartsOver()
	{
		Open();
		Show();
		// The taps are top left, top right, a centre tap that breaks the order, then top left, top
		// right and top right. The centre tap resets the order, so only the last three taps can
		// complete it.
		foreach (Vector2 tap in new[] { new Vector2(100, 100), new Vector2(1200, 100), new Vector2(640, 360), new Vector2(100, 100), new Vector2(1200, 100), new Vector2(1200, 100) })
		{
			// Checked before every tap, so no earlier tap may already have opened the screen.
			Assert.DoesNotContain(Android.Calls, c => c.Method == "openSecretScreen");
			// Each tap is a press in one frame and a release in the next.
			Player.SetMouse(0, true, tap);
			Player.Frame();
			Player.SetMouse(0, false, tap);
			Player.Frame();
		}
		AndroidCall call = Assert.Single(Android.Calls, c => c.Method == "openSecretScreen");
		// The call passes "CN" and "107", then the subscription type, the scenario file path and
		// the free-days expiry, all as strings.
		Assert.Equal(new object[] { "CN", "107", SubscriptionManager.Instance.CurrentSubscriptionType.ToString(), ScenarioManager.Instance.GetCurrentScenarioFilePath(), SubscriptionManager.GetFreeDaysExpirationDate().ToString() }, call.Args);
		// Opening the native screen also sets DontReturnToWorld.
		Assert.True(SceneManager.Instance.DontReturnToWorld);
	}

	[Theory]
	[InlineData(SubscriptionManager.SubscriptionType.None, "SettingsMenuItemIsNotSubscribed", true)]
	[InlineData(SubscriptionManager.SubscriptionType.Carrier, "SettingsMenuItemIsSubscribedCarrier", false)]
	[InlineData(SubscriptionManager.SubscriptionType.GooglePlay, "SettingsMenuItemIsSubscribed", false)]
	[InlineData(SubscriptionManager.SubscriptionType.FreeDays, "SettingsMenuItemIsSubscribedWithFreeDays", false)]
	[InlineData(SubscriptionManager.SubscriptionType.FreeMinutes, null, true)]
	public void StatusPanelAndSubscriptionRowFollowTheSubscriptionType(SubscriptionManager.SubscriptionType type, string key, bool subscribeButton)
	{
		Open();
		SubscriptionManager subscription = SubscriptionManager.Instance;
		// Starting from unsubscribed means each case sets up only its own type.
		subscription.SetUnsubscribed();
		if (type == SubscriptionManager.SubscriptionType.Carrier || type == SubscriptionManager.SubscriptionType.GooglePlay)
			subscription.SetSubscribed(true, type == SubscriptionManager.SubscriptionType.GooglePlay);
		if (type == SubscriptionManager.SubscriptionType.FreeDays)
			subscription.AddFreeDays(3);
		if (type == SubscriptionManager.SubscriptionType.FreeMinutes)
			subscription.Unlock();
		Assert.Equal(type, subscription.CurrentSubscriptionType);
		Show();

		ListItemIsSubscribedPanel panel = Ui.Open<ListItemIsSubscribedPanel>();
		// The status text is the key's text formatted with the free days left, and FreeMinutes
		// shows an empty status. The subscribe button container shows only for None and
		// FreeMinutes.
		Assert.Equal(key == null ? "" : string.Format(Ui.Text(key), SubscriptionManager.FreeDaysLeft()), panel._statusContent.text);
		Assert.Equal(subscribeButton, panel._buttonContainer.activeSelf);
		// The subscription row reads Cancel when subscribed and Subscribe otherwise.
		Assert.Equal(Ui.Text(subscription.Subscribed ? "SettingsMenuItemCancelSubscription" : "SettingsMenuItemSubscribe"), Ui.Open<ListItemSubscriptionPanel>()._title.text);
	}

	[Fact]
	public void SubscribeRowClosesSettingsAndRunsTheScenariosSettingsEvent()
	{
		Open();
		SubscriptionManager.Instance.SetUnsubscribed();
		Show();
		TapRow<ListItemSubscriptionPanel>();
		Player.RunFrames(2);
		Assert.Null(Ui.Open<SettingsScreen>());
		// The tap records Settings as the subscription origin and reports the
		// click_subscription_settings scenario event in the extra properties.
		Assert.Equal(SubscriptionUtils.OriginType.Settings, SubscriptionUtils.Origin);
		Assert.Contains(Android.Calls, c => c.Method == "setMixpanelExtraProperties" && ((string)c.Args[0]).Contains("scenario_event/click_subscription_settings;"));
		Assert.True(Ui.PassGate());
		// After the gate, the settings event ends in the message popup that carries the
		// not-supported title.
		Assert.Equal(Ui.Text("GooglePlayNotSupportedTitleKey"), Ui.Open<MessagePopup>()._title.text);
	}

	[Fact]
	public void CancelRowAsksThenCancelsThroughTheCarrierAndReportsItsAnswer()
	{
		Open();
		SubscriptionManager.Instance.SetSubscribed(true, false);
		// Two runs. Android.Billing.CarrierSubscribed follows the loop value, which decides
		// whether the cancel is answered as cancelled or as an error.
		foreach (bool cancelled in new[] { false, true })
		{
			Android.Billing.CarrierSubscribed = cancelled;
			Show();
			TapRow<ListItemSubscriptionPanel>();
			Assert.Equal(Ui.Text("AlertPopupCancelSubscription"), Ui.Open<AlertPopup>()._message.text);
			Ui.Tap(Ui.Open<AlertPopup>()._rightButton);
			Assert.Contains(Android.Calls, c => c.Method == "cancel");
			// The answer arrives over later frames, so up to two seconds run until the one-button
			// alert appears.
			Assert.True(Player.RunUntil(() => Ui.Open<AlertPopupOneButton>() != null, 2f));
			Assert.Equal(Ui.Text(cancelled ? "AlertPopupOneButtonSubscriptionCancelledTitle" : "AlertPopupOneButtonSubscriptionErrorTitle"), Ui.Open<AlertPopupOneButton>()._title.text);
			// No loading popup is left once the answer is shown.
			Assert.Null(Ui.Open<LoadingPopup>());
			Ui.Tap(Ui.Open<AlertPopupOneButton>()._button);
			Player.RunFrames(2);
			Assert.Equal(0, _windows.GetStackSize());
			// A failed cancel keeps the subscription, and a successful one removes it.
			Assert.Equal(!cancelled, SubscriptionManager.Instance.Subscribed);
		}
		// At least one subscription sync request is made across the two runs.
		Assert.Contains(Android.Calls, c => c.Method == "synSubscription");
	}

	[Fact]
	public void BrazilGetsThePortugueseSupportPageAndTheRestoreRowStartsTheCarrierRestore()
	{
		Open("BR");
		Show();
		TapRow<ListItemSupport>();
		// BR opens the Portuguese help page.
		Assert.Equal("http://help.vendor.example/hc/pt-br", Player.OpenedUrls.Last());
		TapRow<ListItemRestoreSms>();
		Player.RunFrames(2);
		// The restore row closes settings and leads to the blue phone popup.
		Assert.Null(Ui.Open<SettingsScreen>());
		// The area code typed in its own field goes with the number to the carrier.
		CarrierBillingPhoneInputBluePopup phone = Ui.Open<CarrierBillingPhoneInputBluePopup>();
		Android.Billing.CarrierId = "7";
		(phone._dddInput.value, phone._phoneInput.value) = ("11", "987654321");
		Ui.Tap(phone._submitButton);
		// carrier.ddd is saved only after the submit is handled over later frames, so up to three
		// seconds are run.
		Assert.True(Player.RunUntil(() => PlayerPrefs.HasKey("carrier.ddd"), 3));
		Assert.Equal("11", PlayerPrefs.GetString("carrier.ddd"));
	}

	[Fact]
	public void FranceGetsItsOwnSettingsWithTheInfoServiceAndCancelInfoTexts()
	{
		Open("FR");
		// FR gets its own settings prefab, which the instance name shows.
		Assert.StartsWith("_fortumoFRSettingsScreenPrefab", Show().name);
		TapRow<ListItemInfoService>();
		// The info-service row opens the legal text popup with the FR info-service text.
		Assert.Equal(Ui.Text("FortumoInfoServiceText"), Ui.Open<LegalTextPopup>()._text.text);
		Ui.Tap(Ui.Open<LegalTextPopup>()._closeButton);
		TapRow<ListItemCancelInfo>();
		Assert.Equal(Ui.Text("FortumoSettingsMenuItemCancelInfo"), Ui.Open<LegalTextPopup>()._title.text);
		Assert.Equal(Ui.Text("FortumoCancelInfoText"), Ui.Open<LegalTextPopup>()._text.text);
	}
}
