namespace Syvelix.BravaVo
{
	/// <summary>
	/// Told by DayCycleManager when the world switches between day and night.
	/// </summary>
	public interface IDayCycleListener
	{
		void HandleDay();
		void HandleNight();
	}
}
