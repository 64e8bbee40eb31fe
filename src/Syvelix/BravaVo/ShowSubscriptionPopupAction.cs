/*
 * Describes a subscription offer popup read from a scenario context dictionary: up to three
 * purchase buttons, a title, a subtitle, close behaviour and a restore-button caption. The static
 * factory picks a template subclass from the context's template value. Each subclass constructor
 * fills the texts and then calls SetButtons, which builds a Button and a matching
 * SubscriptionAction for every button whose SKU key is present. Execute checks IsValid, logs an
 * analytics event and hands the whole object to SubscriptionManager, which reads the properties to
 * draw the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
	public abstract class ShowSubscriptionPopupAction : ScenarioAction
	{
		/// <summary>
		/// Context keys read by this class and its subclasses; button keys are numbered 1 to 3, and
		/// each group feeds one Button and one SubscriptionAction.
		/// </summary>
		public const string TemplateKey = "template";
		protected const string ShowPopupCloseKey = "popup_show_close";
		protected const string PopupCloseOnClickOutside = "popup_close_on_click_outside";
		protected const string PopupTitleKey = "popup_title";
		protected const string PopupSubtitleKey = "popup_subtitle";
		protected const string PopupImageKey = "popup_dvds";
		protected string OptionTextKey = "popup_option_text";
		protected const string Button1TextAKey = "popup_button_1_text_a";
		protected const string Button1TextBKey = "popup_button_1_text_b";
		protected const string Button1CrossedPriceKey = "popup_crossed_price_1";
		protected const string Button1SkuKey = "popup_button_1_sku";
		protected const string Button1NonRenewingDaysKey = "popup_button_1_nonrenewing_days";
		protected const string Button2TextAKey = "popup_button_2_text_a";
		protected const string Button2TextBKey = "popup_button_2_text_b";
		protected const string Button2CrossedPriceKey = "popup_crossed_price_2";
		protected const string Button2SkuKey = "popup_button_2_sku";
		protected const string Button2NonRenewingDaysKey = "popup_button_2_nonrenewing_days";
		protected const string Button3TextAKey = "popup_button_3_text_a";
		protected const string Button3TextBKey = "popup_button_3_text_b";
		protected const string Button3CrossedPriceKey = "popup_crossed_price_3";
		protected const string Button3SkuKey = "popup_button_3_sku";
		protected const string Button3NonRenewingDaysKey = "popup_button_3_nonrenewing_days";

		public const string TemplatePurple = "purple";
		public const string TemplateWhite = "white";
		public const string TemplateOrange = "orange";
		public const string TemplateOrangeGooglePlay = "orangegoogleplay";
		public const string TemplateOrangeGooglePlayPartnerRestore = "orangegoogleplaypartnerrestore";
		public const string TemplateOrangeFortumo = "orangefortumo";
		public const string TemplateOrangeBoku = "orangeboku";

		public enum SubscriptionPopupTemplate
		{
			White,
			Purple,
			Orange,
			OrangeGooglePlay,
			OrangeGooglePlayPartnerRestore,
			OrangeFortumo,
		}

		/// <summary>
		/// One purchase button as read from the context. SetButtons passes text A as Text, text B
		/// as Price and the crossed price as SlashedPrice, so Price holds whatever text B carries.
		/// </summary>
		public class Button 
		{	
			private string _text;
			private string _price;
			private string _slashedPrice;
			private string _sku;

			public Button (string text, string price, string slicedPrice, string sku)
			{
				_text = text;
				_price = price;
				_slashedPrice = slicedPrice;
				_sku = sku;
			}

			public string Text {
				get { return _text; }
			}

			public string Price {
				get { return _price; }
			}

			public string SlashedPrice {
				get { return _slashedPrice; }
			}

			public string Sku {
				get { return _sku; }
			}

			/// <summary>
			/// Only the SKU is checked, by PriceUtils; texts and prices may be empty. An invalid
			/// SKU logs a warning and returns false.
			/// </summary>
			public bool IsValid ()
			{
				bool invalid = false;

				if (!PriceUtils.IsValidSku (_sku)) {
					Debug.LogWarning ("Subscription popup error: invalid button sku");
					invalid = true;
				}

				return !invalid;
			}
		}

		protected SubscriptionPopupTemplate _template;
		protected string _title;
		protected string _subtitle;
		/// <summary>
		/// Starts true so the close control shows unless button 1's block reads the close key;
		/// without a button 1 SKU key, the defaults of true and false stay.
		/// </summary>
		protected bool _closeEnabled = true;
		protected bool _closeWhenClickedOutside;
		protected string _restoreButtonText;
		protected Button _button1;
		protected Button _button2;
		protected Button _button3;
		protected SubscriptionAction _subscriptionAction01;
		protected SubscriptionAction _subscriptionAction02;
		protected SubscriptionAction _subscriptionAction03;

		/// <summary>
		/// The context is not read here; subclasses read it after this runs, and only the action
		/// type is fixed.
		/// </summary>
		public ShowSubscriptionPopupAction (Dictionary<string, object> context) : base(){
			_type = ActionType.ShowSubscriptionPopup;
		}

		public SubscriptionPopupTemplate Template {
			get { return _template; }
		}

		public string Title {
			get { return _title; }
		}

		public string Subtitle {
			get { return _subtitle; }
		}

		public bool CloseEnabled {
			get { return _closeEnabled; }
		}

		public bool CloseWhenClickedOutside {
			get { return _closeWhenClickedOutside; }
		}

		public string RestoreButtonText {
			get { return _restoreButtonText; }
		}

		public Button Button1 {
			get { return _button1; }
		}

		public Button Button2 {
			get { return _button2; }
		}

		public Button Button3 {
			get { return _button3; }
		}

		public SubscriptionAction SubscriptionAction01 {
			get { return _subscriptionAction01; }
		}

		public SubscriptionAction SubscriptionAction02 {
			get { return _subscriptionAction02; }
		}

		public SubscriptionAction SubscriptionAction03 {
			get { return _subscriptionAction03; }
		}
		
		/// <summary>
		/// Maps the context's template string to a subclass; a missing template key or any
		/// unrecognized value yields the white popup, while "orange" gives
		/// ShowOrangeSubscriptionPopupAction. The value is cast directly, so it must be a string.
		/// </summary>
		public static ShowSubscriptionPopupAction BuildShowSubscriptionPopupAction (Dictionary<string, object> context){
			ShowSubscriptionPopupAction action = null;
			string template = context.ContainsKey(TemplateKey) ? (string) context[TemplateKey] : TemplateWhite;
			switch (template) {
				case TemplatePurple:
					action = new ShowPurpleSubscriptionPopupAction(context);
					break;
				case TemplateOrangeGooglePlay:
					action = new ShowOrangeGooglePlaySubscriptionPopupAction(context);
					break;
				case TemplateOrangeGooglePlayPartnerRestore:
					action = new ShowOrangeGooglePlayPartnerRestorePopupAction(context);
					break;
				case TemplateOrangeFortumo:
					action = new ShowOrangeFortumoSubscriptionPopupAction(context);
					break;
				// "orangeboku" builds the same Fortumo action as "orangefortumo".
				case TemplateOrangeBoku:
					action = new ShowOrangeFortumoSubscriptionPopupAction(context);
					break;
				case TemplateOrange:
					action = new ShowOrangeSubscriptionPopupAction(context);
					break;
				default:
					action = new ShowWhiteSubscriptionPopupAction(context);
					break;
			}
			return action;
		}
			
		/// <summary>
		/// Each of the three blocks runs only when that button's SKU key is present, so buttons may
		/// be absent in any combination, such as only button 2. A present button gets both a Button
		/// and a SubscriptionAction. Close settings are read only inside button 1's block.
		/// </summary>
		protected void SetButtons (Dictionary<string, object> context) 	{
			if (context.ContainsKey (ShowSubscriptionPopupAction.Button1SkuKey)) 		{
				_closeEnabled = DictionaryUtils.GetBool (context, ShowSubscriptionPopupAction.ShowPopupCloseKey, true);
				_closeWhenClickedOutside = DictionaryUtils.GetBool (context, ShowSubscriptionPopupAction.PopupCloseOnClickOutside, false);

				string button1TextA = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button1TextAKey);
				string button1TextB = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button1TextBKey);
				string button1CrossedPrice = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button1CrossedPriceKey);
				string button1Sku = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button1SkuKey);
						
				_button1 = new Button (button1TextA, button1TextB, button1CrossedPrice, button1Sku);

				Dictionary<string, object> sku01Context = new Dictionary<string, object>();
				// An empty SKU reuses the whole context, so the action takes the context's own
				// product_sku, which then must exist or the lookup below throws. A non-empty SKU
				// gets a copy whose product_sku is replaced by this button's SKU.
				if (button1Sku.Equals(string.Empty))
				{
					sku01Context = context;
				}
				else
				{
					sku01Context = cloneContextWithSku(context, Button1SkuKey);
				}

				// For example, with popup_button_1_sku set, the copy's product_sku holds that
				// value, so the action's GoogleSku matches the button.
				SubscriptionAction action = new SubscriptionAction (sku01Context, (string)sku01Context["product_sku"], false);
				if (action != null) 			{
					_subscriptionAction01 = action;
				}
			}

			if (context.ContainsKey (ShowSubscriptionPopupAction.Button2SkuKey)) 		{
				string button2TextA = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button2TextAKey);
				string button2TextB = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button2TextBKey);
				string button2CrossedPrice = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button2CrossedPriceKey);
				string button2Sku = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button2SkuKey);

				_button2 = new Button (button2TextA, button2TextB, button2CrossedPrice, button2Sku);

				Dictionary<string, object> sku02Context = new Dictionary<string, object>();
				if (button2Sku.Equals(string.Empty))
				{
					sku02Context = context;
				}
				else
				{
					sku02Context = cloneContextWithSku(context, Button2SkuKey);
				}

				SubscriptionAction action = new SubscriptionAction (sku02Context, (string)sku02Context["product_sku"], false);
				if (action != null) 			{
					_subscriptionAction02 = action;
				}
			}

			if (context.ContainsKey (ShowSubscriptionPopupAction.Button3SkuKey)) 		{
				string button3TextA = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button3TextAKey);
				string button3TextB = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button3TextBKey);
				string button3CrossedPrice = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button3CrossedPriceKey);
				string button3Sku = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.Button3SkuKey);
						
				_button3 = new Button (button3TextA, button3TextB, button3CrossedPrice, button3Sku);

				Dictionary<string, object> sku03Context = new Dictionary<string, object>();
				if (button3Sku.Equals(string.Empty))
				{
					sku03Context = context;
				}
				else
				{
					sku03Context = cloneContextWithSku(context, Button3SkuKey);
				}

				SubscriptionAction action = new SubscriptionAction (sku03Context, (string)sku03Context["product_sku"], false);
				if (action != null) 			{
					_subscriptionAction03 = action;
				}
			}
		}
		
		/// <summary>
		/// Fails when the title is empty, when no button was built, when any built button has an
		/// invalid SKU, or when any built subscription action is invalid.
		/// </summary>
		public override bool IsValid ()
		{
			bool invalid = false;
			
			if (string.IsNullOrEmpty (_title)) {
				Debug.LogWarning ("Subscription popup error: title");
				invalid = true;
			}
			
			// Each line evaluates its button, so every invalid SKU logs its own warning; a null
			// button is skipped and counts as fine.
			invalid |= _button1 != null && !_button1.IsValid ();
			invalid |= _button2 != null && !_button2.IsValid ();
			invalid |= _button3 != null && !_button3.IsValid ();
			
			// At least one button must exist, whatever the state of the others.
			if (_button1 == null && _button2 == null && _button3 == null) {
				invalid = true;	
			}
			
			// Null actions belong to absent buttons and are skipped; the first invalid one ends
			// the loop because the result is already decided.
			SubscriptionAction[] subscriptionActions = new SubscriptionAction[] { _subscriptionAction01, _subscriptionAction02, _subscriptionAction03 };
			foreach (SubscriptionAction subscriptionAction in subscriptionActions)
			{
				if (subscriptionAction != null && !subscriptionAction.IsValid ()) {
					invalid = true;
					break;
				}
			}
		
			return !invalid;
		}
		
		/// <summary>
		/// Returns false and shows nothing when IsValid fails. Otherwise it marks the flow as not
		/// native, logs the banner event with the template name (for example "Purple" from the
		/// enum's ToString), then asks SubscriptionManager to show this popup.
		/// </summary>
		public override bool Execute ()
		{
			if (this.IsValid ()) {

				AnalyticsManager.Instance.NativePopupFlow = false;

				AnalyticsManager.Instance.LogEvent ("show_subscription_banner",
					MixpanelTool.BuildShowSubscriptionBannerEvent (this._template.ToString(), false), 
					2, false);

				SubscriptionManager.Instance.ShowSubscriptionPopup (this);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Makes a shallow copy: keys and value references are shared with the source, and the
		/// source is left unchanged. Overwriting product_sku with the value under the given button
		/// key lets one context feed three actions, each seeing its own SKU.
		/// </summary>
		private Dictionary<string, object> cloneContextWithSku(Dictionary<string, object> context, string key) 		{
			Dictionary<string, object> clonedContext = new Dictionary <string, object>();
			foreach(KeyValuePair<string, object> prop in context) {
				clonedContext.Add (prop.Key, prop.Value);
			}

			clonedContext["product_sku"] = context[key];
			return clonedContext;
		}
	}
}
