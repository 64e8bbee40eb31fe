namespace Syvelix.BravaVo
{
	using System;

	/// <summary>
	/// An action opened from a launch URL such as "bravavo://character/42": the path after "://" split at
	/// "/" gives the parameters, the first naming the action ("character", "group", "lullaby", "playground",
	/// "feedback") and the next ones its arguments.
	/// </summary>
	public abstract class UrlSchemeAction
	{
		public enum ActionType { Character, Feedback, Group, Lullaby, Playground };

		protected string[] _parameters;
		protected bool _launch;
		protected ActionType _type;

		public abstract bool CanExecute();
		public abstract void Execute();

		/// <summary>
		/// Null for an empty path or an unknown action. launch tells that the URL opened the app.
		/// </summary>
		public static UrlSchemeAction BuildAction(string url, bool launch)
		{
			if (string.IsNullOrEmpty(url))
			{
				return null;
			}

			int schemeEnd = url.IndexOf("://");
			string path = (schemeEnd < 0) ? url : url.Substring(schemeEnd + 3);
			string[] parameters = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

			int type = (parameters.Length == 0) ? -1 : Array.FindIndex(Enum.GetNames(typeof(ActionType)),
				name => string.Equals(name, parameters[0], StringComparison.OrdinalIgnoreCase));

			switch ((ActionType)type)
			{
				case ActionType.Character:
					return new CharacterAction(parameters, launch);
				case ActionType.Feedback:
					return new FeedbackAction(parameters, launch);
				case ActionType.Group:
					return new GroupAction(parameters, launch);
				case ActionType.Lullaby:
					return new LullabyAction(parameters, launch);
				case ActionType.Playground:
					return new PlaygroundAction(parameters, launch);
				default:
					return null;
			}
		}

		protected bool HasNoPendingWindow()
		{
			return WindowsManager.Instance.GetStackSize() == 0;
		}

		/// <summary>
		/// At launch the scenario's open offers come first.
		/// </summary>
		protected bool HasNoScenarioConflict()
		{
			return !_launch || !ScenarioManager.Instance.HasOpenAction();
		}
	}
}
