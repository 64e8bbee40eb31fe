/*
 * Drives popups through the window manager on a UI that the constructor opens without the world
 * and Dispose closes, so each test starts with its own UI. The phone tests go through SubmitPhone.
 * It creates the phone input popup with a callback that records the submitted number, then checks
 * that the error message is visible exactly when nothing was sent. The data-use tests read the
 * consent stored in PlayerPrefs and the window stack size at callback time. The wait popup test
 * checks drag blocking and a single close callback.
 */
using System;
using System.Collections.Generic;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;

public class PopupRulesTests : IDisposable
{
	readonly WindowsManager _windows;

	public PopupRulesTests()
	{
		_windows = Ui.Open(toWorld: false);
	}

	public void Dispose()
	{
		Ui.Close();
	}

	[Theory]
	[InlineData("11", "12345678", "912345678")]
	[InlineData("21", "12345678", "12345678")]
	[InlineData("11", "912345678", "912345678")]
	[InlineData("21", "912345678", null)]
	[InlineData("1", "12345678", null)]
	public void PhoneWithNineDigitListNeedsTwoDigitDddAndEightOrListedNineDigits(string ddd, string phone, string sent)
	{
		// Only "11" is in the nine-digit list. DDD "11" with "12345678" is sent as "912345678",
		// while "21" keeps the eight digits. A nine-digit number under "21" is refused, and a
		// one-digit DDD is refused outright.
		Assert.Equal(sent, SubmitPhone(new List<string> { "11" }, ddd, phone));
	}

	[Theory]
	[InlineData("11", "12345678", "12345678")]
	[InlineData("11", "1234567", null)]
	[InlineData("11", "", null)]
	public void PhoneWithoutListNeedsTenOrElevenDigitsInAll(string ddd, string phone, string sent)
	{
		// With no list, the DDD and the phone must make 10 or 11 digits. "11" plus "12345678" is
		// 10 and is sent, but 9 digits or an empty phone are refused.
		Assert.Equal(sent, SubmitPhone(null, ddd, phone));
	}

	string SubmitPhone(List<string> dddNineDigits, string ddd, string phone)
	{
		string sent = null;
		// The callback keeps only the phone part. The Orange flow template yields the popup type
		// that the cast below relies on.
		CarrierBillingPhoneInputPopup shown = _windows.CreateCarrierBillingPhoneInputPopup(ddd, phone, dddNineDigits, true,
			(sentDdd, sentPhone) => sent = sentPhone, null, SubscriptionAction.SubscriptionPopupFlowTemplate.Orange);
		// An unsent number must leave the error message visible, and a sent one must leave it
		// hidden.
		Assert.Equal(sent == null, ((CarrierBillingPhoneInputOrangePopup)shown)._errorMessage.gameObject.activeSelf);
		return sent;
	}

	DataUseTextPopup ShowDataUse(Action agree, Action disagree, DataUseHelper.DataUseLocation location)
	{
		_windows.ShowDataUseTextPopup(agree, disagree, location);
		// The popup is found in the scene, because the show call does not return it.
		return UnityEngine.Object.FindObjectOfType<DataUseTextPopup>();
	}

	[Theory]
	[InlineData(DataUseHelper.DataUseLocation.Intro, "DataUseTextAgreedIntro")]
	[InlineData(DataUseHelper.DataUseLocation.DownloadVideo, "DataUseTextAgreed")]
	public void AgreeingToDataUseStoresConsentForTheLocationAndClosesBeforeCallingBack(DataUseHelper.DataUseLocation location, string key)
	{
		int stackWhenCalled = -1;
		bool disagreed = false;
		// The agree callback records the stack size at the moment it runs, so the test can tell
		// whether the popup had already left the stack.
		DataUseTextPopup popup = ShowDataUse(() => stackWhenCalled = _windows.GetStackSize(), () => disagreed = true, location);
		Player.Frame();
		Player.Click(popup._agreeButton.gameObject);
		// Zero means the popup was off the window stack before the agree callback ran.
		Assert.Equal(0, stackWhenCalled);
		Assert.False(disagreed);
		// Each location stores consent under its own key: Intro uses "DataUseTextAgreedIntro" and
		// DownloadVideo uses "DataUseTextAgreed".
		Assert.Equal(1, PlayerPrefs.GetInt(key, 0));
		// Unity destroys objects at the end of a frame, so frames must pass before the destroyed
		// popup compares equal to null.
		Player.RunFrames(2);
		Assert.True(popup == null);
	}

	[Fact]
	public void DataUseWithoutCallbacksIsReadOnlyAndClosesOnTapOutside()
	{
		DataUseTextPopup popup = ShowDataUse(null, null, DataUseHelper.DataUseLocation.None);
		// With no callbacks the agree button is hidden. The tap then lands on the window wrapper
		// behind the popup, which closes it without storing any consent.
		Assert.False(popup._agreeButton.gameObject.activeSelf);
		Player.Click(UnityEngine.Object.FindObjectOfType<WindowWrapper>().gameObject);
		Player.RunFrames(2);
		Assert.True(popup == null);
		Assert.False(PlayerPrefs.HasKey("DataUseTextAgreed"));
	}

	[Fact]
	public void FullScreenWaitBlocksUntilHiddenThenCallsBackOnce()
	{
		int closed = 0;
		FullScreenWaitPopup popup = _windows.ShowFullScreenWaitPopup(() => closed++);
		Player.RunFrames(5);
		// After five frames the wait popup is the only entry on the stack, and world dragging is
		// blocked.
		Assert.Equal(1, _windows.GetStackSize());
		Assert.True(WorldManager.BlockDrag);
		Assert.Equal(0, closed);
		popup.Hide();
		// The second Hide must not call back again, so the count stays at 1 and dragging is
		// unblocked.
		popup.Hide();
		Assert.Equal(1, closed);
		Assert.False(WorldManager.BlockDrag);
		Player.RunFrames(2);
		Assert.True(popup == null);
	}
}
