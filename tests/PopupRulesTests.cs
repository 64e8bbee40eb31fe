using System;
using System.Collections.Generic;
using System.IO;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;

public class PopupRulesTests : IDisposable
{
	readonly WindowsManager _windows;

	public PopupRulesTests()
	{
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "gamed-" + Guid.NewGuid().ToString("N"));
		Player.Reset();
		new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>().enabled = false;

		GameObject locationObject = new GameObject("LocationProvider");
		locationObject.SetActive(false);
		LocationProvider locationProvider = locationObject.AddComponent<LocationProvider>();
		locationProvider._supportedLocations = ScriptableObject.CreateInstance<SupportedLocations>();
		locationProvider._supportedLocations._locations = new[] { new LocationData { _locationCode = "US", _locationLanguage = "English" } };
		locationProvider._localizationData = ScriptableObject.CreateInstance<LocalizationData>();
		locationProvider._localizationData._supportedLanguages = new List<string> { "English" };
		locationProvider._localizationData._data = new List<LocalizationEntry>();
		locationObject.SetActive(true);

		GameObject windowsObject = new GameObject("WindowsManager");
		windowsObject.SetActive(false);
		_windows = windowsObject.AddComponent<WindowsManager>();
		_windows._camera = new GameObject("Camera").AddComponent<Camera>();
		GameObject wrapper = Player.NewPrefab("WindowWrapper");
		WindowWrapper windowWrapper = wrapper.AddComponent<WindowWrapper>();
		windowWrapper._collider = wrapper.AddComponent<BoxCollider>();
		windowWrapper._windowHolder = Child<Transform>(wrapper, "WindowHolder").gameObject;
		_windows._windowWrapperPrefab = windowWrapper;
		windowsObject.SetActive(true);
	}

	public void Dispose()
	{
		ContentServer.Stop();
		Player.Reset();
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child.GetComponent<T>() ?? child.AddComponent<T>();
	}

	static Clickable Button(GameObject parent, string name)
	{
		Clickable button = Child<Clickable>(parent, name);
		button.gameObject.AddComponent<BoxCollider>();
		return button;
	}

	[Theory]
	[InlineData("11", "12345678", "912345678")]
	[InlineData("21", "12345678", "12345678")]
	[InlineData("11", "912345678", "912345678")]
	[InlineData("21", "912345678", null)]
	[InlineData("1", "12345678", null)]
	public void PhoneWithNineDigitListNeedsTwoDigitDddAndEightOrListedNineDigits(string ddd, string phone, string sent)
	{
		Assert.Equal(sent, SubmitPhone(new List<string> { "11" }, ddd, phone));
	}

	[Theory]
	[InlineData("11", "12345678", "12345678")]
	[InlineData("", "11912345678", "11912345678")]
	[InlineData("11", "1234567", null)]
	[InlineData("11", "", null)]
	public void PhoneWithoutListNeedsTenOrElevenDigitsInAll(string ddd, string phone, string sent)
	{
		Assert.Equal(sent, SubmitPhone(null, ddd, phone));
	}

	string SubmitPhone(List<string> dddNineDigits, string ddd, string phone)
	{
		GameObject prefab = Player.NewPrefab("PhoneInputOrange");
		CarrierBillingPhoneInputOrangePopup popup = prefab.AddComponent<CarrierBillingPhoneInputOrangePopup>();
		popup._closeButton = Button(prefab, "Close");
		popup._submitButton = Button(prefab, "Submit");
		popup._freeDaysLabel = Child<UILabel>(prefab, "FreeDays");
		popup._title = Child<UILabel>(prefab, "Title");
		popup._hint = Child<UILabel>(prefab, "Hint");
		popup._ddd = Child<UILabel>(prefab, "Ddd");
		popup._phone = Child<UILabel>(prefab, "Phone");
		popup._submitButtonLabel = Child<UILabel>(prefab, "SubmitLabel");
		popup._errorMessage = Child<UILabel>(prefab, "Error");
		popup._bottomText = Child<UILabel>(prefab, "Bottom");
		popup._countdown = Child<UILabel>(prefab, "Countdown");
		popup._keyboard = Child<Transform>(prefab, "Keyboard").gameObject;
		popup._waitingSprite = Child<Transform>(prefab, "Waiting").gameObject;
		_windows._carrierBillingPhoneInputOrangePopupPrefab = prefab;

		string sent = null;
		CarrierBillingPhoneInputPopup shown = _windows.CreateCarrierBillingPhoneInputPopup(ddd, phone, dddNineDigits, true,
			(sentDdd, sentPhone) => sent = sentPhone, null, SubscriptionAction.SubscriptionPopupFlowTemplate.Orange);
		Assert.Equal(sent == null, ((CarrierBillingPhoneInputOrangePopup)shown)._errorMessage.gameObject.activeSelf);
		return sent;
	}

	DataUseTextPopup ShowDataUse(Action agree, Action disagree, DataUseHelper.DataUseLocation location)
	{
		GameObject prefab = Player.NewPrefab("DataUseText");
		DataUseTextPopup popup = prefab.AddComponent<DataUseTextPopup>();
		popup._title = Child<UILabel>(prefab, "Title");
		popup._text = Child<UILabel>(prefab, "Text");
		popup._agreeLabel = Child<UILabel>(prefab, "AgreeLabel");
		popup._disagreeLabel = Child<UILabel>(prefab, "DisagreeLabel");
		popup._closeButton = Button(prefab, "Close");
		popup._agreeButton = Button(prefab, "Agree");
		popup._disagreeButton = Button(prefab, "Disagree");
		_windows._dataUseTextPopupPrefab = prefab;
		_windows.ShowDataUseTextPopup(agree, disagree, location);
		return UnityEngine.Object.FindObjectOfType<DataUseTextPopup>();
	}

	[Theory]
	[InlineData(DataUseHelper.DataUseLocation.Intro, "DataUseTextAgreedIntro")]
	[InlineData(DataUseHelper.DataUseLocation.DownloadVideo, "DataUseTextAgreed")]
	public void AgreeingToDataUseStoresConsentForTheLocationAndClosesBeforeCallingBack(DataUseHelper.DataUseLocation location, string key)
	{
		int stackWhenCalled = -1;
		bool disagreed = false;
		DataUseTextPopup popup = ShowDataUse(() => stackWhenCalled = _windows.GetStackSize(), () => disagreed = true, location);
		Player.Frame();
		Player.Click(popup._agreeButton.gameObject);
		Assert.Equal(0, stackWhenCalled);
		Assert.False(disagreed);
		Assert.Equal(1, PlayerPrefs.GetInt(key, 0));
		Player.RunFrames(2);
		Assert.True(popup == null);
	}

	[Fact]
	public void RefusingDataUseStoresNothingAndCallsTheRefusal()
	{
		bool disagreed = false;
		DataUseTextPopup popup = ShowDataUse(() => { }, () => disagreed = true, DataUseHelper.DataUseLocation.Intro);
		Player.Frame();
		Player.Click(popup._disagreeButton.gameObject);
		Assert.True(disagreed);
		Assert.Equal(0, PlayerPrefs.GetInt("DataUseTextAgreedIntro", 0));
	}

	[Fact]
	public void DataUseWithoutCallbacksIsReadOnlyAndClosesOnTapOutside()
	{
		DataUseTextPopup popup = ShowDataUse(null, null, DataUseHelper.DataUseLocation.None);
		Assert.False(popup._agreeButton.gameObject.activeSelf);
		Player.Click(UnityEngine.Object.FindObjectOfType<WindowWrapper>().gameObject);
		Player.RunFrames(2);
		Assert.True(popup == null);
		Assert.False(PlayerPrefs.HasKey("DataUseTextAgreed"));
	}

	[Fact]
	public void FullScreenWaitBlocksUntilHiddenThenCallsBackOnce()
	{
		_windows._fullScreenWaitPopupPrefab = Player.NewPrefab("FullScreenWait");
		_windows._fullScreenWaitPopupPrefab.AddComponent<FullScreenWaitPopup>();
		int closed = 0;
		FullScreenWaitPopup popup = _windows.ShowFullScreenWaitPopup(() => closed++);
		Player.RunFrames(5);
		Assert.Equal(1, _windows.GetStackSize());
		Assert.True(WorldManager.BlockDrag);
		Assert.Equal(0, closed);
		popup.Hide();
		popup.Hide();
		Assert.Equal(1, closed);
		Assert.False(WorldManager.BlockDrag);
		Player.RunFrames(2);
		Assert.True(popup == null);
	}

	[Fact]
	public void LoadNewDataReloadsTheCatalogueStampsTheCheckAndCloses()
	{
		ContentServer.Start();
		ContentServer.MapHosts();
		new GameObject("DownloadManager").AddComponent<DownloadManager>();
		new GameObject("LoadDataManager").AddComponent<LoadDataManager>();
		WagonCharacterDataProvider._instance = new WagonCharacterDataProvider();
		WagonCharacterDataProvider.Instance.Init();
		PlayerPrefs.SetString("LastUpdateCheckInTicks", "1");
		GameObject prefab = Player.NewPrefab("LoadNewData");
		LoadNewDataScreen screen = prefab.AddComponent<LoadNewDataScreen>();
		screen._message = Child<UILabel>(prefab, "Message");
		screen._errorLabel = Child<UILabel>(prefab, "Error");
		_windows._loadNewDataScreenPrefab = prefab;

		_windows.ShowLoadNewDataScreen();

		Assert.Equal(1, _windows.GetStackSize());
		Assert.True(Player.RunUntil(() => _windows.GetStackSize() == 0, 30));
		Assert.Contains(ContentServer.Requests, r => r.Contains("bravavo_main_v2.json"));
		Assert.NotNull(WagonCharacterDataProvider.Instance.CharacterResponse);
		Assert.True(long.Parse(PlayerPrefs.GetString("LastUpdateCheckInTicks")) > 1);
	}
}
