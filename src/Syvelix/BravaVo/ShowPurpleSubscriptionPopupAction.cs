/*
 * Subscription popup for the Purple template. Beyond the title, subtitle and option text, it takes
 * three extra message lines from the popup_msg_1 to popup_msg_3 keys and exposes them read-only.
 * The keys and fields are protected so a further subclass can reuse them.
 */
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class ShowPurpleSubscriptionPopupAction : ShowSubscriptionPopupAction
	{
		protected const string PopupMessage1Key = "popup_msg_1";
		protected const string PopupMessage2Key = "popup_msg_2";
		protected const string PopupMessage3Key = "popup_msg_3";

		protected string _message1;
		protected string _message2;
		protected string _message3;

		public string Message1
		{
			get { return _message1; }
		}

		public string Message2
		{
			get { return _message2; }
		}

		public string Message3
		{
			get { return _message3; }
		}
		
		public ShowPurpleSubscriptionPopupAction(Dictionary<string, object> context)
			: base(context)
		{
			// Assigned after base(context) returns, so this replaces any template set there.
			_template = SubscriptionPopupTemplate.Purple;

			SetTexts(context);
			SetButtons(context);
		}

		private void SetTexts(Dictionary<string, object> context)
		{
			_title = DictionaryUtils.GetString(context, PopupTitleKey);
			_subtitle = DictionaryUtils.GetString(context, PopupSubtitleKey);
			_message1 = DictionaryUtils.GetString(context, PopupMessage1Key);
			_message2 = DictionaryUtils.GetString(context, PopupMessage2Key);
			_message3 = DictionaryUtils.GetString(context, PopupMessage3Key);
			_restoreButtonText = DictionaryUtils.GetString(context, OptionTextKey);
		}
	}
}
