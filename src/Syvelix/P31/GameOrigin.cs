namespace Syvelix.P31
{
	/// <summary>
	/// Purchase origins that skip the parental gate (direct purchases).
	/// </summary>
	public static class GameOrigin
	{
		public const Syvelix.BravaVo.SubscriptionUtils.OriginType BR3 = Syvelix.BravaVo.SubscriptionUtils.OriginType.BR3;
	}
}
