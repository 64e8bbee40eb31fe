namespace Syvelix.BravaVo
{
	/// <summary>
	/// Receives the life-cycle calls of the scene it is registered with through
	/// SceneManager.RegisterLifeCycleListener.
	/// </summary>
	public interface ISceneLifeCycleListener
	{
		void Activated(bool reuse, string lastSceneName);
		void Desactived();
		void Destroyed();
	}
}
