/// <summary>
/// Tells the player how many free minutes were won.
/// </summary>
public class FreeMinutesPopup : MessagePopup
{
	public void SetupPopup(int freeMinutes)
	{
		SetupPopup(LocationProvider.Instance.GetString("FreeMinutesPopupTitle"), string.Format(LocationProvider.Instance.GetString("FreeMinutesPopupMsg"), freeMinutes), null);
	}
}
