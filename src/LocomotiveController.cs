/*
 * Builds the train as CircleController items on one circle: the locomotive, then a playground
 * wagon and one wagon per loaded character. WorldManager's first and last controllers are kept
 * pointing at the train's two ends. Each frame only items whose accumulated angle lies strictly
 * between 0 and 180 stay active, and a spring rotates the world back toward 90 degrees after a
 * drag leaves the locomotive below 90 or the last item past it. A static instance lets the
 * ResetLocomotive coroutine rebuild the train.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;

public class LocomotiveController : MonoBehaviour
{
	private const int PlaygroundWagonPosition = 0;
	/// <summary>
	/// Multiplies sprite widths into degrees when spacing items along the circle.
	/// </summary>
	private const float SceneCameraScale = 20;
	private const float Bounds2Angle = 20f;
	
	/// <summary>
	/// Compression is floored at this once an end leaves range; above MaxCompression a held drag is
	/// forced to release.
	/// </summary>
	private const float MinCompression = 25f;
	private const float MaxCompression = 50f;
	
	/// <summary>
	/// Turns compression into degrees per frame, and is also the slowest step as the end nears 90.
	/// </summary>
	private const float SpringConstant = 0.25f;
	
	private const float WagonInitialAngle = 40f;
	private const float LocomotiveRadius = 1.7f;
	
	private const float WagonRadiusOffset = 0.6f;
	private const float TrainAngleOffset = 0.615f;
	
	private const string WagonNamePrefix = "Wagon_";
	private const string WagonChildImageName = "Image";
	private const string WagonThumbCacheName = "Wagons";
	
	private static LocomotiveController _instance;
	/// <summary>
	/// How far past 90 the out-of-range end was while held, floored at MinCompression; zeroed once
	/// both ends are in range.
	/// </summary>
	private float _compression;
	/// <summary>
	/// Set once compression exceeds the maximum so the spring runs even while the button stays
	/// down; cleared by a new press or by returning to range.
	/// </summary>
	private bool _releasedByCompression;
	
	public GameObject _locomotivePrefab;
	public GameObject _wagonPrefab;
	public GameObject _playgroundPrefab;
	private List<GameObject> _locomotiveItems = new List<GameObject>();
	private List<CircleController> _wagonCicleControllers = new List<CircleController>();
	
	private void Awake () 
	{
		_instance = this;
		InitTrain();
	}
	
	private void OnDestroy()
	{
		_instance = null;
		
		WorldManager.FirstLocomotiveCircleController = null;
		WorldManager.LastLocomotiveCircleController = null;
	}
	
	private void Update()
	{
		DisableInvisibleWagons();
		ApplyElastic();
	}

	private void DisableInvisibleWagons()
	{
		foreach (var wagon in _wagonCicleControllers)
		{
 			// Only items between 0 and 180 exclusive stay active; the activeInHierarchy checks
 			// skip redundant SetActive calls.
 			if (wagon.AccumulatedAngle > 0f && wagon.AccumulatedAngle < 180f)
			{
				if(!wagon.gameObject.activeInHierarchy)
					wagon.gameObject.SetActive(true);
			}
            else
			{
				if(wagon.gameObject.activeInHierarchy)
					wagon.gameObject.SetActive(false);
			}
		}
	}
	
	private void ApplyElastic()
	{
		var lastWagon = WorldManager.LastLocomotiveCircleController;
        var firstWagon = WorldManager.FirstLocomotiveCircleController;
		
		// Compared against the previous frame's compression, so the forced release starts one
		// frame after crossing the maximum.
		if (Input.GetMouseButtonDown(0))
		{
			_releasedByCompression = false;
		}
		else if (_compression > MaxCompression)
		{
			_releasedByCompression = true;
		}
		
		if (WorldManager.WorldStarted())
		{
			if (firstWagon.AngleInDegrees < 90f)
			{
				if (_compression < MinCompression)
				{
					_compression = MinCompression;
				}
				
				if (!Input.GetMouseButton(0) || _releasedByCompression)
				{
					// Example: compression 30 gives a hold step of 7.5; with the locomotive at 45
					// degrees the lerp factor is 0.5, so the world turns 3.875 degrees this frame,
					// slowing toward 0.25 near 90.
					var holdPosition = _compression * SpringConstant;
					
					var angleDelta = Mathf.Lerp(holdPosition, SpringConstant, firstWagon.AngleInDegrees / 90f);
					
					if (firstWagon.AngleInDegrees + angleDelta > 90f)
					{
						angleDelta = 90f - firstWagon.AngleInDegrees;
					}
					
					WorldManager.RotateWorld(angleDelta);
				}
				else
				{
					_compression = 90f - firstWagon.AngleInDegrees;
				}
			}
			else if (lastWagon.AngleInDegrees > 90f)
			{
				if (_compression < MinCompression)
				{
					_compression = MinCompression;
				}
				
				if (!Input.GetMouseButton(0) || _releasedByCompression)
				{
					var holdPosition = _compression * SpringConstant;
					
					// The factor is 2 minus angle/90: at 135 degrees it is 0.5, at 90 it is 1 for
					// a step of 0.25, and past 180 it goes negative, which Lerp clamps to the full
					// hold step.
					var angleDelta = Mathf.Lerp(holdPosition, SpringConstant, 1 - ((lastWagon.AngleInDegrees / 90f) - 1));
					
					if (lastWagon.AngleInDegrees - angleDelta < 90f)
					{
						angleDelta = lastWagon.AngleInDegrees - 90f;
					}
					
					WorldManager.RotateWorld(-angleDelta);
				}
				else{
					_compression = lastWagon.AngleInDegrees - 90f;
				}
			}
			else
			{
				_releasedByCompression = false;
				_compression = 0f;
			}
		}
	}
	
	/// <summary>
	/// The rebuild is synchronous; the single yield only lets callers wait one frame, and nothing
	/// is rebuilt when no instance exists.
	/// </summary>
	public static IEnumerator ResetLocomotive()
	{
		if (_instance != null)
		{
			_instance.InitTrain();
		}
		
		yield return null;
	}
	
	private void ClearLocomotive()
	{
		_wagonCicleControllers.Clear();
		
		foreach (var item in _locomotiveItems)
		{
			// Destroy is deferred to the end of the frame, so the item's WagonController is still
			// reachable just after for unregistering.
			Destroy(item);
			
			if (item.GetComponent<WagonController>() != null)
			{
				SceneManager.UnregisterLifeCycleListener(item, item.GetComponent<WagonController>());
			}
		}
		
		_locomotiveItems.Clear();
	}
	
	/// <summary>
	/// Three characters give locomotive, playground, then wagons 0, 1 and 2, with wagon 2 left as
	/// WorldManager's last controller; without character data only the locomotive is built.
	/// </summary>
	private void InitTrain()
	{
		ClearLocomotive();
	
		InitLocomotive();
		
		if (WagonCharacterDataProvider.Instance.CharacterResponse != null && WagonCharacterDataProvider.Instance.CharacterResponse.data != null) 
		{
			CharacterCollection data = WagonCharacterDataProvider.Instance.CharacterResponse.data;
			
			var count = data.characters.Count;
			float position = 0;
			for (var i = 0; i < count; i++)
			{
				if (i == PlaygroundWagonPosition)
				{
					position = InitPlayground(position, false, i);
				}
				position = InitVideoWagon(position, data, i);
			}
			if (count <= 0) 
			{
				position = InitPlayground(position, true, count);
			}
		}
	}
	
	private void InitLocomotive()
	{
		GameObject locomotiveItem = Instantiate(_locomotivePrefab) as GameObject;
		locomotiveItem.transform.SetParentAndCopyTransform(transform);
		_locomotiveItems.Add(locomotiveItem);
		_wagonCicleControllers.Add(locomotiveItem.GetComponent<CircleController>());
		
		WorldManager.FirstLocomotiveCircleController = locomotiveItem.GetComponent<CircleController>();
		
		var locomotiveController = locomotiveItem.GetComponent<WagonController>();
		locomotiveController.WagonId = locomotiveItem.gameObject.name;
		locomotiveController.WagonPosition = -1;
		// Radius 2.315 at 42 degrees; wagons use radius 2.3 and start from 40 minus their
		// accumulated width.
		locomotiveItem.GetComponent<CircleController>().Init(LocomotiveRadius + TrainAngleOffset, new Vector2(0f, 0f), WagonInitialAngle + 2f, 360, false);
		WorldManager.LastLocomotiveCircleController = locomotiveItem.GetComponent<CircleController>();
	}
	
	private float InitVideoWagon(float position, CharacterCollection charactersCollection, int index)
	{
		var character = charactersCollection.characters[index];
		
		GameObject wagonItem = Instantiate(_wagonPrefab) as GameObject;
		_locomotiveItems.Add(wagonItem);
		_wagonCicleControllers.Add(wagonItem.GetComponent<CircleController>());
		wagonItem.transform.SetParentAndCopyTransform(transform);
		SceneManager.RegisterLifeCycleListener(wagonItem, wagonItem.GetComponent<WagonController>());
		
		var wagonController = wagonItem.GetComponent<WagonController>();
		// Captures this character so a click stores it, clears any previous video list and
		// requests the video wagon scene.
		wagonController.OnClickAction = () => 
		{
			WagonManager.Character = character;
			WagonManager.VideoList = null;
	
			return SceneData.SceneCategory.VideoWagon;
		};
		wagonItem.GetComponent<WagonController>().WagonId = character.id;
		wagonItem.GetComponent<WagonController>().WagonPosition = index;
		var circleController = wagonItem.GetComponent<CircleController>();
		WorldManager.LastLocomotiveCircleController = circleController;
		var offset = index != PlaygroundWagonPosition ? SceneCameraScale * 0.15f : SceneCameraScale * 0.175f;
		// Example: a sprite width of 0.5 at index 1 after position 20 gives 20 + 10 + 3 = 33, so
		// the wagon sits at 40 - 33 = 7 degrees.
		position += wagonItem.GetComponent<VideoWagonController>().WagonSprite.GetComponent<Renderer>().bounds.size.x * SceneCameraScale + offset;
		circleController.Init(LocomotiveRadius + WagonRadiusOffset, new Vector2(0f, 0f), WagonInitialAngle - position, 360, false);
		return position;
	}
	
	private float InitPlayground(float position, bool isLast, int wagonPosition)
	{
		GameObject playgroundItem = Instantiate(_playgroundPrefab) as GameObject;
		
		if (isLast)
		{
			WorldManager.LastLocomotiveCircleController = playgroundItem.GetComponent<CircleController>();
		}
		
		_locomotiveItems.Add(playgroundItem);
		_wagonCicleControllers.Add(playgroundItem.GetComponent<CircleController>());
		playgroundItem.transform.SetParentAndCopyTransform(transform);
		
		var wagon = playgroundItem.GetComponent<WagonController>();
		wagon.WagonId = playgroundItem.gameObject.name;
		wagon.WagonPosition = wagonPosition;
		wagon.OnClickAction = () => 
		{
			var param = new Dictionary<string, string>();
			param.Add("hora", DateTime.Now.Hour + string.Empty);
			
			AnalyticsManager.Instance.LogFlurryTimedEvent("Abriu Vagão de Passatempos", param);
			
			return SceneData.SceneCategory.Playground;
		}  ;
		
		// The advance is width times 19 plus 4.5; a width of 1 from position 0 gives 23.5, placing
		// the playground at 16.5 degrees.
		position += playgroundItem.GetComponent<Renderer>().bounds.size.x * (SceneCameraScale - 1) + 4.5f;
		
		var wagonRadius = 0.03f;
		
		playgroundItem.GetComponent<CircleController>().Init(LocomotiveRadius + WagonRadiusOffset, new Vector2(0f, wagonRadius), WagonInitialAngle - position, 360, false);
		SceneManager.RegisterLifeCycleListener(playgroundItem, wagon);
		
		return position;
	}
}
