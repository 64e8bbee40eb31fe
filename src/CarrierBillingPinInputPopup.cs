/// <summary>
/// Base of the carrier billing PIN entry popups; the flows call OnError and Close.
/// </summary>
public abstract class CarrierBillingPinInputPopup : AbstractPopup
{
	protected abstract void Submit();

	protected abstract void InvalidPinCode();

	public abstract void OnError(string errorMessage);
}
