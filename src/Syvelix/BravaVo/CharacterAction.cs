/*
 * Handles a link action that opens one character's video scene. CanExecute needs at least two
 * parameters, a loaded character list and the base-class window and scenario checks. Execute runs
 * those checks again, looks up the id and loads the scene.
 */
namespace Syvelix.BravaVo {
	using UnityEngine;
	
	public class CharacterAction : UrlSchemeAction {

		public CharacterAction(string[] parameters, bool launch) {
			_parameters = parameters;
			_launch = launch;
			_type = UrlSchemeAction.ActionType.Character;
		}

		#region // validation methods

		private bool HasValidCharacterResponse() {
			return (WagonCharacterDataProvider.Instance.CharacterResponse != null) &&
					(WagonCharacterDataProvider.Instance.CharacterResponse.data != null) &&
					(WagonCharacterDataProvider.Instance.CharacterResponse.data.characters != null);
		}

		private bool HasValidParameters() {
			return (_parameters != null) && (_parameters.Length > 1);
		}
		#endregion

		public override bool CanExecute() {
			return HasValidParameters() && HasValidCharacterResponse() && HasNoPendingWindow() && HasNoScenarioConflict();
		}

		public override void Execute() {
			if(this.CanExecute()) {
				// Index 1 holds the character id, and HasValidParameters guarantees it exists.
				string characterId = _parameters[1];
				CharacterCollection characterCollection = WagonCharacterDataProvider.Instance.CharacterResponse.data;

				foreach(CharacterData data in characterCollection.characters) {
					// The match is exact. If no character has this id, the loop ends and nothing
					// happens.
					if(string.Equals(data.id, characterId)) {
						WagonManager.Character = data;
						WagonManager.VideoList = null;
						SceneManager.Instance.LoadScene(SceneData.SceneCategory.VideoWagon, true);
						break;
					}
				}
			}
		}
	}
}
