using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the mini-game controllers: names the game after its controller class
/// (AnimalsGameController gives "AnimalsGame"), opens the Flurry timed event
/// "Abriu Brincadeira: &lt;game&gt;" that the controller ends on back, and logs the plays.
/// </summary>
public class MiniGameBase : MonoBehaviour
{
	private string _gameName;

	protected void Awake()
	{
		_gameName = GetType().Name.Replace("Controller", string.Empty);
	}

	protected void OnEnable()
	{
		if (AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.LogFlurryTimedEvent("Abriu Brincadeira: " + _gameName);
		}
	}

	/// <summary>
	/// One interaction; count is the number of interactions so far in this visit.
	/// </summary>
	protected void LogLevelChanged(string count)
	{
		LogGameEvent("Mini Game Level Changed", count);
	}

	/// <summary>
	/// End of a visit; count is its number of interactions.
	/// </summary>
	protected void LogPlayed(string count)
	{
		LogGameEvent("Mini Game Played", count);
	}

	private void LogGameEvent(string eventId, string count)
	{
		// The visit also ends when the app quits, after the analytics object may be gone.
		if (AnalyticsManager.Instance != null)
		{
			var parameters = new Dictionary<string, string>{
				{"Game", _gameName},
				{"Count", count}
			};
			AnalyticsManager.Instance.LogEvent(eventId, parameters, AnalyticsManager.TYPE_FLURRY);
		}
	}
}
