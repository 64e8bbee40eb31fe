/*
 * Subscription popup for the OrangeGooglePlay template. After the base constructor, it sets the
 * title and option text from the context, leaves the subtitle unset, and applies the inherited
 * buttons.
 */
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class ShowOrangeGooglePlaySubscriptionPopupAction : ShowSubscriptionPopupAction
	{
		public ShowOrangeGooglePlaySubscriptionPopupAction(Dictionary<string, object> context)
			: base(context)
		{
			_template = SubscriptionPopupTemplate.OrangeGooglePlay;

			SetTexts(context);
			SetButtons(context);
		}
		
		private void SetTexts(Dictionary<string, object> context)
		{
			_title = DictionaryUtils.GetString(context, PopupTitleKey);
			_restoreButtonText = DictionaryUtils.GetString(context, OptionTextKey);
		}
	}
}
