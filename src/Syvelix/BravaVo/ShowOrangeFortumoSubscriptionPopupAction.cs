/*
 * Subscription popup for the OrangeFortumo template. After the base constructor reads the shared
 * context, it sets a title and option text, with no subtitle, then applies the inherited button
 * setup.
 */
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class ShowOrangeFortumoSubscriptionPopupAction : ShowSubscriptionPopupAction
	{
		public ShowOrangeFortumoSubscriptionPopupAction(Dictionary<string, object> context)
			: base(context)
		{
			_template = SubscriptionPopupTemplate.OrangeFortumo;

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
