/*
 * Per-scene component that registers itself with SceneManager when it starts, then passes the
 * scene's activation, deactivation and destruction on to every registered ISceneLifeCycleListener.
 * It also holds per-scene settings: the multitouch switch, objects to disable, scenes to preload
 * and an audio collection.
 */
using UnityEngine;
using System.Collections.Generic;
using Syvelix.BravaVo;

public class SceneController : MonoBehaviour 
{
	public string Name;
	public bool DeleteOnChangeScene;
	public bool MultiTouch;
	public List<GameObject> DisabledObjects = new List<GameObject>();

	private List<ISceneLifeCycleListener> _listeners = new List<ISceneLifeCycleListener>();
	public List<ISceneLifeCycleListener> Listeners
	{
		get { return _listeners; }
		// Assigning replaces the whole list, including any listeners added before.
		set { _listeners = value; }
	}

	public SceneData.SceneCategory[] PreLoadScenes;
	public AudioDataCollection _audioDataCollection;

	public AudioDataCollection AudioDataCollection 
	{
		get 
		{
			return _audioDataCollection;
		}
	}

	/// <summary>
	/// Registers with SceneManager only when one exists.
	/// </summary>
	void Start() 
	{
		if(SceneManager.Instance != null) 
		{
			SceneManager.Instance.SceneControllerStarted (this);
		}
	}
	
	public void Activated(bool reuse, string lastSceneName) 
	{
		// Applies this scene's multitouch setting globally before the listeners run, so they see
		// the new value.
		Input.multiTouchEnabled = MultiTouch;

		foreach (var listener in _listeners) 
		{
			listener.Activated(reuse, lastSceneName);	
		}
	}
	
	public void Desactived() 
	{
		foreach (var listener in _listeners) 
		{
			listener.Desactived();
		}
	}
	
	public void Destroyed() 
	{
		foreach (var listener in _listeners) 
		{
			listener.Destroyed();
		}
	}
}
