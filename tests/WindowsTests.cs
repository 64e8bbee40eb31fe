/*
 * Drives WindowsManager's Show and Create methods and the world's buttons, then acts as the player
 * would through Ui and Player: clicks, the back key, frames and timed runs. Results are read back
 * from the popups' fields, the window stack size and the drag blocks. xUnit builds a new test
 * class for each test, so every test opens the host afresh, run up to the world, and closes it in
 * Dispose. DataUseConsentTests opens the host itself on carrier data with country BR and stops
 * before the world.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BravaVo.Host;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Windows, popups, parent menu, keypad, data-use consent and mute, on the
// host's start (its scenes and managers) with the popup prefabs WindowsManager's fields hold.
public class WindowsTests : IDisposable
{
	/// <summary>
	/// A field initialiser, so it runs once per test before the test body.
	/// </summary>
	readonly WindowsManager _windows = Ui.Open();

	public void Dispose()
	{
		// Also restores reachability, which the consent tests change.
		Ui.Close();
	}

	[Fact]
	public void BlockingWindowsStackBlockDragAndCloseByBackKeyAndTapOutside()
	{
		_windows.ShowLoadingPopup();
		_windows.ShowLegalTextInformationPopup();
		_windows.ShowInformationPopup("toast", 30f);
		Player.Frame();
		// Sorted by descending z, so wrappers[0] is the window furthest from the camera.
		WindowWrapper[] wrappers = Object.FindObjectsOfType<WindowWrapper>().OrderBy(w => -w.transform.position.z).ToArray();
		// Three windows are shown but the stack counts two: the toast is not stacked.
		Assert.Equal(2, _windows.GetStackSize());
		Assert.True(WorldManager.BlockDrag && WagonManager.BlockDrag);
		// The first stacked window sits 10 units in front of the camera's z, and each later one
		// sits 1 unit nearer.
		Assert.Equal(_windows._camera.transform.position.z + 10f, wrappers[0].transform.position.z);
		Assert.Equal(wrappers[0].transform.position.z - 1f, wrappers[1].transform.position.z);
		// The toast's wrapper collider is disabled, so taps on it reach what lies behind.
		Assert.False(Ui.Open<InformationPopup>().GetComponentInParent<WindowWrapper>()._collider.enabled);

		// The back key closes only the top window; the loading popup stays, drag stays blocked and
		// the app does not quit.
		Player.PressKey(KeyCode.Escape);
		Player.RunFrames(3);
		Assert.Null(Ui.Open<LegalTextPopup>());
		Assert.NotNull(Ui.Open<LoadingPopup>());
		Assert.True(WorldManager.BlockDrag);
		Assert.False(Player.QuitRequested);

		_windows.ShowLegalTextInformationPopup();
		// A tap on the wrapper, outside the popup, closes it.
		Ui.Tap(Ui.Open<LegalTextPopup>().GetComponentInParent<WindowWrapper>());
		Assert.Null(Ui.Open<LegalTextPopup>());
		_windows.HideLoadingPopup();
		// Closing takes frames, so the stack is empty and drag is free only after two frames; the
		// unstacked toast is still shown.
		Player.RunFrames(2);
		Assert.Equal(0, _windows.GetStackSize());
		Assert.False(WorldManager.BlockDrag || WagonManager.BlockDrag);
		Assert.NotNull(Ui.Open<InformationPopup>());
	}

	[Fact]
	public void AlertsShowTheirLocalizedKeysAndRunTheTappedButtonsActionOnceBeforeFadingOut()
	{
		List<string> done = new List<string>();
		// Title, message and button texts are localisation keys; the Big size is expected to give
		// a background 1030 wide.
		_windows.ShowAlertPopup(AlertPopup.PopupSize.Big, "AlertPopupCancelSubscription", "SettingsMenuItemSupport", "No", "Yes", () => done.Add("no"), () => done.Add("yes"));
		AlertPopup alert = Ui.Open<AlertPopup>();
		Assert.Equal(Ui.Text("SettingsMenuItemSupport"), alert._message.text);
		Assert.Equal(Ui.Text("Yes"), alert._rightButtonText.text);
		Assert.Equal(1030, alert._backgroundTransform.GetComponent<UISprite>().width);
		// One frame lets the alert fade in to full alpha before it is tapped.
		Player.Frame();
		Assert.Equal(1f, alert.GetComponent<UIPanel>().alpha);
		// A double tap: the second lands while the alert fades out.
		Player.Click(alert._rightButton.gameObject);
		Ui.Tap(alert._rightButton);
		// The second tap of the double tap does not run the action again.
		Assert.Equal(new[] { "yes" }, done);
		Assert.Null(Ui.Open<AlertPopup>());

		_windows.ShowAlertPopupOneButton("AlertPopupCancelSubscription", "SettingsMenuItemSupport", "OK");
		Assert.Equal(Ui.Text("OK"), Ui.Open<AlertPopupOneButton>()._buttonText.text);
		Player.Frame();
		// The back key closes a one-button alert without adding anything to done.
		Player.PressKey(KeyCode.Escape);
		Player.RunFrames(3);
		Assert.Null(Ui.Open<AlertPopupOneButton>());
		_windows.ShowAlertPopupOneButton("AlertPopupCancelSubscription", "SettingsMenuItemSupport", "OK", () => done.Add("ok"));
		Player.Frame();
		Assert.Equal(1f, Ui.Open<AlertPopupOneButton>().GetComponent<UIPanel>().alpha);
		Player.Click(Ui.Open<AlertPopupOneButton>()._button.gameObject);
		Ui.Tap(Ui.Open<AlertPopupOneButton>()._button);
		Assert.Equal(new[] { "yes", "ok" }, done);
		Assert.Equal(0, _windows.GetStackSize());
	}

	[Fact]
	public void ToastClosesWhenItsTimeIsUpOrOnItsButtonThenCallsBack()
	{
		_windows.ShowInformationPopup("saved", 2f);
		Assert.False(Ui.Open<InformationPopup>()._button.gameObject.activeSelf);
		// A 2-second toast has no button; it is still shown at 1.9 s and gone by 2.1 s.
		Player.RunFor(1.9f);
		Assert.Equal("saved", Ui.Open<InformationPopup>()._message.text);
		Player.RunFor(0.2f);
		Assert.Null(Ui.Open<InformationPopup>());

		int called = 0;
		_windows.ShowInformationPopupWithButton("new videos", "Go", () => called++, 10f);
		Assert.Equal("Go", Ui.Open<InformationPopup>()._buttonLabel.text);
		// The button runs the callback once and closes the toast before its 10 s are up.
		Ui.Tap(Ui.Open<InformationPopup>()._button);
		Assert.Equal(1, called);
		Assert.Null(Ui.Open<InformationPopup>());
	}

	[Fact]
	public void OneLoadingPopupAtATimeUntilHidden()
	{
		_windows.ShowLoadingPopup();
		// A second call while one is shown creates no second popup.
		_windows.ShowLoadingPopup();
		Player.Frame();
		Assert.Single(Object.FindObjectsOfType<LoadingPopup>());
		Assert.True(Ui.Open<LoadingPopup>()._spinner.activeSelf);
		_windows.HideLoadingPopup();
		Player.RunFrames(2);
		Assert.Null(Ui.Open<LoadingPopup>());
		// Once the first is hidden, a new one appears at once, without waiting a frame.
		_windows.ShowLoadingPopup();
		Assert.NotNull(Ui.Open<LoadingPopup>());
	}

	[Fact]
	public void MessageAndRewardPopupsShowTheirTextsAndCallBackAfterClosing()
	{
		int stackWhenCalled = -1;
		// The callback reads the stack size, and 0 shows that it runs after the popup has left the
		// stack.
		_windows.ShowMessagePopup("Title", "Body", () => stackWhenCalled = _windows.GetStackSize());
		Assert.Equal(Ui.Text("OK"), Ui.Open<MessagePopup>()._buttonLabel.text);
		Player.PressKey(KeyCode.Escape);
		Player.RunFrames(2);
		Assert.Equal(0, stackWhenCalled);
		Assert.Null(Ui.Open<MessagePopup>());

		_windows.ShowWonFreeMinutesPopup(15);
		// Each message is the localised format string filled with the numbers passed in.
		Assert.Equal(string.Format(Ui.Text("FreeMinutesPopupMsg"), 15), Ui.Open<FreeMinutesPopup>()._message.text);
		_windows.ShowFreeMinutesOverPopup(15, 2);
		Assert.Equal(string.Format(Ui.Text("FreeMinutesOverPopupMsg"), 15, 2), Ui.Open<FreeMinutesOverPopup>()._message.text);
		_windows.ShowFreeDaysWonPopup(3);
		Assert.Equal(string.Format(Ui.Text("won_free_days_msg"), 3), Ui.Open<FreeDaysWonPopup>()._message.text);
		bool closed = false;
		_windows.ShowCarrierBillingSuccessPopup(SubscriptionAction.SubscriptionPopupFlowTemplate.Orange, () => closed = true);
		CarrierBillingSuccessPopup success = Ui.Open<CarrierBillingSuccessPopup>();
		// The Orange template picks the prefab whose name the popup carries.
		Assert.StartsWith("_carrierBillingSuccessOrangePopupPrefab", success.name);
		Assert.Equal(Ui.Text("CarrierBillingSuccessTitle"), success._title.text);
		Ui.Tap(success._okButton);
		Assert.True(closed);
		// The success popup closes on OK, and the three reward popups shown before it are still
		// stacked.
		Assert.Equal(3, _windows.GetStackSize());
	}

	[Fact]
	public void YesNoAndConfirmationRunTheCallersActionThenClose()
	{
		List<string> done = new List<string>();
		// The yes action comes before the no action; the no label is upper-cased.
		_windows.ShowOptInPopup("t", "m", () => done.Add("yes"), () => done.Add("no"), SubscriptionAction.SubscriptionPopupFlowTemplate.Orange);
		OptInPopup optIn = Ui.Open<OptInPopup>();
		Assert.Equal(Ui.Text("No").ToUpper(), optIn._noLabel.text);
		Ui.Tap(optIn._yesButton);
		Assert.Null(Ui.Open<OptInPopup>());

		_windows.ShowSubscriptionConfirmation("t", "m", () => done.Add("confirm"), SubscriptionAction.SubscriptionPopupFlowTemplate.Blue);
		Assert.Equal(Ui.Text("Subscribe"), Ui.Open<SubscriptionConfirmationPopup>()._confirmButtonLabel.text);
		// Quit closes without the confirm action, so "confirm" appears in done only once.
		Ui.Tap(Ui.Open<SubscriptionConfirmationPopup>()._quitButton);
		_windows.ShowSubscriptionConfirmation("t", "m", () => done.Add("confirm"), SubscriptionAction.SubscriptionPopupFlowTemplate.Blue);
		Ui.Tap(Ui.Open<SubscriptionConfirmationPopup>()._confirmButton);
		Assert.Equal(new[] { "yes", "confirm" }, done);
		Assert.Equal(0, _windows.GetStackSize());

		WaitingPopup waiting = _windows.CreateWaitingPopup("Wait", "Sending", SubscriptionAction.SubscriptionPopupFlowTemplate.Orange);
		Assert.StartsWith("_waitingOrangePopupPrefab", waiting.name);
		Assert.Equal("Sending", waiting._message.text);
	}

	[Fact]
	public void LegalTextsInformOrAskAndTheBackKeyRefuses()
	{
		List<string> done = new List<string>();
		// The asking form hides its close button, and the back key counts as disagreeing.
		_windows.ShowLegalTextConfirmationPopup(() => done.Add("agree"), () => done.Add("disagree"));
		LegalTextPopup legal = Ui.Open<LegalTextPopup>();
		Assert.Equal(Ui.Text("TermsAndConditionsText"), legal._text.text);
		Assert.False(legal._closeButton.gameObject.activeSelf);
		Player.PressKey(KeyCode.Escape);
		Player.RunFrames(2);
		Assert.Equal(new[] { "disagree" }, done);

		_windows.ShowLegalTextConfirmationPopup(() => done.Add("agree"), () => done.Add("disagree"));
		Ui.Tap(Ui.Open<LegalTextPopup>()._agreeButton);
		Assert.Equal(new[] { "disagree", "agree" }, done);

		// The Fortumo info uses LegalTextPopup with its own prefab and a close button.
		_windows.ShowFortumoFRInfoServicePopup();
		legal = Ui.Open<LegalTextPopup>();
		Assert.StartsWith("_fortumoFRInfoServicePrefab", legal.name);
		Ui.Tap(legal._closeButton);
		Assert.Equal(0, _windows.GetStackSize());
	}

	[Fact]
	public void ParentMenuFollowsTheDragAndSettlesOnTheSideItIsReleasedOn()
	{
		ParentMenu menu = ParentMenu.Instance;
		// Disable hides the menu's parent; Enable slides it in to idle at x 2.
		menu.Disable();
		Assert.False(menu.transform.parent.gameObject.activeSelf);
		menu.Enable();
		Assert.True(Player.RunUntil(() => ParentMenu._state == ParentMenu.States.idle, 2f));
		Assert.Equal(2f, menu.transform.localPosition.x);

		// Pressing the menu marks the world's drag as not released.
		menu.SendMessage("OnPress", true);
		Assert.False(WorldManager.DragReleased);
		// The expected positions imply 150 pixels per 3 units: from 2 to -1, and a second drag
		// stops at -2 instead of -4.
		Player.Drag(menu.gameObject, new Vector2(-150f, 0f));
		Assert.Equal(-1f, menu.transform.localPosition.x, 3);
		Player.Drag(menu.gameObject, new Vector2(-150f, 0f));
		Assert.Equal(-2f, menu.transform.localPosition.x);
		// 75 pixels moves it from -2 to -0.5, still on the left, so on release it settles back at
		// -2.
		Player.Drag(menu.gameObject, new Vector2(75f, 0f));
		menu.SendMessage("OnPress", false);
		Assert.True(WorldManager.DragReleased);
		Assert.True(Player.RunUntil(() => ParentMenu._state == ParentMenu.States.idle, 2f));
		Assert.Equal(-2f, menu.transform.localPosition.x);

		// From -2, 150 pixels reaches 1, on the right, so after the tap it settles at 2.
		Player.Drag(menu.gameObject, new Vector2(150f, 0f));
		Ui.Tap(menu);
		Assert.True(Player.RunUntil(() => ParentMenu._state == ParentMenu.States.idle, 2f));
		Assert.Equal(2f, menu.transform.localPosition.x);
	}

	[Fact]
	public void FeedbackButtonOpensTheChooserBehindTheGateForHelpLinkAndOpinionScreen()
	{
		FeedbackButton feedback = Object.FindObjectOfType<FeedbackButton>();
		// The first tap opens only the parental gate; the chooser appears once the gate is passed.
		Ui.Tap(feedback);
		Assert.Null(Ui.Open<OpinionHelpSupportPopup>());
		Assert.True(Ui.PassGate());
		OpinionHelpSupportPopup chooser = Ui.Open<OpinionHelpSupportPopup>();
		Assert.Equal(Ui.Text("OpinionDescription"), chooser._opinionDescriptionText.text);
		Player.Frame();
		Assert.Equal(1f, chooser._panel.alpha);
		Ui.Tap(chooser._helpSupportButton);
		// Help opens the support link and leaves the chooser open.
		Assert.Equal("http://support.vendor.example/hc/", Player.OpenedUrls.Last());
		Assert.NotNull(Ui.Open<OpinionHelpSupportPopup>());

		// Opinion replaces the chooser with the feedback screen; rating calls rateApp, closes the
		// screen and logs a Feature Hit analytics event.
		Ui.Tap(chooser._opinionButton);
		Assert.Null(Ui.Open<OpinionHelpSupportPopup>());
		FeedbackScreen opinion = Ui.Open<FeedbackScreen>();
		Assert.Equal(Ui.Text("OpinionButton"), opinion._title.text);
		Player.Frame();
		Assert.Equal(1f, opinion._panel.alpha);
		Ui.Tap(opinion._rateButton);
		Assert.Contains(Android.Calls, c => c.Method == "rateApp");
		Assert.Null(Ui.Open<FeedbackScreen>());
		Assert.Contains(File.ReadAllLines(Android.AnalyticsLogPath), l => l.Contains("\"Feature Hit\",{\"Name\":\"OpinionScreenButton\",\"Context/State\":\"Support\"},16]"));
	}

	[Fact]
	public void KeypadFillsAreaCodeThenPhoneAndPinWithBackspaceRepeatingWhileHeld()
	{
		// Empty area code and phone. The first two digits fill the area code and the rest go to
		// the phone; the hint hides once typing starts.
		CarrierBillingPhoneInputOrangePopup phone = (CarrierBillingPhoneInputOrangePopup)_windows.CreateCarrierBillingPhoneInputPopup("", "", null, false, null, null, SubscriptionAction.SubscriptionPopupFlowTemplate.Orange);
		Key back = Ui.KeyOf(phone._keyboard, "");
		Ui.Type(phone._keyboard, "11987");
		Assert.Equal("11", phone._ddd.text);
		Assert.Equal("987", phone._phone.text);
		Assert.False(phone._hint.gameObject.activeSelf);
		// Three backspaces empty "987", and the fourth reaches into the area code, leaving "1".
		for (int i = 0; i < 4; i++)
			Ui.Tap(back);
		Assert.Equal("1", phone._ddd.text);
		Assert.Equal("", phone._phone.text);
		// "1" completes the area code as "11" and ten digits fill the phone; the twelfth digit is
		// dropped.
		Ui.Type(phone._keyboard, "123456789012");
		Assert.Equal("11", phone._ddd.text);
		Assert.Equal("2345678901", phone._phone.text);

		// Holding backspace removes one digit within 0.4 s and keeps repeating; after release the
		// text no longer changes.
		back.SendMessage("OnPress", true);
		Player.RunFor(0.4f);
		Assert.Equal("234567890", phone._phone.text);
		Player.RunFor(1f);
		string held = phone._phone.text;
		Assert.True(held.Length < 9);
		back.SendMessage("OnPress", false);
		Player.RunFor(1f);
		Assert.Equal(held, phone._phone.text);

		CarrierBillingPinInputOrangePopup pin = _windows.CreateCarrierBillingPinInputOrangePopup("11", held, null, null, null);
		// The PIN keeps four digits, so the fifth is dropped; holding backspace for 2 s empties it
		// and brings the hint back.
		Ui.Type(pin._keyboard, "98765");
		Assert.Equal("9876", pin._pinCode.text);
		back = Ui.KeyOf(pin._keyboard, "");
		back.SendMessage("OnPress", true);
		Player.RunFor(2f);
		Assert.Equal("", pin._pinCode.text);
		Assert.True(pin._hint.gameObject.activeSelf);
	}

	[Fact]
	public void VolumeButtonMutesAndUnmutesMusicAndEffects()
	{
		VolumeButton volume = Object.FindObjectOfType<VolumeButton>();
		AudioSource[] sources = AudioManager.Instance.GetComponentsInChildren<AudioSource>();
		Assert.NotEmpty(sources);
		// One tap mutes every AudioManager source, a second unmutes them all; the button's scale
		// is back to one after the tap's two frames.
		Ui.Tap(volume);
		Assert.All(sources, s => Assert.True(s.mute));
		Assert.Equal(Vector3.one, volume.transform.localScale);
		Ui.Tap(volume);
		Assert.All(sources, s => Assert.False(s.mute));
	}
}

// The consent asked in Brazil on mobile data before the first world bundle downloads.
public class DataUseConsentTests : IDisposable
{
	/// <summary>
	/// There is no constructor, because each case opens the host itself with its own reachability
	/// and country.
	/// </summary>
	public void Dispose()
	{
		Ui.Close();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void BrazilOnMobileDataAsksBeforeTheWorldDownloadAndRefusingQuits(bool agree)
	{
		Settings.InternetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		// Opened without running to the world, so the popup can be caught before the world bundle
		// is requested.
		Ui.Open("BR", false);
		Assert.True(Player.RunUntil(() => Ui.Open<DataUseTextPopup>() != null, 30f));
		Assert.DoesNotContain(ContentServer.Requests, r => r.Contains("bravavoWorld"));
		DataUseTextPopup popup = Ui.Open<DataUseTextPopup>();
		Player.Frame();
		Ui.Tap(agree ? popup._agreeButton : popup._disagreeButton);

		// Agreeing stores 1 under the pref key; refusing leaves 0 and asks the app to quit.
		Assert.Equal(agree ? 1 : 0, PlayerPrefs.GetInt("DataUseTextAgreedIntro", 0));
		Assert.Equal(!agree, Player.QuitRequested);
		if (agree)
		{
			// Only after agreeing does the start go on to the world and request its bundle.
			Assert.True(Start.RunToWorld());
			Assert.Contains(ContentServer.Requests, r => r.Contains("bravavoWorld"));
		}
	}
}
