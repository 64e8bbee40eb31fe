using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MiniJSON;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The subscription jobs through the code as the program joins them, on the unpaid billing stand-ins;
// each test plays Unity's part: it builds the managers and popup prefabs a scene holds and taps.
public class SubscriptionFlowTests : IDisposable
{
	const string PlayUrl = "https://play.google.com/store/apps/details?id=com.syvelix.bravavo";

	static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
	{
		{ "NumbersParentalGateStringSecret", "{0}{1}{2}" }, { "won_free_days_msg", "You won {0} free days" },
		{ "PromocodeCode", "Code" }, { "PromocodeInvalidCodeTitle", "Invalid code" }, { "TelephoneMinLength", "Check the number" },
		{ "KiwiSubscriptionFailedTitle", "Subscription failed" }, { "KiwiRestoreInvalidTitle", "Nothing to restore" },
		{ "CarrierSubscriptionFailed", "Not subscribed" }, { "CarrierBillingSuccessTitle", "Subscribed" },
		{ "AlertPopupOneButtonSubscriptionErrorTitle", "Not cancelled" }, { "AlertPopupOneButtonSubscriptionCancelledTitle", "Cancelled" },
	};

	// The popup prefabs the flows below open, by WindowsManager's field and the popup class.
	static readonly Dictionary<string, Type> Popups = new Dictionary<string, Type>
	{
		{ "_subscriptionPopupWhitePrefab", typeof(SubscriptionPopupWhite) }, { "_subscriptionPopupPurplePrefab", typeof(SubscriptionPopupPurple) },
		{ "_subscriptionPopupOrangePrefab", typeof(SubscriptionPopupOrange) }, { "_subscriptionPopupOrangeGooglePlayPrefab", typeof(SubscriptionPopupOrange) },
		{ "_subscriptionPopupOrangeGooglePlayPartnerRestorePrefab", typeof(SubscriptionPopupOrangePartnerRestore) },
		{ "_subscriptionPopupOrangeFortumoPrefab", typeof(SubscriptionPopupOrange) }, { "_informationPopupPrefab", typeof(InformationPopup) },
		{ "_alertPopupPrefab", typeof(AlertPopup) }, { "_alertPopupOneButtonPrefab", typeof(AlertPopupOneButton) },
		{ "_loadingPopupPrefab", typeof(LoadingPopup) }, { "_promocodeScreenPrefab", typeof(PromocodeScreen) },
		{ "_messagePopupPrefab", typeof(MessagePopup) },
		{ "_carrierBillingPhoneInputOrangePopupPrefab", typeof(CarrierBillingPhoneInputOrangePopup) },
		{ "_carrierBillingRestorePhoneInputOrangePopupPrefab", typeof(CarrierBillingRestorePhoneInputOrangePopup) },
		{ "_carrierBillingPinInputOrangePopupPrefab", typeof(CarrierBillingPinInputOrangePopup) },
		{ "_carrierBillingSuccessBluePopupPrefab", typeof(CarrierBillingSuccessPopup) }, { "_carrierBillingSuccessOrangePopupPrefab", typeof(CarrierBillingSuccessPopup) },
		{ "_waitingBluePopupPrefab", typeof(WaitingPopup) }, { "_waitingOrangePopupPrefab", typeof(WaitingPopup) },
		{ "_subscriptionConfirmationOrangePopup", typeof(SubscriptionConfirmationPopup) },
		{ "_parentalGateOrangePopupPrefab", typeof(ParentalGateOrangePopup) },
	};

	public SubscriptionFlowTests()
	{
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "subs-" + Guid.NewGuid().ToString("N"));
		Player.Reset();
	}

	public void Dispose()
	{
		ContentServer.Stop();
	}

	// ---- scenario

	[Fact]
	public void OpenAndLockedTapEventsReachTheirActions()
	{
		// An earlier launch showed this scenario's first-open offer; the user is locked now.
		PlayerPrefs.SetInt("c102v1FirstOpenKey", 1);
		ScenarioManager scenario = Build("US");

		scenario.HandleOnOpen();
		Player.RunFrames(2);
		Assert.NotNull(Open<ParentalGateOrangePopup>());
		Tap(Open<ParentalGateOrangePopup>()._closeButton);
		Assert.True(Player.RunUntil(() => Open<ParentalGateOrangePopup>() == null, 5));

		scenario.HandleOnClickLockedVideo("dino");
		Player.RunFrames(2);
		Assert.Equal("Unlock every video", Open<SubscriptionPopupOrange>()._layoutComponents._title.text);
	}

	[Fact]
	public void NativeOfferIsHeldBackWhileSubscribed()
	{
		string json = "{\"id\": 1, \"version\": 1, \"events\": [{\"trigger\": \"first_open\", \"action\": \"native_subscription\", \"context\": {\"product_sku\": \"monthly\"}}]}";
		ScenarioManager scenario = Build("US", json, unpaid: false);
		scenario.HandleOnOpen();
		Player.RunFrames(2);
		Assert.Null(Open<ParentalGateOrangePopup>());

		Android.UnitySendMessage("GoogleIABManager", "queryInventorySucceeded", "{\"purchases\": []}");
		Player.RunFrames(2);
		scenario.HandleOnOpen();
		Player.RunFrames(2);
		Assert.NotNull(Open<ParentalGateOrangePopup>());
	}

	[Fact]
	public void PopupWithoutTitleIsNotShown()
	{
		Build("US");
		Dictionary<string, object> context = Context("US", "click_locked_video");
		context.Remove("popup_title");
		Assert.False(ScenarioAction.BuildAction("show_subscription_popup", context).Execute());
		context["popup_title"] = "Unlock";
		Assert.True(ScenarioAction.BuildAction("show_subscription_popup", context).Execute());
	}

	[Fact]
	public void CarrierRetryCheckReadsTheSettingsACarrierOfferStored()
	{
		MethodInfo check = typeof(ScenarioManager).GetMethod("CheckCarrierBillingParameters", BindingFlags.Instance | BindingFlags.NonPublic);
		Assert.False((bool)check.Invoke(Build("US"), null));
		Player.Reset();
		Assert.True((bool)check.Invoke(Build("BR"), null));
	}

	// ---- popups and parental gate

	[Fact]
	public void EachTemplatesPopupIsSetUpAndItsButtonsReachTheParentalGate()
	{
		ContentServer.Start();
		ContentServer.MapHosts();
		Build("BR");
		Dictionary<string, object> context = Context("BR", "click_locked_video");
		foreach (string template in new[] { "white", "purple", "orange", "orangegoogleplay", "orangefortumo", "orangeboku", "orangegoogleplaypartnerrestore" })
			for (int button = 0; button < 2; button++)
			{
				context["template"] = context["popup_title"] = template;
				Assert.True(ScenarioAction.BuildAction("show_subscription_popup", context).Execute());
				Player.RunFrames(2);
				SubscriptionPopup popup = Object.FindObjectsOfType<SubscriptionPopup>().Single();
				Assert.Equal(template, ((dynamic)popup)._layoutComponents._title.text);
				Tap(button == 0 ? popup._dualButton01 : popup._dualButton02);
				Tap(Open<ParentalGateOrangePopup>()._closeButton);
				Assert.True(Player.RunUntil(() => Open<ParentalGateOrangePopup>() == null && Object.FindObjectOfType<SubscriptionPopup>() == null, 3));
			}
		Assert.Contains("/carriers/vivo.png", ContentServer.Requests);
	}

	[Fact]
	public void ParentalGatePassesOnItsDigitsOnlyAndClosesAfterThirtySeconds()
	{
		Build("US");
		int passed = 0;
		WindowsManager.Instance.ShowParentalGateOrangePopup(() => passed++);
		Player.RunFrames(2);
		ParentalGateOrangePopup gate = Open<ParentalGateOrangePopup>();
		Press(gate, gate._randomNumbers.text[1]);
		Player.RunFrames(2);
		Assert.NotNull(Open<ParentalGateOrangePopup>());
		Assert.True(PassGate());
		Assert.Equal(1, passed);

		WindowsManager.Instance.ShowParentalGateOrangePopup(() => passed++);
		Player.RunFrames(2);
		gate = Open<ParentalGateOrangePopup>();
		Press(gate, gate._randomNumbers.text[1]);
		Player.RunFor(29f);
		Assert.NotNull(Open<ParentalGateOrangePopup>());
		Assert.True(Player.RunUntil(() => Open<ParentalGateOrangePopup>() == null, 3));
		Assert.Equal(1, passed);
	}

	// ---- purchase flows

	[Fact]
	public void GoogleFlowEndsInTheStoreLinkMessage()
	{
		ScenarioManager scenario = Build("US");
		scenario.HandleOnClickLockedVideo("dino");
		Player.RunFrames(2);
		Tap(Open<SubscriptionPopupOrange>()._singleButton);
		Assert.True(PassGate());
		Tap(Open<MessagePopup>()._okButton);
		Assert.Equal(new[] { PlayUrl }, Player.OpenedUrls);
		Assert.False(SubscriptionManager.Instance.Subscribed);
	}

	[Fact]
	public void SimAndSmsRoutesFallThroughToThePhonePopup()
	{
		Android.Msisdn = "+55 11 98765-4321";
		Build("BR", carrierBilling: true);
		StartCarrierSubscription();
		Assert.True(Player.RunUntil(() => Open<CarrierBillingPhoneInputOrangePopup>() != null && Open<WaitingPopup>() == null, 3));
		Assert.Equal("11987654321", Call("getAsyncCarrierId").Args[0]);
		Assert.NotNull(Call("sendSMS"));
		Assert.False(SubscriptionManager.Instance.Subscribed);
	}

	[Fact]
	public void PhoneAndPinRouteFailsUnpaidAndSubscribesWhenApproved()
	{
		Android.Billing.PinCaptureSeconds = 1f;
		Build("BR", carrierBilling: true);
		StartCarrierSubscription();
		CarrierBillingPhoneInputOrangePopup phone = Open<CarrierBillingPhoneInputOrangePopup>();
		phone._ddd.text = "11";
		phone._phone.text = "87654321";
		Tap(phone._submitButton);
		Assert.Equal("Check the number", phone._errorMessage.text);

		Android.Billing.CarrierId = "7";
		Tap(phone._submitButton);
		Assert.True(Player.RunUntil(() => Open<CarrierBillingPinInputOrangePopup>() != null, 3));
		Assert.Contains("\"number\":\"987654321\"", (string)Call("subscribe").Args[0]);
		Assert.False(SubmitPin());
		Assert.Equal("Not subscribed", Open<CarrierBillingPinInputOrangePopup>()._errorMessage.text);

		Android.Billing.ApproveCarrierPin = true;
		Assert.True(SubmitPin());
		Assert.Equal(SubscriptionManager.SubscriptionType.Carrier, SubscriptionManager.Instance.CurrentSubscriptionType);
		Assert.Equal("Subscribed", Open<CarrierBillingSuccessPopup>()._title.text);
	}

	[Fact]
	public void FortumoReportsItselfUnsupported()
	{
		ScenarioManager scenario = Build("FR", carrierBilling: true);
		scenario.HandleOnClickLockedVideo("dino");
		Player.RunFrames(2);
		Tap(Open<SubscriptionPopupOrange>()._singleButton);
		Assert.True(PassGate());
		Tap(Open<SubscriptionConfirmationPopup>()._confirmButton);
		Assert.Equal("Subscription failed", Open<MessagePopup>()._title.text);
		Assert.False(SubscriptionManager.Instance.Subscribed);
	}

	[Fact]
	public void BokuFailsUnpaidAndSubscribesWhenApproved()
	{
		// No shipped scenario offers Boku (and GB is no supported location): the carrier offer of
		// the BR one, with Boku's SKU and without its opt-in, for a GB location.
		Build("GB", carrierBilling: true);
		Dictionary<string, object> context = Context("BR", "open_expired", "native_subscription");
		context["product_carrier_sku"] = BokuManager.SKU1;
		context.Remove("optin_title");
		for (int approved = 0; approved < 2; approved++)
		{
			Android.Billing.ApproveBoku = approved == 1;
			Assert.True(ScenarioAction.BuildAction("native_subscription", context).Execute());
			Player.RunFrames(2);
			Assert.True(PassGate());
			Player.RunFrames(2);
			Assert.Null(Open<WaitingPopup>());
			Assert.Equal(approved == 1, SubscriptionManager.Instance.Subscribed);
		}
		Assert.Equal(2, Android.Calls.Count(c => c.Method == "subscribeBoku"));
		Assert.Equal(0, PlayerPrefs.GetInt("BokuPendingSubscriptionKey"));
	}

	// ---- restore and cancel

	[Fact]
	public void CarrierRestoreAsksThePinAndRestoresWhenApproved()
	{
		Android.Billing.PinCaptureSeconds = 1f;
		Android.Billing.CarrierId = "7";
		Build("BR", carrierBilling: true);
		Assert.True(ScenarioAction.BuildAction("show_subscription_popup", Context("BR", "open")).Execute());
		Player.RunFrames(2);
		Tap(Open<SubscriptionPopupOrange>()._clickHere);
		CarrierBillingPhoneInputOrangePopup phone = Open<CarrierBillingPhoneInputOrangePopup>();
		phone._ddd.text = "11";
		phone._phone.text = "987654321";
		Tap(phone._submitButton);
		Assert.True(Player.RunUntil(() => Open<CarrierBillingPinInputOrangePopup>() != null, 3));
		Assert.NotNull(Call("restoreSubscription"));
		Assert.False(SubmitPin());
		Android.Billing.ApproveCarrierPin = true;
		Assert.True(SubmitPin());
		Assert.NotNull(Open<CarrierBillingSuccessPopup>());
	}

	[Fact]
	public void KiwiRestoreTriesEachSkuAndRestoresWhenKiwiHoldsOne()
	{
		ScenarioManager scenario = Build("FR", carrierBilling: true);
		for (int approved = 0; approved < 2; approved++)
		{
			Android.Billing.KiwiSku = approved == 1 ? FortumoManager.SKU2 : null;
			scenario.HandleOnClickLockedVideo("dino");
			Player.RunFrames(2);
			Tap(Open<SubscriptionPopupOrange>()._clickHere);
			Player.RunFrames(2);
			Assert.Equal(approved == 1, SubscriptionManager.Instance.Subscribed);
		}
		Assert.Equal("Nothing to restore", Open<MessagePopup>()._title.text);
		Assert.NotNull(Open<CarrierBillingSuccessPopup>());
		Assert.Equal(4, Android.Calls.Count(c => c.Method == "restoreSubscription"));
	}

	[Fact]
	public void PartnerRestoreSendsTheCarrierAndRestoresWhenApproved()
	{
		Android.Billing.PinCaptureSeconds = 1f;
		ContentServer.Start();
		ContentServer.MapHosts();
		ScenarioManager scenario = Build("BR");
		scenario.HandleOnClickLockedVideo("dino");
		Player.RunFrames(2);
		Tap(Object.FindObjectOfType<RestoreItemController>());
		CarrierBillingRestorePhoneInputOrangePopup phone = Open<CarrierBillingRestorePhoneInputOrangePopup>();
		Assert.Null(Open<SubscriptionPopupOrangePartnerRestore>());
		phone._ddd.text = "11";
		phone._phone.text = "987654321";
		Tap(phone._submitButton);
		Assert.True(Player.RunUntil(() => Open<CarrierBillingPinInputOrangePopup>() != null, 3));
		Assert.Equal("{\"countryCode\":\"55\",\"ddd\":\"11\",\"number\":\"987654321\",\"carrierId\":\"1\"}", Call("partnerRestoreSubscription").Args[0]);
		Assert.False(SubmitPin());
		Android.Billing.ApproveCarrierPin = true;
		Assert.True(SubmitPin());
	}

	[Fact]
	public void CancelIsRefusedUnpaidAndUnsubscribesWhenTheCarrierHoldsOne()
	{
		Build("BR", unpaid: false);
		ListItemSubscriptionPanel row = Inactive<ListItemSubscriptionPanel>();
		Fill(row, row.gameObject, 2);
		row._settingsBackButton.TouchNotification = () => { };
		row.gameObject.SetActive(true);
		for (int approved = 0; approved < 2; approved++)
		{
			Android.Billing.CarrierSubscribed = approved == 1;
			Tap(row._button);
			Tap(Open<AlertPopup>()._rightButton);
			Assert.Equal(approved == 0 ? "Not cancelled" : "Cancelled", Open<AlertPopupOneButton>()._title.text);
			Tap(Open<AlertPopupOneButton>()._button);
			Assert.Equal(approved == 0, SubscriptionManager.Instance.Subscribed);
		}
		Assert.NotNull(Call("synSubscription"));
	}

	// ---- promocode, free days, start checks

	[Fact]
	public void PromocodeIsFormattedCheckedAndAddsFreeDaysWhenApproved()
	{
		Build("BR");
		WindowsManager.Instance.ShowPromocodeScreen();
		Player.RunFrames(2);
		PromocodeScreen screen = Open<PromocodeScreen>();
		UIInput input = screen._promocodeItem._codeInput;
		foreach (string code in new[] { "abc1234", "abcdefghi" })
		{
			input.value = code;
			input.Submit();
			Tap(screen._redeemCodeItem._button);
			Assert.Equal("Invalid code", Open<AlertPopupOneButton>()._title.text);
			Tap(Open<AlertPopupOneButton>()._button);
		}
		Assert.Equal("ABC-DEF-GHI", input.value);
		Assert.Equal("ABC-DEF-GHI", Call("validatePromocode").Args[0]);

		Android.Billing.Promocodes["ABC-DEF-GHI"] = "{\"trial_days\": 30}";
		Tap(screen._redeemCodeItem._button);
		Assert.Equal(30, SubscriptionManager.FreeDaysLeft());
		Assert.Equal("You won 30 free days", Open<InformationPopup>()._message.text);
		Assert.True(Player.RunUntil(() => Open<PromocodeScreen>() == null && Open<LoadingPopup>() == null, 3));
	}

	[Fact]
	public void FreeDaysWonOnResumeAndTheStartTrialMoveTheExpiry()
	{
		ScenarioManager scenario = Build("US");
		Player.Pause(false);
		Player.RunFrames(2);
		Assert.False(SubscriptionManager.Instance.Subscribed);

		Android.Billing.FreeDays = 5;
		Player.Pause(false);
		Player.RunFrames(2);
		Assert.Equal("You won 5 free days", Open<InformationPopup>()._message.text);
		Assert.Equal(5, SubscriptionManager.FreeDaysLeft());

		scenario.HandleOnOpen();
		Assert.Equal(12, SubscriptionManager.FreeDaysLeft());
		Assert.Equal(SubscriptionManager.SubscriptionType.FreeDays, SubscriptionManager.Instance.CurrentSubscriptionType);
	}

	[Fact]
	public void StartChecksLockOnUnpaidAnswersAndSubscribeOnKiwisSku()
	{
		Build("US", unpaid: false);
		Assert.True(SubscriptionManager.Instance.Subscribed);
		// Kiwi found nothing; the start state holds until Google's plugin answers too (no purchase).
		Android.UnitySendMessage("GoogleIABManager", "billingSupported", "");
		Android.UnitySendMessage("GoogleIABManager", "queryInventorySucceeded", "{\"purchases\": []}");
		Player.RunFrames(2);
		Assert.False(SubscriptionManager.Instance.Subscribed);
		Assert.Equal(SubscriptionManager.SubscriptionType.None, SubscriptionManager.Instance.CurrentSubscriptionType);

		Player.Reset();
		Android.Billing.KiwiSku = FortumoManager.SKU1;
		Build("US", unpaid: false);
		Assert.Equal(SubscriptionManager.SubscriptionType.Carrier, SubscriptionManager.Instance.CurrentSubscriptionType);
	}

	// ---- builder and Unity's part

	ScenarioManager Build(string location, string scenario = null, bool carrierBilling = false, bool unpaid = true)
	{
		PlayerPrefs.SetString("CountryCodeKey", location);
		new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();

		LocationProvider provider = Inactive<LocationProvider>();
		provider._supportedLocations = ScriptableObject.CreateInstance<SupportedLocations>();
		provider._supportedLocations._locations = new[] { "US", "GLOBAL", location }.Distinct().Select(code => new LocationData
		{
			_locationCode = code, _locationLanguage = "en-us", _embeddedScenario = new TextAsset(code == location && scenario != null ? scenario : ShippedScenario(code)),
		}).ToArray();
		provider._localizationData = ScriptableObject.CreateInstance<LocalizationData>();
		provider._localizationData._supportedLanguages = new List<string> { "en-us" };
		provider._localizationData._data = Strings.Concat(Enumerable.Range(1, 9).Select(n => new KeyValuePair<string, string>("NumbersParentalGateValue" + n, "" + n)))
			.Select(s => new LocalizationEntry { _key = s.Key, _value = new List<string> { s.Value } }).ToList();
		provider.gameObject.SetActive(true);
		provider.StartCoroutine(provider.ResolveContentLocation(null, null));

		WindowsManager windows = Inactive<WindowsManager>();
		windows._camera = new GameObject("Camera").AddComponent<Camera>();
		windows._windowWrapperPrefab = Prefab(typeof(WindowWrapper)).GetComponent<WindowWrapper>();
		windows._windowWrapperPrefab._collider = windows._windowWrapperPrefab.gameObject.AddComponent<BoxCollider>();
		foreach (FieldInfo field in typeof(WindowsManager).GetFields())
			if (Popups.TryGetValue(field.Name, out Type type))
				field.SetValue(windows, Prefab(type));
		ParentalGateOrangePopup gate = windows._parentalGateOrangePopupPrefab.GetComponent<ParentalGateOrangePopup>();
		gate._keys = Enumerable.Range(1, 9).Select(n => Part<ParentalButton>(gate.gameObject, "Key" + n)).ToList();
		gate._keys.ForEach(key => key._input = gate._keys.IndexOf(key) + 1);
		foreach (string clip in new[] { "LupiMoveIn", "LupiMoveOut", "FadeIn", "FadeOut", "ShakeFast" })
		{
			gate._lupiAnimation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
			gate._contentAnimation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
		}
		windows.gameObject.SetActive(true);

		foreach (Type type in new[] { typeof(SubscriptionManager), typeof(KiwiManager), typeof(CarrierIABManager), typeof(GoogleIABManager), typeof(InAppBillingEventListener), typeof(BokuManager), typeof(FortumoManager), typeof(DownloadManager) })
			new GameObject(type.Name).AddComponent(type);
		ScenarioManager scenarioManager = new GameObject("ScenarioManager").AddComponent<ScenarioManager>();
		scenarioManager._enableCarrierBilling = carrierBilling;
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

	static string ShippedScenario(string code, [CallerFilePath] string source = "")
	{
		string file = Path.Combine(Path.GetDirectoryName(source), "..", "host", "Assets", "Scenarios", code + ".json");
		return File.ReadAllText(File.Exists(file) ? file : Path.Combine(Path.GetDirectoryName(file), "GLOBAL.json"));
	}

	static T Inactive<T>() where T : Component
	{
		GameObject owner = new GameObject(typeof(T).Name);
		owner.SetActive(false);
		return owner.AddComponent<T>();
	}

	// A popup prefab as its asset holds it: the popup (with its panel) on the root, and every
	// serialised field it leaves empty filled as Unity reads it: a child carrying that type (buttons
	// with a collider), another prefab for "...Prefab", a [Serializable] class, "", an empty list.
	internal static GameObject Prefab(Type type)
	{
		GameObject prefab = Player.NewPrefab(type.Name);
		prefab.AddComponent<UIPanel>();
		Fill(prefab.AddComponent(type), prefab, 3);
		return prefab;
	}

	static T Part<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		T part = child.AddComponent<T>();
		Fill(part, child, 2);
		return part;
	}

	static void Fill(object target, GameObject owner, int depth)
	{
		for (Type type = target.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				Type kind = field.FieldType;
				if (field.GetValue(target) != null || depth == 0)
					continue;
				GameObject child = null;
				if (kind == typeof(GameObject) || typeof(Component).IsAssignableFrom(kind) && !kind.IsAbstract)
				{
					child = field.Name.EndsWith("Prefab") ? Player.NewPrefab(field.Name) : new GameObject(field.Name);
					if (!field.Name.EndsWith("Prefab"))
						child.transform.SetParent(owner.transform);
				}
				if (kind == typeof(GameObject))
					field.SetValue(target, child);
				else if (kind == typeof(Transform))
					field.SetValue(target, child.transform);
				else if (child != null)
				{
					Component part = child.AddComponent(kind);
					if (part is Clickable || part is RestoreItemController)
						child.AddComponent<BoxCollider>();
					Fill(part, child, depth - 1);
					field.SetValue(target, part);
				}
				else if (kind == typeof(string))
					field.SetValue(target, "");
				else if (kind.IsArray)
					field.SetValue(target, Array.CreateInstance(kind.GetElementType(), 0));
				else if (kind.IsGenericType && kind.GetGenericTypeDefinition() == typeof(List<>) || kind.IsClass && kind.IsDefined(typeof(SerializableAttribute)) && kind.GetConstructor(Type.EmptyTypes) != null)
				{
					object layout = Activator.CreateInstance(kind);
					Fill(layout, owner, depth - 1);
					field.SetValue(target, layout);
				}
			}
	}

	// A scenario event's context from the shipped scenario of a location.
	static Dictionary<string, object> Context(string location, string trigger, string action = "show_subscription_popup")
	{
		List<object> events = (List<object>)((Dictionary<string, object>)Json.Deserialize(ShippedScenario(location)))["events"];
		return (Dictionary<string, object>)events.Cast<Dictionary<string, object>>().First(e => (string)e["trigger"] == trigger && (string)e["action"] == action)["context"];
	}

	// The carrier offer of the shipped BR scenario: its popup, its button, the gate, the opt-in.
	static void StartCarrierSubscription()
	{
		Assert.True(ScenarioAction.BuildAction("show_subscription_popup", Context("BR", "open")).Execute());
		Player.RunFrames(2);
		Tap(Open<SubscriptionPopupOrange>()._singleButton);
		Assert.True(PassGate());
		Tap(Open<SubscriptionConfirmationPopup>()._confirmButton);
	}

	// Types a PIN into the open PIN popup; true when it then closes.
	static bool SubmitPin()
	{
		CarrierBillingPinInputOrangePopup pin = Open<CarrierBillingPinInputOrangePopup>();
		pin._pinCode.text = "1234";
		Tap(pin._submitButton);
		Player.RunFrames(2);
		return Open<CarrierBillingPinInputOrangePopup>() == null && SubscriptionManager.Instance.Subscribed;
	}

	static AndroidCall Call(string method)
	{
		return Android.Calls.LastOrDefault(c => c.Method == method);
	}

	static T Open<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().LastOrDefault(popup => popup.GetType() == typeof(T));
	}

	static void Tap(Component button)
	{
		Player.Click(button.gameObject);
		Player.RunFrames(2);
	}

	static void Press(ParentalGateOrangePopup gate, char digit)
	{
		Player.Click(gate._keys[digit - '1'].gameObject);
	}

	// Types the three digits the open gate shows; true when it then closes.
	static bool PassGate()
	{
		ParentalGateOrangePopup gate = Open<ParentalGateOrangePopup>();
		foreach (char digit in gate._randomNumbers.text)
			Press(gate, digit);
		return Player.RunUntil(() => Open<ParentalGateOrangePopup>() == null, 3);
	}
}
