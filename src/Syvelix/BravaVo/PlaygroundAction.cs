/*
 * Link action that enters the playground or one of its minigames. Execute reads parameter 1 as a
 * minigame name, and with only one parameter it loads the playground scene. HandleEnterMinigames
 * maps the name to a scene. It falls back to the playground when a needed resource bundle is not
 * ready or the name matches no branch.
 */
namespace Syvelix.BravaVo {
	using UnityEngine;
	
	public class PlaygroundAction : UrlSchemeAction {

		public PlaygroundAction(string[] parameters, bool launch) {
			_parameters = parameters;
			_launch = launch;
			_type = UrlSchemeAction.ActionType.Playground;
		}

		public override bool CanExecute() {
			return HasNoPendingWindow() && HasNoScenarioConflict();
		}
		
		public override void Execute() {
			if(_parameters.Length > 1) {
				HandleEnterMinigames(_parameters[1]);
			} else {
				SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
			}
		}

		/// <summary>
		/// Names are matched exactly and case-sensitively. For example, Memory does not match
		/// memory, so it reaches the final else and loads the playground.
		/// </summary>
		private void HandleEnterMinigames(string minigame) {
			bool retry = false;
			
			if(string.Equals(minigame, "memory")) {
				SceneManager.Instance.LoadScene(SceneData.SceneCategory.MemoryGame, true);
			} else if(string.Equals(minigame, "lupi_and_animals")) {
				// Bundle-backed games need both a BundlesManager instance and a ready resource. A
				// null instance short-circuits before the resource is read.
				if(BundlesManager.Instance != null && BundlesManager.Instance.AnimalsResource.IsReady()) {
					SceneManager.Instance.LoadScene(SceneData.SceneCategory.AnimalsGame, true);
				} else {
					retry = true;
				}
			} else if(string.Equals(minigame, "shadows")) {
				SceneManager.Instance.LoadScene(SceneData.SceneCategory.ShadowsGame, true);
			} else if(string.Equals(minigame, "papertoy")) {
			} else if(string.Equals(minigame, "puzzle")) {
				if(BundlesManager.Instance != null && BundlesManager.Instance.PuzzlesResource.IsReady()) {
					SceneManager.Instance.LoadScene(SceneData.SceneCategory.PuzzlesGame, true);
				} else {
					retry = true;
				}
			} else if(string.Equals(minigame, "learn_to_draw")) {
				SceneManager.Instance.LoadScene(SceneData.SceneCategory.LearnToDrawGame, true);
			} else if(string.Equals(minigame, "connect_dots")) {
				SceneManager.Instance.LoadScene(SceneData.SceneCategory.ConnectDotsGame, true);
			} else if(string.Equals(minigame, "piano")) {
				SceneManager.Instance.LoadScene(SceneData.SceneCategory.MagicPianoGame, true);
			} else if (string.Equals(minigame, "coloring_book")) {
				if(BundlesManager.Instance != null && BundlesManager.Instance.ColoringBookResource.IsReady()) {
					SceneManager.Instance.LoadScene(SceneData.SceneCategory.ColoringBookGame, true);
				} else {
					retry = true;
				}
			} else {
				retry = true;
			}

			// retry collects every fallback case into one playground load instead of repeating the
			// load in each branch.
			if(retry) {
				SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
			}
		}
	}
}
