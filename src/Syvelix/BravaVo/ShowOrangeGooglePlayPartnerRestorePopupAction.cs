/*
 * Subscription popup for the OrangeGooglePlayPartnerRestore template. Besides title, subtitle and
 * buttons, it reads an optional "restore" sub-dictionary holding a country code, phone-number
 * lengths and a list of restore items. Constructor order matters: SetRestoreItems runs after
 * SetTexts, so a restore title replaces the option text as the restore button label.
 */
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class ShowOrangeGooglePlayPartnerRestorePopupAction : ShowSubscriptionPopupAction
	{
		public int _countryCode;
		public int _dddLength;
		public int _phoneNumberLength;
		
		public RestoreItem[] _items;

		public int CountryCode
		{
			get { return _countryCode; }
		}
		
		public int DddLength
		{
			get { return _dddLength; }
		}

		public int PhoneNumberLength
		{
			get { return _phoneNumberLength; }
		}		

		public RestoreItem[] Items
		{
			get { return _items; }
		}
		
		public ShowOrangeGooglePlayPartnerRestorePopupAction(Dictionary<string, object> context)
			: base(context)
		{
			_template = SubscriptionPopupTemplate.OrangeGooglePlayPartnerRestore;	
			
			SetTexts(context);
			SetButtons(context);
			SetRestoreItems(context);
		}		
		
		private void SetTexts(Dictionary<string, object> context)
		{
			_title = DictionaryUtils.GetString(context, PopupTitleKey);
			_subtitle = DictionaryUtils.GetString(context, PopupSubtitleKey);
			_restoreButtonText = DictionaryUtils.GetString(context, OptionTextKey);
		}
	
		private void SetRestoreItems(Dictionary<string, object> context)
		{
			// Without a "restore" key, every restore field keeps its default: zero codes and
			// lengths, and a null item array.
			if ( context.ContainsKey("restore") ) 
			{
				var restoreContext = context ["restore"] as Dictionary<string, object>;
				
				_countryCode = (int)DictionaryUtils.GetLong(restoreContext, "country_code");
				_dddLength = (int)DictionaryUtils.GetLong(restoreContext, "ddd_length");
				_phoneNumberLength = (int)DictionaryUtils.GetLong(restoreContext, "phone_number_length");
				
				_restoreButtonText = DictionaryUtils.GetString(restoreContext, "title");
				if ( restoreContext.ContainsKey("items") ) 
				{					
					var itemsContext = restoreContext["items"] as Dictionary<string, object>;
					
					// Items keep the dictionary's enumeration order, and their keys are ignored.
					// Without an "items" entry, _items stays null rather than empty.
					_items = new RestoreItem[itemsContext.Count];
		
					int idx = 0;
					foreach (object raw in itemsContext.Values)
					{
						_items[idx++] = RestoreItem.FromDictionary(raw as Dictionary<string, object>);
					}
				}
			}
		}
	}
}
