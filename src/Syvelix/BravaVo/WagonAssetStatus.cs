namespace Syvelix.BravaVo
{
	/// <summary>
	/// Load state of a wagon's data or pictures.
	/// </summary>
	public enum WagonAssetStatus
	{
		LOADING,
		ERROR,
		SUCCESS
	}
}
