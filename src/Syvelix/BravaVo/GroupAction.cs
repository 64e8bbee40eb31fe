/*
 * Link action that opens the group video scene for one character. Besides the character list, it
 * needs the video group map loaded. The id in parameter 1 must be both a key in that map and a
 * character's id, or Execute does nothing.
 */
namespace Syvelix.BravaVo {
	using UnityEngine;
	
	public class GroupAction : UrlSchemeAction {
		
		public GroupAction(string[] parameters, bool launch) {
			_parameters = parameters;
			_launch = launch;
			_type = UrlSchemeAction.ActionType.Group;
		}

		#region // validation methods

		private bool HasValidCharacterResponse() {
			return (WagonCharacterDataProvider.Instance.CharacterResponse != null) &&
					(WagonCharacterDataProvider.Instance.CharacterResponse.data != null) &&
					(WagonCharacterDataProvider.Instance.CharacterResponse.data.characters != null) &&
					(WagonVideoDataProvider.Instance.VideoGroupResponses != null);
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
				string characterId = _parameters[1];
				
				// A character with no video group entry is ignored, even if it is in the character
				// list.
				if(WagonVideoDataProvider.Instance.VideoGroupResponses.ContainsKey(characterId)) {
					CharacterCollection characterCollection = WagonCharacterDataProvider.Instance.CharacterResponse.data;
					foreach(CharacterData data in characterCollection.characters) {
						if(string.Equals(data.id, characterId)) {
							// Unlike the single-character action, this does not reset any video
							// list.
							WagonGroupManager.Character = data;
							SceneManager.Instance.LoadScene(SceneData.SceneCategory.VideoGroupWagon, true);
							break;
						}
					}
				}
			}
		}
	}
}
