/*
 * Base for subscription flows. Start begins the work, and outcomes are reported through the two
 * events.
 */
namespace Syvelix.BravaVo {
	public abstract class SubscriptionFlow
	{
		public System.Action successEvent;
		public System.Action<string> failEvent;

		public abstract void Start();
	}
}
