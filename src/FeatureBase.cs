/*
 * Base class for settings components that report a "Feature Hit" analytics event tagged with a
 * feature name and the context it came from.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeatureBase : MonoBehaviour
{
	public enum ContextState
	{
		World,
		Settings,
		Support,
		ParentMenu,
		SkinSelector
	}

	protected void LogFeatureHit(string name, ContextState context)
	{
		var parameters = new Dictionary<string, string>{
			{"Name",	name},
			{"Context/State",	context.ToString()}
		};
		
		AnalyticsManager.Instance.LogEvent("Feature Hit", parameters, AnalyticsOptions.FIREBASE);
	}
}
