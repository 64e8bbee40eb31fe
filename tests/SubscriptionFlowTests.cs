/*
 * Drives subscription flows end to end. Scenario events open popups, their buttons pass the
 * parental gate, and each billing route ends in a subscribed or locked state. Build opens the
 * entry scene for a location, resolves its content, waits for the scenario and the subscription
 * check, and by default answers the store inventory with no purchase. Context pulls an event's
 * context from a shipped scenario so tests can alter it. StartCarrierSubscription, SubmitPin and
 * Call hold the shared carrier steps and the lookup of recorded Android calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BravaVo.Host;
using MiniJSON;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The subscription flows through the code as the program joins them, on the unpaid billing stand-ins;
// each test opens the host's entry scene (its managers and popup prefabs) with a saved location and
// taps.
public class SubscriptionFlowTests : IDisposable
{
	/// <summary>
	/// The store page that the message popup opens at the end of the store flow.
	/// </summary>
	const string PlayUrl = "https://play.google.com/store/apps/details?id=com.syvelix.bravavo";

	public void Dispose()
	{
		Ui.Close();
	}

	// ---- scenario

	[Fact]
	public void OpenAndLockedTapEventsReachTheirActions()
	{
		// An earlier launch showed this scenario's first-open offer; the user is locked now.
		ScenarioManager scenario = Build("US", before: () => PlayerPrefs.SetInt("c102v1FirstOpenKey", 1));

		// Opening while locked brings up the parental gate.
		scenario.HandleOnOpen();
		Player.RunFrames(2);
		Assert.NotNull(Ui.Open<ParentalGateOrangePopup>());
		Ui.Tap(Ui.Open<ParentalGateOrangePopup>()._closeButton);
		// The gate takes some frames to close, so frames run for up to five seconds.
		Assert.True(Player.RunUntil(() => Ui.Open<ParentalGateOrangePopup>() == null, 5));

		scenario.HandleOnClickLockedVideo("dino");
		Player.RunFrames(2);
		// A locked-video tap shows the orange popup with the scenario's title.
		Assert.Equal("Unlock every video", Ui.Open<SubscriptionPopupOrange>()._layoutComponents._title.text);
	}

	[Fact]
	public void NativeOfferIsHeldBackWhileSubscribed()
	{
		// A one-event scenario whose only first_open action is the native subscription for the
		// monthly sku.
		string json = "{\"id\": 1, \"version\": 1, \"events\": [{\"trigger\": \"first_open\", \"action\": \"native_subscription\", \"context\": {\"product_sku\": \"monthly\"}}]}";
		// With unpaid false the empty inventory answer is not sent, so the start state still
		// counts as subscribed.
		ScenarioManager scenario = Build("US", json, unpaid: false);
		scenario.HandleOnOpen();
		Player.RunFrames(2);
		// While subscribed, the native offer shows nothing.
		Assert.Null(Ui.Open<ParentalGateOrangePopup>());

		// Once the inventory reports no purchase the user is locked, and the same open event then
		// shows the gate.
		Android.UnitySendMessage("GoogleIABManager", "queryInventorySucceeded", "{\"purchases\": []}");
		Player.RunFrames(2);
		scenario.HandleOnOpen();
		Player.RunFrames(2);
		Assert.NotNull(Ui.Open<ParentalGateOrangePopup>());
	}

	[Fact]
	public void PopupWithoutTitleIsNotShown()
	{
		Build("US");
		Dictionary<string, object> context = Context("US", "click_locked_video");
		context.Remove("popup_title");
		// Without popup_title the action refuses to run and returns false; once a title is set it
		// runs.
		Assert.False(ScenarioAction.BuildAction("show_subscription_popup", context).Execute());
		context["popup_title"] = "Unlock";
		Assert.True(ScenarioAction.BuildAction("show_subscription_popup", context).Execute());
	}

	[Fact]
	public void PopupWithoutItsFirstButtonShowsTheOthers()
	{
		Build("US");
		Dictionary<string, object> context = Context("US", "open");
		// With the first button's sku removed, the popup is still fully shown at alpha 1, with the
		// yearly offer on the second triple button.
		context.Remove("popup_button_1_sku");
		Assert.True(ScenarioAction.BuildAction("show_subscription_popup", context).Execute());
		Player.RunFrames(2);
		SubscriptionPopupWhite popup = Ui.Open<SubscriptionPopupWhite>();
		Assert.Equal(1f, popup._panel.alpha);
		Assert.Contains(popup._tripleButton02.GetComponentsInChildren<UILabel>(), label => label.text.Contains("Yearly"));
	}

	[Fact]
	public void CarrierRetryCheckReadsTheSettingsACarrierOfferStored()
	{
		// The private check is reached by reflection. It returns false for US and true for BR.
		MethodInfo check = typeof(ScenarioManager).GetMethod("CheckCarrierBillingParameters", BindingFlags.Instance | BindingFlags.NonPublic);
		Assert.False((bool)check.Invoke(Build("US"), null));
		Assert.True((bool)check.Invoke(Build("BR"), null));
	}

	[Fact]
	public void ShopCartShowsWhenLockedAndItsTapReachesItsOwnOffer()
	{
		// The host's start in GLOBAL (its scenario has a shop cart offer); an earlier launch ran the
		// first-open trial. Google's plugin finds no purchase before the world opens.
		Ui.Open("GLOBAL", false, () => PlayerPrefs.SetInt("c100v1FirstOpenKey", 1));
		// The empty inventory is sent only after checkSubscriptions has been called.
		Assert.True(Player.RunUntil(() => Android.Calls.Exists(c => c.Method == "checkSubscriptions"), 10));
		Android.UnitySendMessage("GoogleIABManager", "queryInventorySucceeded", "{\"purchases\": []}");
		// The start then runs on to the world with the user still locked.
		Assert.True(Start.RunToWorld());
		Assert.False(SubscriptionManager.Instance.Subscribed);
		// A gate is open on reaching the world, and it is closed before the cart is checked.
		Ui.Tap(Ui.Open<ParentalGateOrangePopup>()._closeButton);
		Assert.True(Player.RunUntil(() => Ui.Open<ParentalGateOrangePopup>() == null, 3));

		Assert.True(ShopCartButton.Instance.gameObject.activeSelf);
		// The cart button shows while locked. Its tap opens the offer popup, sets ShopCart as the
		// origin and logs click_shop_cart.
		Ui.Tap(ShopCartButton.Instance);
		Assert.Equal("Unlock every video", Ui.Open<SubscriptionPopupOrange>()._layoutComponents._title.text);
		Assert.Equal(SubscriptionUtils.OriginType.ShopCart, SubscriptionUtils.Origin);
		Assert.Contains(File.ReadAllLines(Android.AnalyticsLogPath), l => l.Contains("scenario_event/click_shop_cart"));
	}

	// ---- popups and parental gate

	[Fact]
	public void EachTemplatesPopupIsSetUpAndItsButtonsReachTheParentalGate()
	{
		Build("BR");
		Dictionary<string, object> context = Context("BR", "click_locked_video");
		// Every template is tried with both dual buttons, 14 popups in all. The title is set to
		// the template name so each popup can be told apart.
		foreach (string template in new[] { "white", "purple", "orange", "orangegoogleplay", "orangefortumo", "orangeboku", "orangegoogleplaypartnerrestore" })
			for (int button = 0; button < 2; button++)
			{
				context["template"] = context["popup_title"] = template;
				Assert.True(ScenarioAction.BuildAction("show_subscription_popup", context).Execute());
				Player.RunFrames(2);
				// Single fails if the previous popup was not destroyed.
				SubscriptionPopup popup = Object.FindObjectsOfType<SubscriptionPopup>().Single();
				// Read through dynamic, so _layoutComponents is resolved on the popup's runtime
				// type.
				Assert.Equal(template, ((dynamic)popup)._layoutComponents._title.text);
				SubscriptionButton buy = button == 0 ? popup._dualButton01 : popup._dualButton02;
				string[] labels = buy.GetComponentsInChildren<UILabel>().Select(label => label.text).ToArray();
				// Each button shows both its text lines, from the context keys
				// popup_button_N_text_a and _b, where N is 1 or 2.
				Assert.Contains(labels, text => text.Contains((string)context["popup_button_" + (button + 1) + "_text_a"]));
				Assert.Contains(labels, text => text.Contains((string)context["popup_button_" + (button + 1) + "_text_b"]));
				Ui.Tap(buy);
				// Buying leads to the gate, and closing the gate must also close the popup.
				Ui.Tap(Ui.Open<ParentalGateOrangePopup>()._closeButton);
				Assert.True(Player.RunUntil(() => Ui.Open<ParentalGateOrangePopup>() == null && Object.FindObjectOfType<SubscriptionPopup>() == null, 3));
			}
		// BR's popups fetch a carrier logo image from the content server.
		Assert.Contains("/carriers/vivo.png", ContentServer.Requests);
	}

	[Fact]
	public void ParentalGatePassesOnItsDigitsOnlyAndClosesAfterThirtySeconds()
	{
		Build("US");
		int passed = 0;
		WindowsManager.Instance.ShowParentalGateOrangePopup(() => passed++);
		Player.RunFrames(2);
		ParentalGateOrangePopup gate = Ui.Open<ParentalGateOrangePopup>();
		// A single press on one character of the shown number leaves the gate open.
		Ui.Press(gate, gate._randomNumbers.text[1]);
		Player.RunFrames(2);
		Assert.NotNull(Ui.Open<ParentalGateOrangePopup>());
		// PassGate passes the gate, which runs the callback once.
		Assert.True(Ui.PassGate());
		Assert.Equal(1, passed);

		WindowsManager.Instance.ShowParentalGateOrangePopup(() => passed++);
		Player.RunFrames(2);
		gate = Ui.Open<ParentalGateOrangePopup>();
		Ui.Press(gate, gate._randomNumbers.text[1]);
		// After a press and 29 seconds the gate is still open. Within three more seconds it closes
		// on its own without calling back.
		Player.RunFor(29f);
		Assert.NotNull(Ui.Open<ParentalGateOrangePopup>());
		Assert.True(Player.RunUntil(() => Ui.Open<ParentalGateOrangePopup>() == null, 3));
		Assert.Equal(1, passed);
	}

	// ---- purchase flows

	[Fact]
	public void GoogleFlowEndsInTheStoreLinkMessage()
	{
		ScenarioManager scenario = Build("US");
		scenario.HandleOnClickLockedVideo("dino");
		Player.RunFrames(2);
		// The single button of the US offer goes through the gate to a message popup whose OK
		// opens the store page, and nothing is subscribed.
		Ui.Tap(Ui.Open<SubscriptionPopupOrange>()._singleButton);
		Assert.True(Ui.PassGate());
		Ui.Tap(Ui.Open<MessagePopup>()._okButton);
		Assert.Equal(new[] { PlayUrl }, Player.OpenedUrls);
		Assert.False(SubscriptionManager.Instance.Subscribed);
	}

	[Fact]
	public void SimAndSmsRoutesFallThroughToThePhonePopup()
	{
		Build("BR");
		// A formatted MSISDN is given so that the normalised digits can be checked.
		Android.Msisdn = "+55 11 98765-4321";
		StartCarrierSubscription();
		Assert.True(Player.RunUntil(() => Ui.Open<CarrierBillingPhoneInputOrangePopup>() != null && Ui.Open<WaitingPopup>() == null, 3));
		// The carrier lookup gets the number without the country code, spaces and dash: "+55 11
		// 98765-4321" gives "11987654321".
		Assert.Equal("11987654321", Call("getAsyncCarrierId").Args[0]);
		// The SMS route is tried as well, and with nothing approved the flow falls back to the
		// phone popup.
		Assert.NotNull(Call("sendSMS"));
		Assert.False(SubscriptionManager.Instance.Subscribed);
	}

	// With the SIM's charge approved: the PIN request where the carrier is found, else the SMS.
	[Theory]
	[InlineData("7", "sendPincode")]
	[InlineData(null, "sendSMS")]
	public void SimRouteSubscribesByThePinRequestOrTheSmsWhenApproved(string carrierId, string route)
	{
		Build("BR");
		Android.Msisdn = "+55 11 98765-4321";
		Android.Billing.CarrierId = carrierId;
		// The SIM charge is approved, so the flow ends in the one-button alert instead of the
		// phone popup.
		Android.Billing.ApproveCarrierSim = true;
		StartCarrierSubscription();
		Assert.True(Player.RunUntil(() => Ui.Open<SubscriptionAlertPopupOneButton>() != null && Ui.Open<WaitingPopup>() == null, 3));
		// Exactly one of the two routes is used: sendPincode when a carrier id is found, and
		// sendSMS when none is.
		Assert.Equal(new[] { route }, Android.Calls.Select(c => c.Method).Where(m => m == "sendPincode" || m == "sendSMS"));
		Assert.Equal(SubscriptionManager.SubscriptionType.Carrier, SubscriptionManager.Instance.CurrentSubscriptionType);
		Assert.Null(Ui.Open<CarrierBillingPhoneInputOrangePopup>());
	}

	[Fact]
	public void PhoneAndPinRouteFailsUnpaidAndSubscribesWhenApproved()
	{
		Build("BR");
		// The PIN capture wait is shortened to one second.
		Android.Billing.PinCaptureSeconds = 1f;
		CarrierBillingPhoneInputOrangePopup phone = StartCarrierSubscription("1187654321");
		// This ten-digit number is refused on the first submit with the minimum-length message.
		Assert.Equal(Ui.Text("TelephoneMinLength"), phone._errorMessage.text);

		Android.Billing.CarrierId = "7";
		// With a carrier id set, submitting the same popup again reaches the PIN popup.
		Ui.Tap(phone._submitButton);
		Assert.True(Player.RunUntil(() => Ui.Open<CarrierBillingPinInputOrangePopup>() != null, 3));
		// The eight digits after DDD "11" are sent with a leading 9, as "987654321".
		Assert.Contains("\"number\":\"987654321\"", (string)Call("subscribe").Args[0]);
		// The PIN is refused while the carrier PIN is not approved, and the popup shows the
		// failure text.
		Assert.False(SubmitPin());
		Assert.Equal(Ui.Text("CarrierSubscriptionFailed"), Ui.Open<CarrierBillingPinInputOrangePopup>()._errorMessage.text);

		// With the PIN approved, the next submit in the same popup subscribes through the carrier
		// and shows the success popup.
		Android.Billing.ApproveCarrierPin = true;
		Assert.True(SubmitPin());
		Assert.Equal(SubscriptionManager.SubscriptionType.Carrier, SubscriptionManager.Instance.CurrentSubscriptionType);
		Assert.Equal(Ui.Text("CarrierBillingSuccessTitle"), Ui.Open<CarrierBillingSuccessPopup>()._title.text);
	}

	[Fact]
	public void PinNotReceivedResendsToTheSameNumberOrGoesBackToThePhone()
	{
		Build("BR");
		Android.Billing.PinCaptureSeconds = 1f;
		Android.Billing.CarrierId = "7";
		CarrierBillingPhoneInputOrangePopup phone = StartCarrierSubscription("11987654321");
		Assert.True(Player.RunUntil(() => Ui.Open<CarrierBillingPinInputOrangePopup>() != null, 3));
		// The first subscribe payload, kept to compare with the resend.
		string sent = (string)Call("subscribe").Args[0];

		// Resend: the same number is submitted to the carrier again, which asks for the PIN again.
		Ui.Tap(Ui.Open<CarrierBillingPinInputOrangePopup>()._pinCodeNotReceivedButton);
		Ui.Tap(Ui.Open<CarrierBillingPinNotReceivedOrangePopup>()._resendPinCode);
		// The resend repeats the identical payload.
		Assert.Equal(new[] { sent, sent }, Android.Calls.Where(c => c.Method == "subscribe").Select(c => (string)c.Args[0]));
		Assert.True(Player.RunUntil(() => Ui.Open<CarrierBillingPinInputOrangePopup>() != null && Ui.Open<CarrierBillingPinNotReceivedOrangePopup>() == null && Ui.Open<CarrierBillingPhoneInputOrangePopup>() == null, 3));

		// Correct phone: the phone popup again, holding the number, nothing sent.
		Ui.Tap(Ui.Open<CarrierBillingPinInputOrangePopup>()._pinCodeNotReceivedButton);
		// Correct phone returns to the phone popup with the DDD and the number split back out, and
		// no further subscribe call is made.
		Ui.Tap(Ui.Open<CarrierBillingPinNotReceivedOrangePopup>()._correctPhone);
		Assert.True(Player.RunUntil(() => Ui.Open<CarrierBillingPinInputOrangePopup>() == null && Ui.Open<CarrierBillingPinNotReceivedOrangePopup>() == null, 3));
		phone = Ui.Open<CarrierBillingPhoneInputOrangePopup>();
		Assert.Equal("11", phone._ddd.text);
		Assert.Equal("987654321", phone._phone.text);
		Assert.Equal(2, Android.Calls.Count(c => c.Method == "subscribe"));
		Assert.False(SubscriptionManager.Instance.Subscribed);
	}

	[Fact]
	public void FortumoReportsItselfUnsupported()
	{
		ScenarioManager scenario = Build("FR");
		scenario.HandleOnClickLockedVideo("dino");
		Player.RunFrames(2);
		// The FR offer goes through the gate and the confirmation, then reports failure in a
		// message popup.
		Ui.Tap(Ui.Open<SubscriptionPopupOrange>()._singleButton);
		Assert.True(Ui.PassGate());
		Ui.Tap(Ui.Open<SubscriptionConfirmationPopup>()._confirmButton);
		Assert.Equal(Ui.Text("KiwiSubscriptionFailedTitle"), Ui.Open<MessagePopup>()._title.text);
		Assert.False(SubscriptionManager.Instance.Subscribed);
	}

	[Fact]
	public void BokuFailsUnpaidAndSubscribesWhenApproved()
	{
		// GB's offer on a locked video: its popup's buy button, the gate, then Boku.
		ScenarioManager scenario = Build("GB");
		for (int approved = 0; approved < 2; approved++)
		{
			// The first pass is unapproved and the second approved, and both go through the same
			// popup, gate and route.
			Android.Billing.ApproveBoku = approved == 1;
			scenario.HandleOnClickLockedVideo("dino");
			Player.RunFrames(2);
			Ui.Tap(Ui.Open<SubscriptionPopupOrange>()._singleButton);
			Assert.True(Ui.PassGate());
			Player.RunFrames(2);
			// No waiting popup remains after the answer.
			Assert.Null(Ui.Open<WaitingPopup>());
			Assert.Equal(approved == 1, SubscriptionManager.Instance.Subscribed);
		}
		Assert.Equal(2, Android.Calls.Count(c => c.Method == "subscribeBoku"));
		// Both passes call subscribeBoku, and the pending flag is back at 0 afterwards.
		Assert.Equal(0, PlayerPrefs.GetInt("BokuPendingSubscriptionKey"));
	}

	// ---- restore

	[Fact]
	public void CarrierRestoreAsksThePinAndRestoresWhenApproved()
	{
		Build("BR");
		Android.Billing.PinCaptureSeconds = 1f;
		Android.Billing.CarrierId = "7";
		// The popup of the BR open event, whose click-here link starts the carrier restore through
		// the phone popup.
		Assert.True(ScenarioAction.BuildAction("show_subscription_popup", Context("BR", "open")).Execute());
		Player.RunFrames(2);
		Ui.Tap(Ui.Open<SubscriptionPopupOrange>()._clickHere);
		CarrierBillingPhoneInputOrangePopup phone = Ui.Open<CarrierBillingPhoneInputOrangePopup>();
		Ui.Type(phone._keyboard, "11987654321");
		Ui.Tap(phone._submitButton);
		Assert.True(Player.RunUntil(() => Ui.Open<CarrierBillingPinInputOrangePopup>() != null, 3));
		// The submit calls restoreSubscription rather than subscribe.
		Assert.NotNull(Call("restoreSubscription"));
		Assert.False(SubmitPin());
		Android.Billing.ApproveCarrierPin = true;
		Assert.True(SubmitPin());
		Assert.NotNull(Ui.Open<CarrierBillingSuccessPopup>());
	}

	[Fact]
	public void KiwiRestoreTriesEachSkuAndRestoresWhenKiwiHoldsOne()
	{
		ScenarioManager scenario = Build("FR");
		for (int approved = 0; approved < 2; approved++)
		{
			// FortumoManager.SKU2 is held only in the second pass. Four calls over two passes fit
			// two skus tried in each pass.
			Android.Billing.KiwiSku = approved == 1 ? FortumoManager.SKU2 : null;
			scenario.HandleOnClickLockedVideo("dino");
			Player.RunFrames(2);
			Ui.Tap(Ui.Open<SubscriptionPopupOrange>()._clickHere);
			Player.RunFrames(2);
			Assert.Equal(approved == 1, SubscriptionManager.Instance.Subscribed);
		}
		// The first pass left the invalid-restore message open and the second the success popup,
		// and both are still found.
		Assert.Equal(Ui.Text("KiwiRestoreInvalidTitle"), Ui.Open<MessagePopup>()._title.text);
		Assert.NotNull(Ui.Open<CarrierBillingSuccessPopup>());
		Assert.Equal(4, Android.Calls.Count(c => c.Method == "restoreSubscription"));
	}

	[Fact]
	public void PartnerRestoreSendsTheCarrierAndRestoresWhenApproved()
	{
		ScenarioManager scenario = Build("BR");
		Android.Billing.PinCaptureSeconds = 1f;
		scenario.HandleOnClickLockedVideo("dino");
		Player.RunFrames(2);
		// The restore item opens the restore phone popup, and the partner-restore popup is no
		// longer found.
		Ui.Tap(Object.FindObjectOfType<RestoreItemController>());
		CarrierBillingRestorePhoneInputOrangePopup phone = Ui.Open<CarrierBillingRestorePhoneInputOrangePopup>();
		Assert.Null(Ui.Open<SubscriptionPopupOrangePartnerRestore>());
		Ui.Type(phone._keyboard, "11987654321");
		Ui.Tap(phone._submitButton);
		Assert.True(Player.RunUntil(() => Ui.Open<CarrierBillingPinInputOrangePopup>() != null, 3));
		// The payload splits the typed number into DDD "11" and number "987654321", adds country
		// code "55" and sends carrier id "1".
		Assert.Equal("{\"countryCode\":\"55\",\"ddd\":\"11\",\"number\":\"987654321\",\"carrierId\":\"1\"}", Call("partnerRestoreSubscription").Args[0]);
		Assert.False(SubmitPin());
		Android.Billing.ApproveCarrierPin = true;
		Assert.True(SubmitPin());
	}

	// ---- promocode, free days, start checks

	[Fact]
	public void PromocodeIsFormattedCheckedAndAddsFreeDaysWhenApproved()
	{
		Build("BR");
		WindowsManager.Instance.ShowPromocodeScreen();
		Player.RunFrames(2);
		PromocodeScreen screen = Ui.Open<PromocodeScreen>();
		UIInput input = screen._promocodeItem._codeInput;
		foreach (string code in new[] { "abc1234", "abcdefghi" })
		{
			input.value = code;
			// Submit formats the input before redeeming. A seven-character code and an unknown
			// code both give the invalid-code title.
			input.Submit();
			Ui.Tap(screen._redeemCodeItem._button);
			Assert.Equal(Ui.Text("PromocodeInvalidCodeTitle"), Ui.Open<AlertPopupOneButton>()._title.text);
			Ui.Tap(Ui.Open<AlertPopupOneButton>()._button);
		}
		// Nine letters are upper-cased and grouped by three, so "abcdefghi" becomes "ABC-DEF-GHI",
		// and that is the code sent for validation.
		Assert.Equal("ABC-DEF-GHI", input.value);
		Assert.Equal("ABC-DEF-GHI", Call("validatePromocode").Args[0]);

		// Once the code is known with 30 trial days, redeeming adds 30 free days, shows the
		// won-days message and then closes the screen.
		Android.Billing.Promocodes["ABC-DEF-GHI"] = "{\"trial_days\": 30}";
		Ui.Tap(screen._redeemCodeItem._button);
		Assert.Equal(30, SubscriptionManager.FreeDaysLeft());
		Assert.Equal(string.Format(Ui.Text("won_free_days_msg"), 30), Ui.Open<InformationPopup>()._message.text);
		Assert.True(Player.RunUntil(() => Ui.Open<PromocodeScreen>() == null && Ui.Open<LoadingPopup>() == null, 3));
	}

	[Fact]
	public void FreeDaysWonOnResumeAndTheStartTrialMoveTheExpiry()
	{
		ScenarioManager scenario = Build("US");
		// A resume with no free days on offer changes nothing.
		Player.Pause(false);
		Player.RunFrames(2);
		Assert.False(SubscriptionManager.Instance.Subscribed);

		// This resume grants 5 days and shows the won-days message.
		Android.Billing.FreeDays = 5;
		Player.Pause(false);
		Player.RunFrames(2);
		Assert.Equal(string.Format(Ui.Text("won_free_days_msg"), 5), Ui.Open<InformationPopup>()._message.text);
		Assert.Equal(5, SubscriptionManager.FreeDaysLeft());

		scenario.HandleOnOpen();
		// The open event's start trial adds 7 more days, so 5 becomes 12 and the type turns to
		// FreeDays.
		Assert.Equal(12, SubscriptionManager.FreeDaysLeft());
		Assert.Equal(SubscriptionManager.SubscriptionType.FreeDays, SubscriptionManager.Instance.CurrentSubscriptionType);
	}

	[Fact]
	public void StartChecksLockOnUnpaidAnswersAndSubscribeOnKiwisSku()
	{
		Build("US", unpaid: false);
		// Without the empty inventory answer, the start state reads as subscribed.
		Assert.True(SubscriptionManager.Instance.Subscribed);
		// Kiwi found nothing; the start state holds until Google's plugin answers too (no purchase).
		Android.UnitySendMessage("GoogleIABManager", "billingSupported", "");
		Android.UnitySendMessage("GoogleIABManager", "queryInventorySucceeded", "{\"purchases\": []}");
		Player.RunFrames(2);
		Assert.False(SubscriptionManager.Instance.Subscribed);
		Assert.Equal(SubscriptionManager.SubscriptionType.None, SubscriptionManager.Instance.CurrentSubscriptionType);

		// With FortumoManager.SKU1 held before the start, the type becomes Carrier even for US.
		Build("US", unpaid: false, before: () => Android.Billing.KiwiSku = FortumoManager.SKU1);
		Assert.Equal(SubscriptionManager.SubscriptionType.Carrier, SubscriptionManager.Instance.CurrentSubscriptionType);
	}

	// ---- builder

	// The host's entry scene with the location saved and its start held back (no loader, no world): the
	// saved location resolved as the loader does, with its shipped scenario or the one given.
	ScenarioManager Build(string location, string scenario = null, bool unpaid = true, Action before = null)
	{
		Ui.Open(location, false, before);
		Object.FindObjectOfType<ApplicationStartup>().gameObject.SetActive(false);
		LocationProvider provider = LocationProvider.Instance;
		if (scenario != null)
			provider.GetContentCountryFromPlayerPrefs()._embeddedScenario = new TextAsset(scenario);
		// Resolution runs as a coroutine with both callbacks null.
		provider.StartCoroutine(provider.ResolveContentLocation(null, null));
		ScenarioManager scenarioManager = ScenarioManager.Instance;
		// Waits up to five seconds for the scenario to be processed and the subscription check to
		// be called.
		Assert.True(Player.RunUntil(() => scenarioManager.ScenarioProcessed && Android.Calls.Exists(c => c.Method == "checkSubscriptions"), 5));
		Player.RunFrames(2);
		if (unpaid)
		{
			// Google's inventory, as its plugin answers with no purchase.
			Android.UnitySendMessage("GoogleIABManager", "queryInventorySucceeded", "{\"purchases\": []}");
			Player.RunFrames(2);
			Assert.False(SubscriptionManager.Instance.Subscribed);
		}
		return scenarioManager;
	}

	// A scenario event's context from the shipped scenario of a location.
	static Dictionary<string, object> Context(string location, string trigger, string action = "show_subscription_popup")
	{
		// MiniJSON yields dictionaries and lists of objects, hence the casts. First throws when no
		// event has both the trigger and the action.
		List<object> events = (List<object>)((Dictionary<string, object>)Json.Deserialize(Ui.Scenario(location)))["events"];
		return (Dictionary<string, object>)events.Cast<Dictionary<string, object>>().First(e => (string)e["trigger"] == trigger && (string)e["action"] == action)["context"];
	}

	// The carrier offer of the shipped BR scenario: its popup, its button, the gate, the opt-in.
	static void StartCarrierSubscription()
	{
		// Uses the BR open event whatever location was built.
		Assert.True(ScenarioAction.BuildAction("show_subscription_popup", Context("BR", "open")).Execute());
		Player.RunFrames(2);
		Ui.Tap(Ui.Open<SubscriptionPopupOrange>()._singleButton);
		Assert.True(Ui.PassGate());
		Ui.Tap(Ui.Open<SubscriptionConfirmationPopup>()._confirmButton);
	}

	// Goes on to the phone popup and submits the number (area code first) typed on its keypad.
	static CarrierBillingPhoneInputOrangePopup StartCarrierSubscription(string number)
	{
		StartCarrierSubscription();
		CarrierBillingPhoneInputOrangePopup phone = Ui.Open<CarrierBillingPhoneInputOrangePopup>();
		Ui.Type(phone._keyboard, number);
		Ui.Tap(phone._submitButton);
		return phone;
	}

	// Types a PIN into the open PIN popup; true when it then closes.
	static bool SubmitPin()
	{
		CarrierBillingPinInputOrangePopup pin = Ui.Open<CarrierBillingPinInputOrangePopup>();
		Ui.Type(pin._keyboard, "1234");
		Ui.Tap(pin._submitButton);
		Player.RunFrames(2);
		// True needs both the popup closing and a subscription; a rejected PIN leaves the popup
		// open.
		return Ui.Open<CarrierBillingPinInputOrangePopup>() == null && SubscriptionManager.Instance.Subscribed;
	}

	static AndroidCall Call(string method)
	{
		// The last matching call, or null when none was made.
		return Android.Calls.LastOrDefault(c => c.Method == method);
	}
}
