// The entry scene's WindowsManager as its scene file holds it (blank art): its camera, the window
// wrapper and every popup prefab: the popup class on the root with a panel, every field the class
// leaves empty filled as Unity reads it (a child carrying that type, buttons with a collider; another
// prefab for "...Prefab"; "", empty arrays and lists, [Serializable] classes), orange variants set
// to the orange template, the parental gate's nine keys and the clips it plays; each subscription
// template's own buttons, the keypads, the settings rows and secret sequence, the text popups' keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;

namespace BravaVo.Host
{
	public static class Popups
	{
		static readonly Dictionary<string, Type> Prefabs = new Dictionary<string, Type>
		{
			{ "_subscriptionPopupWhitePrefab", typeof(SubscriptionPopupWhite) }, { "_subscriptionPopupPurplePrefab", typeof(SubscriptionPopupPurple) },
			{ "_subscriptionPopupOrangePrefab", typeof(SubscriptionPopupOrange) }, { "_subscriptionPopupOrangeGooglePlayPrefab", typeof(SubscriptionPopupOrange) },
			{ "_subscriptionPopupOrangeGooglePlayPartnerRestorePrefab", typeof(SubscriptionPopupOrangePartnerRestore) },
			{ "_subscriptionPopupOrangeFortumoPrefab", typeof(SubscriptionPopupOrange) }, { "_informationPopupPrefab", typeof(InformationPopup) },
			{ "_alertPopupPrefab", typeof(AlertPopup) }, { "_alertPopupOneButtonPrefab", typeof(AlertPopupOneButton) },
			{ "_loadingPopupPrefab", typeof(LoadingPopup) }, { "_settingsScreenPrefab", typeof(SettingsScreen) },
			{ "_opinionHelpSupportSelectionScreen", typeof(OpinionHelpSupportPopup) }, { "_feedbackScreenPrefab", typeof(FeedbackScreen) },
			{ "_promocodeScreenPrefab", typeof(PromocodeScreen) }, { "_loadNewDataScreenPrefab", typeof(LoadNewDataScreen) },
			{ "_fullScreenWaitPopupPrefab", typeof(FullScreenWaitPopup) }, { "_legalTextPopupPrefab", typeof(LegalTextPopup) },
			{ "_dataUseTextPopupPrefab", typeof(DataUseTextPopup) }, { "_carrierBillingPhoneInputBluePopupPrefab", typeof(ProductPrefabLinkTool) },
			{ "_carrierBillingPhoneInputOrangePopupPrefab", typeof(CarrierBillingPhoneInputOrangePopup) },
			{ "_carrierBillingRestorePhoneInputOrangePopupPrefab", typeof(CarrierBillingRestorePhoneInputOrangePopup) },
			{ "_carrierBillingPinInputBluePopupPrefab", typeof(CarrierBillingPinInputBluePopup) },
			{ "_carrierBillingPinInputOrangePopupPrefab", typeof(CarrierBillingPinInputOrangePopup) },
			{ "_carrierBillingPinNotReceivedOrangePopup", typeof(CarrierBillingPinNotReceivedOrangePopup) },
			{ "_carrierBillingSuccessBluePopupPrefab", typeof(CarrierBillingSuccessPopup) }, { "_carrierBillingSuccessOrangePopupPrefab", typeof(CarrierBillingSuccessPopup) },
			{ "_blueAlertPopupOneButtonPrefab", typeof(SubscriptionAlertPopupOneButton) }, { "_orangeAlertPopupOneButtonPrefab", typeof(SubscriptionAlertPopupOneButton) },
			{ "_waitingBluePopupPrefab", typeof(WaitingPopup) }, { "_waitingOrangePopupPrefab", typeof(WaitingPopup) },
			{ "_optInBluePopupPrefab", typeof(OptInPopup) }, { "_optInOrangePopupPrefab", typeof(OptInPopup) }, { "_messagePopupPrefab", typeof(MessagePopup) },
			{ "_subscriptionConfirmationBluePopup", typeof(SubscriptionConfirmationPopup) }, { "_subscriptionConfirmationOrangePopup", typeof(SubscriptionConfirmationPopup) },
			{ "_parentalGateOrangePopupPrefab", typeof(ParentalGateOrangePopup) }, { "_fortumoFRSuccessBluePopupPrefab", typeof(CarrierBillingSuccessPopup) },
			{ "_fortumoFRInfoServicePrefab", typeof(LegalTextPopup) }, { "_fortumoFRCancelInfoPrefab", typeof(LegalTextPopup) },
			{ "_fortumoFRSettingsScreenPrefab", typeof(SettingsScreen) }, { "_freeMinutesPopupPrefab", typeof(FreeMinutesPopup) },
			{ "_freeMinutesOverPopupPrefab", typeof(FreeMinutesOverPopup) }, { "_freeDaysWonPopupPrefab", typeof(FreeDaysWonPopup) },
		};

		// Each subscription template's own button class.
		static readonly Dictionary<Type, Type> Buttons = new Dictionary<Type, Type>
		{
			{ typeof(SubscriptionPopupWhite), typeof(SubscriptionButtonWhite) }, { typeof(SubscriptionPopupPurple), typeof(SubscriptionButtonPurple) },
			{ typeof(SubscriptionPopupOrange), typeof(SubscriptionButtonOrange) }, { typeof(SubscriptionPopupOrangePartnerRestore), typeof(SubscriptionButtonOrange) },
		};

		// The settings list, top to bottom; the FR screen adds its info and cancel rows.
		static readonly Type[] Rows =
		{
			typeof(ListItemAutoRepeat), typeof(ListItemBabyMode), typeof(ListItemInternetStream), typeof(ListItemThreeGDownload),
			typeof(ListItemVideoQuality), typeof(ListItemFreeSpace), typeof(ListItemDataUsage), typeof(ListItemTermsAndConditions),
			typeof(ListItemSupport), typeof(ListItemQualification), typeof(ListItemIsSubscribedPanel), typeof(ListItemSubscriptionPanel),
			typeof(ListItemPromocodeScreen), typeof(ListItemRestoreSms),
		};

		/// <summary>The keys' digits, white on their buttons and orange while pressed.</summary>
		static readonly Color KeyLabel = Color.white, PressedKeyLabel = new Color(0.961f, 0.514f, 0.122f);

		public static void Wire(WindowsManager windows)
		{
			windows._camera = Scenes.Child(windows.gameObject, "WindowsCamera").AddComponent<Camera>();
			WindowWrapper wrapper = windows._windowWrapperPrefab = Add<WindowWrapper>(Player.NewPrefab("WindowWrapper"));
			wrapper._collider = wrapper.GetComponent<Collider>();
			foreach (KeyValuePair<string, Type> popup in Prefabs)
			{
				GameObject prefab = Prefab(popup.Key, popup.Value);
				if (popup.Key.Contains("Orange"))
					popup.Value.GetField("_flowTemplate")?.SetValue(prefab.GetComponent(popup.Value), SubscriptionAction.SubscriptionPopupFlowTemplate.Orange);
				typeof(WindowsManager).GetField(popup.Key).SetValue(windows, prefab);
			}
			// The alert's background sprite, whose width follows the popup's size.
			windows._alertPopupPrefab.GetComponent<AlertPopup>()._backgroundTransform.gameObject.AddComponent<UISprite>();
			windows._carrierBillingPhoneInputBluePopupPrefab.GetComponent<ProductPrefabLinkTool>()._prefabToLink = Prefab("PhoneInputBlue", typeof(CarrierBillingPhoneInputBluePopup));
			ParentalGateOrangePopup gate = windows._parentalGateOrangePopupPrefab.GetComponent<ParentalGateOrangePopup>();
			for (int n = 1; n <= 9; n++)
			{
				ParentalButton key = Add<ParentalButton>(Scenes.Child(gate.gameObject, "Key" + n));
				(key._input, key._buttonLabel.text, key._normalLabelColor, key._pressedLabelColor) = (n, n.ToString(), KeyLabel, PressedKeyLabel);
				gate._keys.Add(key);
			}
			Keypad(windows._carrierBillingPhoneInputOrangePopupPrefab.GetComponent<CarrierBillingPhoneInputOrangePopup>(), Key.KeyboardMode.Phone);
			Keypad(windows._carrierBillingPinInputOrangePopupPrefab.GetComponent<CarrierBillingPinInputOrangePopup>(), Key.KeyboardMode.PinCode);
			CarrierBillingRestorePhoneInputOrangePopup restore = windows._carrierBillingRestorePhoneInputOrangePopupPrefab.GetComponent<CarrierBillingRestorePhoneInputOrangePopup>();
			(restore._resizer._keys, restore._resizer._hint, restore._resizer._ddd, restore._resizer._phone) = (Keypad(restore, Key.KeyboardMode.Phone), restore._hint, restore._ddd, restore._phone);
			SettingsList(windows._settingsScreenPrefab, Rows);
			SettingsList(windows._fortumoFRSettingsScreenPrefab, Rows.Concat(new[] { typeof(ListItemInfoService), typeof(ListItemCancelInfo) }).ToArray());
			foreach ((GameObject prefab, string title, string text) in new[]
			{
				(windows._dataUseTextPopupPrefab, "SettingsMenuItemDataPolicy", "DataUseText"),
				(windows._fortumoFRInfoServicePrefab, "FortumoSettingsMenuItemInfoService", "FortumoInfoServiceText"),
				(windows._fortumoFRCancelInfoPrefab, "FortumoSettingsMenuItemCancelInfo", "FortumoCancelInfoText"),
			})
			{
				LegalTextPopup popup = prefab.GetComponent<LegalTextPopup>();
				(popup._titleKey, popup._textKey) = (title, text);
			}
			foreach (string clip in new[] { "LupiMoveIn", "LupiMoveOut", "FadeIn", "FadeOut", "ShakeFast" })
			{
				gate._lupiAnimation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
				gate._contentAnimation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
			}
		}

		static GameObject Prefab(string name, Type popup)
		{
			GameObject prefab = Player.NewPrefab(name);
			prefab.AddComponent<UIPanel>();
			Component part = prefab.AddComponent(popup);
			// A subscription template's buttons, of its own class, each in its group (one, two or three buttons).
			if (Buttons.TryGetValue(popup, out Type button))
				foreach (FieldInfo field in typeof(SubscriptionPopup).GetFields().Where(f => f.FieldType == typeof(SubscriptionButton)))
				{
					FieldInfo group = typeof(SubscriptionPopup).GetField(field.Name.TrimEnd('0', '1', '2', '3') + "Group");
					group.SetValue(part, group.GetValue(part) ?? Scenes.Child(prefab, group.Name));
					field.SetValue(part, Add(Scenes.Child((GameObject)group.GetValue(part), field.Name), button));
				}
			Add(prefab, popup, 3);
			return prefab;
		}

		/// <summary>The popup's on-screen keypad (its _keyboard): digits and backspace (an empty input), typing into the popup's labels.</summary>
		static Key[] Keypad(Component popup, Key.KeyboardMode mode)
		{
			GameObject keyboard = (GameObject)popup.GetType().GetField("_keyboard").GetValue(popup);
			return "1234567890".Select(digit => digit.ToString()).Append("").Select(input =>
			{
				Key key = Scenes.Child<Key>(keyboard, input == "" ? "Delete" : "Key" + input);
				(key._keyboardMode, key._input, key._panel) = (mode, input, popup.GetComponent<UIPanel>());
				foreach (string label in new[] { "_hint", "_ddd", "_phone", "_pinCode" })
					typeof(Key).GetField(label).SetValue(key, popup.GetType().GetField(label)?.GetValue(popup));
				Add(key.gameObject, typeof(Key));
				(key._buttonLabel.text, key._normalLabelColor, key._pressedLabelColor) = (input, KeyLabel, PressedKeyLabel);
				return key;
			}).ToArray();
		}

		/// <summary>A settings screen's rows in its list (those that close settings do it through the screen's back button) and its secret corner sequence.</summary>
		static void SettingsList(GameObject prefab, Type[] rows)
		{
			SettingsScreen screen = prefab.GetComponent<SettingsScreen>();
			screen._secretScreenController._predefinedPressSequence = new[] { SettingsScreenSecretButtonController.PressPosition.Left, SettingsScreenSecretButtonController.PressPosition.Right, SettingsScreenSecretButtonController.PressPosition.Right };
			foreach (Type row in rows)
			{
				Component item = Scenes.Child(screen._contentController._listDraggablePanel.gameObject, row.Name).AddComponent(row);
				row.GetField("_settingsBackButton")?.SetValue(item, screen._backButtonController._button);
				Add(item.gameObject, row);
			}
		}

		public static T Add<T>(GameObject owner) where T : Component
		{
			return (T)Add(owner, typeof(T));
		}

		/// <summary>Adds the part (a collider too if it takes taps) and fills the fields it leaves empty, as its prefab holds them.</summary>
		public static Component Add(GameObject owner, Type type, int depth = 2)
		{
			Component part = owner.GetComponent(type) ?? owner.AddComponent(type);
			// Its own tap handlers or a base class's (a buy button's OnClick is its base class's).
			bool taps = false;
			for (Type tapped = type; tapped != null && !taps; tapped = tapped.BaseType)
				taps = new[] { "OnClick", "OnPress" }.Any(tap => tapped.GetMethod(tap, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
			if (taps)
				owner.AddComponent<BoxCollider>();
			Fill(part, owner, depth);
			return part;
		}

		static void Fill(object target, GameObject owner, int depth)
		{
			// The game's and the widgets' fields (an input's label too), not the engine's own.
			for (Type type = target.GetType(); depth > 0 && type != typeof(object) && type.Namespace != "UnityEngine"; type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type kind = field.FieldType;
					if (field.GetValue(target) != null)
						continue;
					if (kind == typeof(GameObject) || typeof(Component).IsAssignableFrom(kind) && !kind.IsAbstract)
					{
						GameObject child = field.Name.EndsWith("Prefab") ? Player.NewPrefab(field.Name) : Scenes.Child(owner, field.Name);
						field.SetValue(target, kind == typeof(GameObject) ? child : kind == typeof(Transform) ? child.transform : Add(child, kind, depth - 1));
					}
					else if (kind == typeof(string))
						field.SetValue(target, "");
					else if (kind.IsArray)
						field.SetValue(target, Array.CreateInstance(kind.GetElementType(), 0));
					else if (kind.IsGenericType && kind.GetGenericTypeDefinition() == typeof(List<>) || kind.IsDefined(typeof(SerializableAttribute)) && kind.GetConstructor(Type.EmptyTypes) != null)
					{
						object value = Activator.CreateInstance(kind);
						Fill(value, owner, depth - 1);
						field.SetValue(target, value);
					}
				}
		}
	}
}
