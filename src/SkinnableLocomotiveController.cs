/*
 * Builds the train shown in the world and keeps it within bounds. InitTrain creates the locomotive
 * first. When character data exists, it places the playground wagon ahead of the first character,
 * adds one video wagon per character, then adds the optional lullaby wagon and rear piece. Each
 * piece is placed on a shared circle at an angle pushed further back by the length measured from
 * its Spine connection bones. The first and last circle controllers are published to WorldManager.
 * Each frame, wagons outside the visible angle range are deactivated and ApplyElastic springs the
 * world back when the train is dragged past its ends.
 */
using System;
using Spine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Syvelix.BravaVo;
	
public class SkinnableLocomotiveController : MonoBehaviour
{
	/// <summary>
	/// The playground wagon is inserted just before the character with this index.
	/// </summary>
	protected const int PlaygroundWagonPosition = 0;

	private const string WagonNamePrefix = "Wagon_";
	private const string WagonChildImageName = "Image";
	private const string WagonThumbCacheName = "Wagons";
	
	/// <summary>
	/// Every spawned piece in build order, with the locomotive at index 0; InitNeighbourWagons
	/// looks up left neighbours by this order.
	/// </summary>
	protected List<GameObject> _locomotiveItems = new List<GameObject>();
	/// <summary>
	/// Circle controllers of all spawned pieces, used each frame to toggle visibility.
	/// </summary>
	protected List<CircleController> _wagonCicleControllers = new List<CircleController>();
	
    /// <summary>
    /// Added to LocomotiveRadius only for video wagons.
    /// </summary>
    public float WagonRadiusOffset;
    /// <summary>
    /// Multiplied by a wagon's index, or by the item count for the lullaby and rear, and passed as
    /// the last argument to CircleController.Init.
    /// </summary>
    public float VideoWagonDepthOffset;
	public float SceneCameraScale = 20f;
	public float Bounds2Angle = 20f;
	
	/// <summary>
	/// The compression ammout
	/// </summary>
	private float _compression;

	/// <summary>
	/// Has the world button been released in the first place?
	/// </summary>
	private bool _releasedByCompression;

	/// <summary>
	/// Floor for _compression once an end is crossed, so the spring push never starts below 25 ×
	/// SpringConstant.
	/// </summary>
	public float MinCompression = 25f;
	/// <summary>
	/// While the finger is still down, a compression above this makes the spring act as if
	/// released.
	/// </summary>
	public float MaxCompression = 50f;
	/// <summary>
	/// Scales compression into the starting push; 25 × 0.25 gives 6.25.
	/// </summary>
	public float SpringConstant = 0.25f;
	
	/// <summary>
	/// Extra spacing added before the rear piece.
	/// </summary>
	public float RearOffSet = 2f;
	/// <summary>
	/// Subtracted from the playground wagon's measured length, pulling it closer to the piece
	/// ahead.
	/// </summary>
	public float PlayGroundOffSet = 2f;
	
	/// <summary>
	/// Divides the Spine rear-to-front bone distance to turn it into an angle offset; a 390
	/// distance with 39 gives 10.
	/// </summary>
	public float SpineVideoWagonDistanceFactor = 39f;
	public float SpinePlaygroundWagonDistanceFactor = 39f;
	public string _frontConnection = "front_connection";
	public string _rearConnection = "rear_connection";
	public string _motorSound = string.Empty;
	
	/// <summary>
	/// Pieces start at this angle minus their accumulated offset; the locomotive sits 2 ahead of
	/// it.
	/// </summary>
	public float WagonInitialAngle = 40f;
	public float LocomotiveRadius = 1850f;
	public float TrainAngleOffset = .615f;
	
	public GameObject _locomotivePrefab;
	public GameObject _wagonPrefab;
	public GameObject _playgroundPrefab;
	public GameObject _lullabyPrefab;
	public GameObject _rearPrefab;
	
	private static SkinnableLocomotiveController _instance;
	
	#region Methods overridden from Unity

	/// <summary>
	/// Builds the train before Start so SetupWagons finds the spawned wagons.
	/// </summary>
	private void Awake()
	{
		_instance = this;
        
		InitTrain();
	}
	
	private void Start()
	{
		SetupWagons();
		StartCoroutine(WaitIntroForMotor());
	}
	
	private void SetupWagons()
	{
		// Only pieces that carry a SkinnableWagonController get Setup.
		foreach (GameObject locomotiveItem in _locomotiveItems) {
			SkinnableWagonController wagon = locomotiveItem.GetComponent<SkinnableWagonController>();
			if (wagon)	{
				wagon.Setup();
			}
		}
	}
	
	private void OnEnable()
	{
	}

    void OnDestroy()
    {
		_instance = null;

        // Drops the published boundary controllers so WorldManager holds no references to
        // destroyed pieces.
        WorldManager.FirstLocomotiveCircleController = null;
        WorldManager.LastLocomotiveCircleController = null;
	}

    void Update () {
		
		DisableInvisibleWagons();
		
		ApplyElastic();
		
    }
	
	/// <summary>
	/// Waits for the intro before the first motor sound; the empty argument is ignored by
	/// PlayMotorSound.
	/// </summary>
	private System.Collections.IEnumerator WaitIntroForMotor(){
		yield return new WaitForSeconds(3.0f);
		PlayMotorSound(string.Empty);
	}
	
	/// <summary>
	/// Passes itself as the callback argument, so each time AudioManager invokes it the motor sound
	/// starts again. An empty _motorSound plays nothing.
	/// </summary>
	private void PlayMotorSound(string sound){
		
		if(!string.IsNullOrEmpty(_motorSound)){
			AudioManager.Instance.Play(_motorSound, PlayMotorSound, false);
		}
		
	}

    /// <summary>
    /// A piece is active only while its accumulated angle is strictly between 0 and 180. The
    /// activeSelf checks avoid calling SetActive when nothing changes.
    /// </summary>
    private void DisableInvisibleWagons()
    {
        foreach (var circleController in _wagonCicleControllers)
        {
			if((circleController.AccumulatedAngle > 0f) && (circleController.AccumulatedAngle < 180f)) { 
                if (!circleController.gameObject.activeSelf)
                {
                    circleController.gameObject.SetActive(true);
                }
            }else{
                if (circleController.gameObject.activeSelf)
                {
                    circleController.gameObject.SetActive(false);
                }
            }
        }
    }
		
	/// <summary>
	/// Acts like a spring at both ends of the train. Relies on WorldManager's first and last
	/// controllers being set whenever the world has started.
	/// </summary>
	private void ApplyElastic(){
		float firstMinAngle = 100f;
		float lastMaxAngle = 80f;
		
		var lastController = WorldManager.LastLocomotiveCircleController;
		var firstController = WorldManager.FirstLocomotiveCircleController;
		
		// A new press clears the forced release; otherwise a compression above MaxCompression from
		// the previous frame forces it.
		if(Input.GetMouseButtonDown(0)){
			_releasedByCompression = false;
		} else if(_compression > MaxCompression){
			_releasedByCompression = true;
		}
		
		if (WorldManager.WorldStarted()) {
			// Front limit. Example: compression 25 and SpringConstant 0.25 give an origin of 6.25.
			// At angle 50, t = 0.5, so push = 6.25 + (0.25 − 6.25) × 0.5 = 3.25, and the world
			// rotates by 3.25. The push shrinks toward 0.25 as the angle nears 100.
			if(firstController.AngleInDegrees < firstMinAngle) {
				// First wagon crossed the first min angle
				if(_compression < MinCompression) {
					_compression = MinCompression;
				}

                if (!Input.GetMouseButton(0) || _releasedByCompression)
                {
					float origin = _compression * SpringConstant;
					float push = Mathf.Lerp(origin, .25f, firstController.AngleInDegrees / firstMinAngle);

					// Caps the push so this frame never carries the first wagon beyond 100.
					if (firstController.AngleInDegrees + push > firstMinAngle) {
						push = firstMinAngle - firstController.AngleInDegrees;
					}

					WorldManager.RotateWorld(push);
				} else {
					// While held, compression tracks how far past the limit the train is. At angle
					// 40 it becomes 60, above MaxCompression 50, so the next frame releases the
					// spring.
					_compression = firstMinAngle - firstController.AngleInDegrees;
				}
			} else if(lastController.AngleInDegrees > lastMaxAngle) {
				// Last wagon crossed the last max angle
				if(_compression < MinCompression) {
					_compression = MinCompression;
				}

				if (!Input.GetMouseButton(0) || _releasedByCompression){
					float origin = _compression * SpringConstant;
					// Mathf.Lerp clamps t to [0, 1], and t = 2 − angle/80. Example: at angle 100,
					// t = 0.75. With an origin of 6.25, push = 6.25 − 6 × 0.75 = 1.75, so the
					// world rotates by −1.75. At 80 the push is 0.25, and from 160 onward it is
					// the full origin.
					float push = Mathf.Lerp(origin, .25f, 1 - (lastController.AngleInDegrees / lastMaxAngle - 1));

					// Caps the push so the last piece stops at 80 instead of crossing back inside.
					if (lastController.AngleInDegrees - push < lastMaxAngle) {
						push = lastController.AngleInDegrees - lastMaxAngle;
					}

					WorldManager.RotateWorld(-push);
				} else {
					_compression = lastController.AngleInDegrees - lastMaxAngle;
				}
			} else {
				// Inside both limits the spring state resets, so the next overshoot starts again
				// from MinCompression.
				_releasedByCompression = false;
				_compression = 0f;
			}
		}
			
	}
	
	#endregion

	#region Methods

	/// <summary>
	/// Rebuilds the train through the live instance and does nothing if there is none. It yields
	/// once so callers can run it as a coroutine.
	/// </summary>
	public static IEnumerator ResetLocomotive() {
		
		if (_instance != null) {
			_instance.InitTrain();
			_instance.SetupWagons();
		}
		
		yield return null;
	
	}
	
	/// <summary>
	/// Unity's Destroy is deferred to the end of the frame, so the WagonController lookup after it
	/// still works for unregistering.
	/// </summary>
	private void ClearLocomotive() {
		
		_wagonCicleControllers.Clear();
		
		foreach (GameObject locomotiveObject in _locomotiveItems) {
			Destroy(locomotiveObject);
			if(locomotiveObject.GetComponent<WagonController>()!=null) {
				SceneManager.UnregisterLifeCycleListener(locomotiveObject, locomotiveObject.GetComponent<WagonController>());
			}
		}
		
		_locomotiveItems.Clear();
		
	}
	
	/// <summary>
	/// Without character data, only the locomotive is built. With data, the order for two
	/// characters is: locomotive, playground, wagon 0, wagon 1, then lullaby and rear if their
	/// prefabs are set. Position carries the summed angle offsets from piece to piece.
	/// </summary>
	private void InitTrain() {

		ClearLocomotive();
		
        InitLocomotive();
			
		if(WagonCharacterDataProvider.Instance.CharacterResponse!= null && WagonCharacterDataProvider.Instance.CharacterResponse.data!= null) {
			CharacterCollection charactersCollection = WagonCharacterDataProvider.Instance.CharacterResponse.data; 
		
            // Wagons init
            int charactersCount = charactersCollection.characters.Count;
			float position = 0;

			for (int count = 0; count < charactersCount; count++) {

				if (count == PlaygroundWagonPosition)
				{
					// Playground Wagon
					position = InitPlayground(position, false);
				}
				
				// Current wagon
				position = InitVideoWagon(position, charactersCollection, count);
			}
			
			// Playground Wagon
            if (charactersCount <= 0)
            {
                // When the character list is empty, the playground is the only wagon and becomes
                // the last controller.
                position = InitPlayground(position, true);
            }
            
			
			if (_lullabyPrefab != null){
				position = InitLullaby (position);
			}
			
            // Rear
			if(_rearPrefab != null){
				InitRear (position);
			}
		}
    
	}

	/// <summary>
	/// Publishes the locomotive as both first and last controller. Each later piece that marks
	/// itself last replaces the last one.
	/// </summary>
	private void InitLocomotive(){
		GameObject locomotive = Instantiate(_locomotivePrefab) as GameObject;
		locomotive.transform.SetParentAndCopyTransform(this.transform);
		_locomotiveItems.Add(locomotive);
		
		_wagonCicleControllers.Add(locomotive.GetComponent<CircleController>());
        WorldManager.FirstLocomotiveCircleController = locomotive.GetComponent<CircleController>();

		WagonController wagonController = locomotive.GetComponent<WagonController>();
		wagonController.WagonId = locomotive.gameObject.name;
		
		locomotive.GetComponent<CircleController>().Init(LocomotiveRadius, new Vector2(0, 0), WagonInitialAngle + 2f, 360, false);
        WorldManager.LastLocomotiveCircleController = locomotive.GetComponent<CircleController>();
	}
	
	private float InitVideoWagon(float position, CharacterCollection charactersCollection, int count){
		
		CharacterData character = charactersCollection.characters[count];

		var videoWagon = Instantiate(_wagonPrefab) as GameObject;
		_locomotiveItems.Add(videoWagon);

		_wagonCicleControllers.Add(videoWagon.GetComponent<CircleController>());
		videoWagon.transform.SetParentAndCopyTransform(this.transform);

		SceneManager.RegisterLifeCycleListener(videoWagon, videoWagon.GetComponent<WagonController>());

		var wagonController = videoWagon.GetComponent<WagonController>();

		// The closure captures this wagon's character. Characters with a video-group response open
		// the group scene; others open the plain video wagon scene and clear its video list.
		wagonController.OnClickAction = () => 
		{
			if(WagonVideoDataProvider.Instance.VideoGroupResponses.ContainsKey(character.id)) {
				WagonGroupManager.Character = character;
				return SceneData.SceneCategory.VideoGroupWagon;
			}else{
				WagonManager.Character = character;
				WagonManager.VideoList = null;
				return SceneData.SceneCategory.VideoWagon;
			}
		};
		
		videoWagon.GetComponent<WagonController>().WagonId = character.id;
		videoWagon.GetComponent<WagonController>().WagonPosition = count;
        CircleController wagonCircle = videoWagon.GetComponent<CircleController>();
		WorldManager.LastLocomotiveCircleController = wagonCircle;
		
		SkinnableVideoWagonController wagon = videoWagon.GetComponent<SkinnableVideoWagonController>();
		// For count ≥ 0 this passes count + 1. Inside, that resolves to the previous entry of
		// _locomotiveItems. That entry is the playground for count 0 and the prior video wagon
		// after that.
		InitNeighbourWagons(wagon, (count + 1) > 0 ? count + 1 : count);
		Skeleton skeleton = wagon.SkeletonAnimation.skeleton;
		// Spacing is this wagon's own bone span divided by the factor. The wagon is then placed at
		// WagonInitialAngle minus the running total, behind everything before it.
		position += (skeleton.FindSlot(this._rearConnection).Bone.WorldX - skeleton.FindSlot(this._frontConnection).Bone.WorldX) / SpineVideoWagonDistanceFactor;
		wagonCircle.Init(LocomotiveRadius + WagonRadiusOffset, new Vector2(0, 0), WagonInitialAngle - position, 360, false, VideoWagonDepthOffset * count);

		return position;
	}
	
	/// <summary>
	/// Returns the updated running offset. Its click logs a timed analytics event with the current
	/// hour before opening the playground scene.
	/// </summary>
	private float InitPlayground(float position, bool isLast){
		var playground = Instantiate(_playgroundPrefab) as GameObject;
		
		if(isLast) {
            WorldManager.LastLocomotiveCircleController = playground.GetComponent<CircleController>();
        }
		
		_locomotiveItems.Add(playground);
		_wagonCicleControllers.Add(playground.GetComponent<CircleController>());

		playground.transform.SetParentAndCopyTransform(this.transform);
		
		WagonController wagonController = playground.GetComponent<WagonController>();
		wagonController.WagonId = playground.gameObject.name;
		wagonController.OnClickAction = () => 
		{
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			
			eventParams.Add("hora", DateTime.Now.Hour + "");
			AnalyticsManager.Instance.LogFlurryTimedEvent("Abriu Vagão de Passatempos", eventParams);				
			return SceneData.SceneCategory.Playground;
		};
		
		SkinnableWagonController wagon = playground.GetComponent<SkinnableWagonController>();
		// Index 0 links no neighbour, so the playground gets no left or right wagon set here.
		this.InitNeighbourWagons(wagon, 0);
		
		Skeleton skeleton = wagon.SkeletonAnimation.skeleton;
		float distance = (skeleton.FindSlot(this._rearConnection).Bone.WorldX - skeleton.FindSlot(this._frontConnection).Bone.WorldX) / SpinePlaygroundWagonDistanceFactor;

		// Uses the playground factor and subtracts PlayGroundOffSet; for example, a span of 10
		// with an offset of 2 adds 8.
		position += distance - PlayGroundOffSet;
		playground.GetComponent<CircleController>().Init(LocomotiveRadius, new Vector2(0, 0), WagonInitialAngle - position, 360, false);
		
		SceneManager.RegisterLifeCycleListener(playground, wagonController);
		
		return position;
	}
		
	/// <summary>
	/// Always becomes the last controller, replaced only by the rear. Like the playground, it gets
	/// no neighbour links.
	/// </summary>
	private float InitLullaby (float position){
		var lullaby = Instantiate(_lullabyPrefab) as GameObject;
		WorldManager.LastLocomotiveCircleController = lullaby.GetComponent<CircleController>();
		
		_locomotiveItems.Add(lullaby);
		_wagonCicleControllers.Add(lullaby.GetComponent<CircleController>());
		
		lullaby.transform.SetParentAndCopyTransform(this.transform);
		
		WagonController wagonController = lullaby.GetComponent<WagonController>();
		wagonController.WagonId = lullaby.gameObject.name;
		wagonController.OnClickAction = () => 
		{
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			
			eventParams.Add("hora", DateTime.Now.Hour + "");
			AnalyticsManager.Instance.LogFlurryTimedEvent("Abriu Vagão Lullaby", eventParams);
				
			return SceneData.SceneCategory.Lullaby;
		};
		
		SkinnableWagonController wagon = lullaby.GetComponent<SkinnableWagonController>();
		InitNeighbourWagons(wagon, 0);
		
		Skeleton skeleton = wagon.SkeletonAnimation.skeleton;
		float distance = (skeleton.FindSlot(this._rearConnection).Bone.WorldX - skeleton.FindSlot(this._frontConnection).Bone.WorldX) / SpinePlaygroundWagonDistanceFactor;

		position += distance;
		// The depth term uses the item count after this piece was added.
		lullaby.GetComponent<CircleController>().Init(LocomotiveRadius, new Vector2(0, 0), WagonInitialAngle - position, 360, false, VideoWagonDepthOffset * _locomotiveItems.Count);
		
		SceneManager.RegisterLifeCycleListener(lullaby, wagonController);
		
		return position;
	}

	/// <summary>
	/// Spawns the rear as the final piece, placed RearOffSet behind the running offset. Nothing
	/// after it needs the position, so none is returned.
	/// </summary>
	private void InitRear(float position){
		var rear = Instantiate(_rearPrefab) as GameObject;
		WorldManager.LastLocomotiveCircleController = rear.GetComponent<CircleController>();
		
		_locomotiveItems.Add(rear);
		_wagonCicleControllers.Add(rear.GetComponent<CircleController>());
		
		rear.transform.SetParentAndCopyTransform(this.transform);
	
		position += RearOffSet;
		rear.GetComponent<CircleController>().Init(LocomotiveRadius, new Vector2(0, 0), WagonInitialAngle - position, 360, false, VideoWagonDepthOffset * _locomotiveItems.Count);
		
	}
	
	/// <summary>
	/// Links a wagon to the item just before it in _locomotiveItems and back again. A passed index
	/// of 0 becomes 1, fails the check, and links nothing.
	/// </summary>
	private void InitNeighbourWagons(SkinnableWagonController wagon, int index){
		index++;
		
		if (index - 1 > 0){
			wagon.LeftWagonController = this._locomotiveItems[index - 1].GetComponent<SkinnableWagonController>();
			wagon.LeftWagonController.RightWagonController = wagon;
		}
	}
	#endregion

}
