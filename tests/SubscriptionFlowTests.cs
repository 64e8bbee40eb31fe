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
		{ "CarrierSubscriptionFailed", "Not subscribed" }, { "ErrorOcurred", "Error" }, { "CarrierBillingSuccessTitle", "Subscribed" },
		{ "AlertPopupOneButtonSubscriptionErrorTitle", "Not cancelled" }, { "AlertPopupOneButtonSubscriptionCancelledTitle", "Cancelled" },
	};

	// The popup prefabs WindowsManager's fields hold, by the popup class each prefab carries.
	static readonly Dictionary<string, Type> Popups = new Dictionary<string, Type>
	{
		{ "_subscriptionPopupWhitePrefab", typeof(SubscriptionPopupWhite) }, { "_subscriptionPopupPurplePrefab", typeof(SubscriptionPopupPurple) },
		{ "_subscriptionPopupOrangePrefab", typeof(SubscriptionPopupOrange) }, { "_subscriptionPopupOrangeGooglePlayPrefab", typeof(SubscriptionPopupOrange) },
		{ "_subscriptionPopupOrangeGooglePlayPartnerRestorePrefab", typeof(SubscriptionPopupOrangePartnerRestore) },
		{ "_subscriptionPopupOrangeFortumoPrefab", typeof(SubscriptionPopupOrange) }, { "_informationPopupPrefab", typeof(InformationPopup) },
		{ "_alertPopupPrefab", typeof(AlertPopup) }, { "_alertPopupOneButtonPrefab", typeof(AlertPopupOneButton) },
		{ "_loadingPopupPrefab", typeof(LoadingPopup) }, { "_promocodeScreenPrefab", typeof(PromocodeScreen) },
		{ "_fullScreenWaitPopupPrefab", typeof(FullScreenWaitPopup) }, { "_messagePopupPrefab", typeof(MessagePopup) },
		{ "_carrierBillingPhoneInputOrangePopupPrefab", typeof(CarrierBillingPhoneInputOrangePopup) },
		{ "_carrierBillingRestorePhoneInputOrangePopupPrefab", typeof(CarrierBillingRestorePhoneInputOrangePopup) },
		{ "_carrierBillingPinInputOrangePopupPrefab", typeof(CarrierBillingPinInputOrangePopup) },
		{ "_carrierBillingPinNotReceivedOrangePopup", typeof(CarrierBillingPinNotReceivedOrangePopup) },
		{ "_carrierBillingSuccessBluePopupPrefab", typeof(CarrierBillingSuccessPopup) }, { "_carrierBillingSuccessOrangePopupPrefab", typeof(CarrierBillingSuccessPopup) },
		{ "_fortumoFRSuccessBluePopupPrefab", typeof(CarrierBillingSuccessPopup) },
		{ "_blueAlertPopupOneButtonPrefab", typeof(SubscriptionAlertPopupOneButton) }, { "_orangeAlertPopupOneButtonPrefab", typeof(SubscriptionAlertPopupOneButton) },
		{ "_waitingBluePopupPrefab", typeof(WaitingPopup) }, { "_waitingOrangePopupPrefab", typeof(WaitingPopup) },
		{ "_subscriptionConfirmationBluePopup", typeof(SubscriptionConfirmationPopup) }, { "_subscriptionConfirmationOrangePopup", typeof(SubscriptionConfirmationPopup) },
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

	// ---- parental gate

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
	// serialised object field it leaves empty pointing at a part of it: a child carrying that type
	// (buttons with a collider), a [Serializable] layout class, or another prefab for "...Prefab".
	static GameObject Prefab(Type type)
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
					if (child.transform.parent == null && !field.Name.EndsWith("Prefab"))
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
				else if (kind.IsClass && kind.IsDefined(typeof(SerializableAttribute)) && kind.GetConstructor(Type.EmptyTypes) != null && kind != typeof(string))
				{
					object layout = Activator.CreateInstance(kind);
					Fill(layout, owner, depth - 1);
					field.SetValue(target, layout);
				}
			}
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
