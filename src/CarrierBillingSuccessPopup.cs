using System;

/// <summary>
/// Subscription success notice; each prefab (blue, orange, Fortumo FR) names its own text keys.
/// </summary>
public class CarrierBillingSuccessPopup : MessagePopup
{
	public string _titleKey = "CarrierBillingSuccessTitle";

	public string _messageKey = "CarrierBillingSuccessMsg";

	public void SetupPopup(Action closeCallback)
	{
		SetupPopup(LocationProvider.Instance.GetString(_titleKey), LocationProvider.Instance.GetString(_messageKey), closeCallback);
	}
}
