/*
 * Builds the white-template popup: besides the shared title and subtitle, it reads three message
 * lines and the restore-button caption from the context, then fills the buttons through the base
 * class's SetButtons.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
	public class ShowWhiteSubscriptionPopupAction : ShowSubscriptionPopupAction
	{
		protected const string PopupMessage1Key = "popup_msg_1";
		protected const string PopupMessage2Key = "popup_msg_2";
		protected const string PopupMessage3Key = "popup_msg_3";

		protected string _message1;
		protected string _message2;
		protected string _message3;

		public ShowWhiteSubscriptionPopupAction (Dictionary<string, object> context) : base(context)
		{
			_template = SubscriptionPopupTemplate.White;

			// Texts are read before buttons. The base IsValid needs a non-empty title, so a
			// context without popup_title yields a popup whose Execute returns false.
			SetTexts(context);
			SetButtons(context);
		}

		public string Message1 {
			get { return _message1; }
		}
		
		public string Message2 {
			get { return _message2; }
		}
		public string Message3 {
			get { return _message3; }
		}

		private void SetTexts (Dictionary<string, object> context) {
			_title = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.PopupTitleKey);
			_subtitle = DictionaryUtils.GetString (context, ShowSubscriptionPopupAction.PopupSubtitleKey);
			_message1 = DictionaryUtils.GetString (context, ShowWhiteSubscriptionPopupAction.PopupMessage1Key);
			_message2 = DictionaryUtils.GetString (context, ShowWhiteSubscriptionPopupAction.PopupMessage2Key);
			_message3 = DictionaryUtils.GetString (context, ShowWhiteSubscriptionPopupAction.PopupMessage3Key);
			_restoreButtonText = DictionaryUtils.GetString (context, OptionTextKey);
		}
	}
}
