/*
 * Subscription popup for the Orange template. After the base constructor, it fills the title,
 * subtitle and option text from the context, then applies the inherited buttons.
 */
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class ShowOrangeSubscriptionPopupAction : ShowSubscriptionPopupAction
	{
		public ShowOrangeSubscriptionPopupAction(Dictionary<string, object> context)
			: base(context)
		{
			_template = SubscriptionPopupTemplate.Orange;

			SetTexts(context);
			SetButtons(context);
		}

		private void SetTexts(Dictionary<string, object> context)
		{
			_title = DictionaryUtils.GetString(context, PopupTitleKey);
			_subtitle = DictionaryUtils.GetString(context, PopupSubtitleKey);			
			_restoreButtonText = DictionaryUtils.GetString(context, OptionTextKey);
		}
	}
}
