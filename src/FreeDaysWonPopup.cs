/// <summary>
/// Tells the player how many free days were won.
/// </summary>
public class FreeDaysWonPopup : MessagePopup
{
	public void SetupPopup(int freeDays)
	{
		SetupPopup(LocationProvider.Instance.GetString("FreeDaysWonPopupTitle"), string.Format(LocationProvider.Instance.GetString("won_free_days_msg"), freeDays), null);
	}
}
