/// <summary>
/// Tells the player the free minutes are used up and how many free days were rewarded.
/// </summary>
public class FreeMinutesOverPopup : MessagePopup
{
	public void SetupPopup(int freeMinutes, int freeDaysRewarded)
	{
		SetupPopup(LocationProvider.Instance.GetString("FreeMinutesOverPopupTitle"), string.Format(LocationProvider.Instance.GetString("FreeMinutesOverPopupMsg"), freeMinutes, freeDaysRewarded), null);
	}
}
