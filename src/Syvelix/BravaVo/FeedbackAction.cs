/*
 * Link action that opens the feedback screen. Only the base-class pending-window and
 * scenario-conflict checks gate it, and no parameters are read.
 */
namespace Syvelix.BravaVo {
	using UnityEngine;
	
	public class FeedbackAction : UrlSchemeAction {

		public FeedbackAction(string[] parameters, bool launch) {
			_parameters = parameters;
			_launch = launch;
			_type = UrlSchemeAction.ActionType.Feedback;
		}

		public override bool CanExecute() {
			return HasNoPendingWindow() && HasNoScenarioConflict();
		}

		public override void Execute() {
			if(this.CanExecute()) {
				WindowsManager.Instance.ShowFeedbackScreen();
			}
		}
	}
}
