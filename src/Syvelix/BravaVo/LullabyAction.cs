/*
 * Link action that loads the lullaby scene once the lullaby bundle is ready and no window or
 * scenario blocks it. Parameters are ignored.
 */
namespace Syvelix.BravaVo {
	using UnityEngine;
	
	public class LullabyAction : UrlSchemeAction {

		public LullabyAction(string[] parameters, bool launch) {
			_parameters = parameters;
			_launch = launch;
			_type = UrlSchemeAction.ActionType.Lullaby;
		}

		#region // validation methods
		
		/// <summary>
		/// Public, unlike the other checks, and it is the first condition CanExecute tests.
		/// </summary>
		public bool IsBundleReady() {
			return BundlesManager.Instance.IsLullabyBundleReady();
		}

		#endregion

		public override bool CanExecute() {
			return IsBundleReady() && HasNoPendingWindow() && HasNoScenarioConflict();
		}
		
		public override void Execute() {
			if(this.CanExecute()) {
				SceneManager.Instance.LoadScene(SceneData.SceneCategory.Lullaby, true);
			}
		}
	}
}
