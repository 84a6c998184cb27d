/*
 * Tracks every food piece in play: it spawns their GameObjects, orders their drawing, picks them
 * under touches, limits how many there are and cuts them in two. Instances sit in several lists at
 * once: activeFood holds what is in play, tableFood and toolFood record where a piece belongs, and
 * liquidFood, cachedFood and selectedFood hold the other groups. Spawning adds an instance to
 * these lists, builds its object from FoodPrefab, and usually ends with CheckMaxFood, which drops
 * or absorbs the oldest pieces. Cutting runs SliceFood, then SliceAndCreateFgo, SliceMesh and
 * CompleteSide, which builds one FoodInstance per side and spawns an object when a side needs its
 * own root. Start creates the lists and subscribes to touch, tool and Box2D callbacks, so it must
 * run before any of them fire.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodController : SingleBehaviour<FoodController>, B2DCollisionListener
{
	/// <summary>
	/// Food render queues start here in LateUpdate, and Update resets TopRenderQueue to
	/// MaxRenderQueue, 80 above this value.
	/// </summary>
	public static int RenderBase = 2010;
	public static int MaxRenderQueue = RenderBase + 80;

	/// <summary>
	/// These three limits and the per-device values replace the inspector values in Start.
	/// </summary>
	public int MaxTableFood = 10;
	public int MaxPiecesPerCombination = 10;
	public int MaxSlicesPerFood = 20;
	public int SnapingDelayFrames = 15;
	public GameObject FoodPrefab;
	public Material FoodNoZMaterial;
	public Material FoodFrontMaterial;
	public Material FoodFrontTex2Material;
	public Material FoodBackMaterial;
	public float LiftingDelayCuttingBoard = 0.1f;
	[HideInInspector]
	public float LiftingDelay;

	public AnimationCurve FoodEatCurve;
	public AnimationCurve FoodEatScaleCurve;

	public AnimationCurve FoodSelectPopScaleCurve;

	[HideInInspector]
	public List<FoodInstance> activeFood;
	/// <summary>
	/// Filled when a piece spawns while CharacterViewController exists or is placed on the table;
	/// SaveTableFood and RestoreToolFoodToTable work from it.
	/// </summary>
	private List<FoodInstance> tableFood;
	/// <summary>
	/// Pieces spawned while no CharacterViewController exists, or restored onto the tool;
	/// RestoreToolFoodToTable moves them to the table and then empties this list.
	/// </summary>
	private List<FoodInstance> toolFood;
	[HideInInspector]
	public List<FoodInstance> liquidFood;
	/// <summary>
	/// Pieces registered through AddCachedFoodInstance that have no object yet;
	/// RestoreToolFoodToTable spawns them after the tool food.
	/// </summary>
	private List<FoodInstance> cachedFood;
	/// <summary>
	/// Stays null until a select call creates it; both RestoreSelectedFoodToTool methods set it
	/// back to null once they have spawned its pieces.
	/// </summary>
	private List<FoodInstance> selectedFood;

	/// <summary>
	/// Pre-incremented in CreateFoodInstance, so the first ID handed out is 1.
	/// </summary>
	int nextInstanceID;
	public float FoodEatTime;
	public float MinimumValidBoxArea = 1;
	public float MinDistanceToSeparate = 1;

	[HideInInspector]
	public FoodInstance LastInteractedFoodInstance;
	/// <summary>
	/// A Unity layer index. Raycasts use it as the mask 1 &lt;&lt; FoodLayer, and the restore and
	/// slice paths pass it as the spawn layer.
	/// </summary>
	public int FoodLayer;

	public DeviceLockFilter SmallScreenFilter;
	int RenderQuqueCounter;

	public int TopRenderQueue;

	public delegate Vector3 ComputeFoodPositionHandler(FoodGameObject fgo);
	/// <summary>
	/// SolveSpawnPoint calls this with the object moved to the clamped spawn point and uses its
	/// return value in place of that point.
	/// </summary>
	public event ComputeFoodPositionHandler OnComputeFoodSpawnPosition;

	public delegate void OnFoodGameObjectSpawnedHandler(FoodGameObject fGo);
	public event OnFoodGameObjectSpawnedHandler OnFoodGameObjectSpawned;

	public delegate void OnFoodGameObjectDestroyedHandler(FoodInstance instance);
	public event OnFoodGameObjectDestroyedHandler OnFoodGameObjectDestroyed;

	public delegate float ComputeFoodScaleHandler(FoodInstance instance);
	/// <summary>
	/// When no handler is set, the scale is 1. The value is applied to all three axes.
	/// </summary>
	public event ComputeFoodScaleHandler OnComputeFoodSpawnScale;

	public delegate void OnFoodCollisionHandler(FoodGameObject fGo, Box2DCollisionLayers collisiontype);
	public event OnFoodCollisionHandler OnFoodCollision;

	float lastSound;
	/// <summary>
	/// The radius of the sphere cast in OnTouch; Start sets it from BaseFingerSize.
	/// </summary>
	float fingerSize;
	public float BaseFingerSize = 1;

	[HideInInspector]
	public float liftOffset;
	public float BaseLiftOffset = 1;

	[HideInInspector]
	public Mesh ShadowMesh;
	public Material ShadowMaterial;

	/// <summary>
	/// Copied from ToolRootController each time a tool loads.
	/// </summary>
	bool AllowInnerCollision;

	/// <summary>
	/// These shader property IDs are filled in Start, so any code that reads them must run after
	/// Start.
	/// </summary>
	[HideInInspector] public int _MainTex;
	[HideInInspector] public int _SecTex;
	[HideInInspector] public int _Blend;

	[HideInInspector] public int _ModColor;
	[HideInInspector] public int _ModColorBlend;

	[HideInInspector] public int _SplatOffset;

	public float FryedThreshold = 0.5f;
	public float BoiledThreshold = 0.5f;
	public float BakedThreshold = 0.5f;
	public float DeepFrydedThreshold = 0.5f;

	public Liquid.LiquidState LiquidState;

	void Awake() {
		// LiftingDelay is zeroed before any Start runs.
		LiftingDelay = 0;
	}

	void Start() 
	{
		// The device filter overrides the inspector caps used by CheckMaxFood, OnContactFilter and
		// CheckMaxSlices.
		MaxTableFood = SimplyLimiter.Instance.CurrentDeviceLockFilter.MaxFoodAmount;
		MaxPiecesPerCombination = SimplyLimiter.Instance.CurrentDeviceLockFilter.MaxCombinedFood;
		MaxSlicesPerFood = SimplyLimiter.Instance.CurrentDeviceLockFilter.MaxSlices;

		// The lists are created here and not where the fields are declared, so a list call that
		// runs before Start finds null. selectedFood is left null on purpose.
		activeFood = new List<FoodInstance>();
		tableFood = new List<FoodInstance>();

		toolFood = new List<FoodInstance>();
		liquidFood = new List<FoodInstance>();
		cachedFood = new List<FoodInstance>();

		// OnDestroy removes these three subscriptions again.
		ToolLoader.Instance.OnToolDestroyed += OnToolDestroyed;
		ToolLoader.Instance.OnToolWillBeDestroyed += OnToolWillBeDestroyed;
		ToolLoader.Instance.OnToolLoaded += OnToolLoaded;

		SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.FOOD);

		// When the small-screen filter passes, both sizes grow by half. For example, a
		// BaseFingerSize of 1 becomes a 1.5 cast radius.
		fingerSize = BaseFingerSize * (SmallScreenFilter.Passed ? 1.5f : 1f);
		liftOffset = BaseLiftOffset * (SmallScreenFilter.Passed ? 1.5f : 1f);

		_MainTex = Shader.PropertyToID("_MainTex");
		_SecTex = Shader.PropertyToID("_SecTex");
		_Blend = Shader.PropertyToID("_Blend");
		_ModColor = Shader.PropertyToID("_ModColor");
		_ModColorBlend = Shader.PropertyToID("_ModColorBlend");
		_SplatOffset = Shader.PropertyToID("_SplatOffset");

		// From here on, every Box2D fixture pair goes through OnContactFilter to decide whether it
		// collides.
		NativeBox2D.B2D.OnContactFilter += OnContactFilter;

		LiquidState.empty = true;

		// One slot for each name in Box2DCollisionLayers plus one. OnCollisionBegin indexes it
		// with the other body's layer index, so an enum with 8 names gives 9 slots.
		int size=System.Enum.GetNames(typeof(Box2DCollisionLayers)).Length+1;
		soundsPerLayer=new int[size];
	}

	/// <summary>
	/// For each new press it sphere-casts into the food layer, picks the hit drawn on top (the
	/// highest LastRenderQueue), and passes the touch to that piece's FoodDrag.
	/// </summary>
	void OnTouch(List<STTouch> touches) 
	{
		if(activeFood.Count == 0 || !ToolRootController.Instance.AllowFoodDrag) return;
		foreach(STTouch touch in touches) {
			// Only fresh presses that no higher-priority delegate has consumed are handled.
			if(touch.State != STTouchState.Press || touch.Used) continue;
			// The cast runs 1000 units along the touch ray with radius fingerSize.
			RaycastHit[] hits = Physics.SphereCastAll(touch.ToRay(GameCamera.Instance.camera), fingerSize, 1000f, 1 << FoodLayer);
			// Starting at -1 lets the first hit with queue 0 or more win. Because the comparison
			// is >=, a tie goes to the later hit in the array.
			int topQueue = -1;
			Collider col = null; 
			FoodDrag foodDrag = null;
			foreach(RaycastHit hit in hits) {
				FoodGameObject objInteracted = hit.collider.GetComponent<FoodGameObject>();
				if(objInteracted == null) continue;
				FoodDrag foodDragInteracted = objInteracted.GetComponent<FoodDrag>();
				if(foodDragInteracted == null) continue;
				// Floating food that already holds all the touches it can take is passed over, so
				// the touch can reach the food below it.
				if(foodDragInteracted.HasAllTouches() && objInteracted.floating) continue;
				if(objInteracted.eating) continue;
				if(objInteracted.LastRenderQueue >= topQueue) {
					col = hit.collider;
					foodDrag = foodDragInteracted;
					topQueue = objInteracted.LastRenderQueue;
					// This updates on every hit that beats the best so far, so it ends on the
					// piece that receives the touch.
					LastInteractedFoodInstance = objInteracted.Instance;
				}
			}
			if(foodDrag != null) {
				foodDrag.OnTouchPress(touch, col);
			}
		}		
	}

	/// <summary>
	/// Box2D contact filter. A body's user data is its layer. Two bodies with the same user data
	/// never collide, but two food bodies that touch may still start an attach, as long as the
	/// joined piece count stays within MaxPiecesPerCombination. Floating food is skipped.
	/// </summary>
	public bool OnContactFilter(System.IntPtr fixtureA, System.IntPtr fixtureB)
	{
		System.IntPtr body_a = NativeBox2D.B2D.GetBody(fixtureA);
		System.IntPtr body_b = NativeBox2D.B2D.GetBody(fixtureB);
		int layerA = NativeBox2D.B2D.GetUserData(body_a);
		int layerB = NativeBox2D.B2D.GetUserData(body_b);

		if (layerA == (int)Box2DCollisionLayers.food && layerB == (int)Box2DCollisionLayers.food) {
			FoodGameObject a = null;
			FoodGameObject b = null;
			// A linear search. Each instance is checked against body_a first and body_b second,
			// and floating pieces never match.
			foreach (FoodInstance instance in activeFood) {
				if (instance.Object.floating) 
					continue;
				if (instance.Object.body.body == body_a) {
					a = instance.Object;
				} else if (instance.Object.body.body == body_b) {
					b = instance.Object;
				}
				if (a != null && b != null) 
					break;
			}
			if (a != null && b != null) {
				int aCount = a.Instance.RootCountInstances();
				int bCount = b.Instance.RootCountInstances();
				// For example, with a limit of 10, roots of 6 and 4 pieces may attach but 6 and 5
				// may not.
				if (aCount + bCount <= MaxPiecesPerCombination) {
					// Each side gets its own fixture first, so each drag sees the pair from its
					// own point of view.
					if(a.drag.LookingForAttachment()) 
						a.drag.OnCollidingWithFood(fixtureA, fixtureB);
					if(b.drag.LookingForAttachment()) 
						b.drag.OnCollidingWithFood(fixtureB, fixtureA);
				}
			}
		}
		// Returning false stops the collision. Bodies on the same layer, food against food
		// included, pass through each other even after the attach hooks above have run.
		return (layerA != layerB);
	}

	/// <summary>
	/// Registers for food-layer collision callbacks each time a tool loads; OnDestroy removes the
	/// registration.
	/// </summary>
	void OnToolLoaded() 
	{
		B2DCollisionManager.AddOnCollisionListener((long)Box2DCollisionLayers.food, this);
		AllowInnerCollision = ToolRootController.Instance.AllowFoodInnerCollision;
	}

	/// <summary>
	/// The top queue value returns to MaxRenderQueue at the start of every frame.
	/// </summary>
	void Update() 
	{
		TopRenderQueue=MaxRenderQueue;
	}

	/// <summary>
	/// Runs after all movement. The counter passes by ref from one Render call to the next, so each
	/// piece can take the next free queue in activeFood order.
	/// </summary>
	void LateUpdate()
	{
	    int RenderQueue = RenderBase;
		foreach(FoodInstance instance in activeFood) {
			if(instance.Object != null) 
				instance.Object.Render(ref RenderQueue);
		}

	      
	    // Every 0.3 seconds the sound limits reset. Within one window, each body sounds at most
	    // once per other layer, and each other layer sounds at most maxTypeSounds times.
	    if(Time.time-playSoundsTime>0.3f)
	    {
	        playSoundsTime=Time.time;
	        playedSounds.Clear();
	        for (int i = 0; i < soundsPerLayer.Length; i++)
	        {
	            soundsPerLayer[i]=0;
	        }
	    }

	}

	int[] soundsPerLayer;
	float playSoundsTime;
	/// <summary>
	/// Only the native overlap result is returned; the two contact points are dropped.
	/// </summary>
	public bool CheckFoodOverlap(FoodGameObject fgoA, FoodGameObject fgoB)
	{
		Vector2 pointA, pointB;
		return NativeBox2D.B2D.TestOverLap(fgoA.body.body, fgoB.body.body, out pointA, out pointB);
	}
	/// <summary>
	/// Keyed by native body pointer. Holds the other-layer indices this body has already sounded
	/// against in the current window.
	/// </summary>
	Dictionary<System.IntPtr,List<int>> playedSounds=new Dictionary<System.IntPtr, List<int>>();
	int maxTypeSounds = 3;
	/// <summary>
	/// Throttles the contact, finds the food whose body is thisBody, and, if it moves faster than
	/// 5, plays an impact clip for the other layer and a squish clip for its softness, then raises
	/// OnFoodCollision.
	/// </summary>
	public void OnCollisionBegin(int thisIndex, int otherIndex, System.IntPtr thisBody, System.IntPtr otherBody)
	{
	    List<int> soundedLayers;
	    // The pair is recorded before the per-layer check below. If that check rejects the pair,
	    // it stays silent until the next reset.
	    if (!playedSounds.TryGetValue(thisBody,out soundedLayers))
	    {
	        soundedLayers=new List<int>();
	        soundedLayers.Add(otherIndex);
	        playedSounds.Add(thisBody,soundedLayers);
	    }
	    else
	    {
	        if(soundedLayers.Contains(otherIndex))
	            return;
	        else
	        {
	            soundedLayers.Add(otherIndex);
	        }
	    }



        // soundsPerLayer has one slot per layer name plus one. Larger layer indices are ignored
        // so they cannot run past the array.
        if(otherIndex>=soundsPerLayer.Length||soundsPerLayer[otherIndex]>=maxTypeSounds)
            return;

        // The slot is used up before the speed test. A slow or floating contact still counts
        // toward the layer's limit.
        soundsPerLayer[otherIndex]++;

		foreach(FoodInstance instance in activeFood) {
			if(instance.Object != null && instance.Object.body != null && instance.Object.body.body == thisBody) {
				if(instance.Object.floating)return;
				Vector2 velocity;
				NativeBox2D.B2D.GetLinearVelocity(instance.Object.body.body, out velocity);
				float magnitude = velocity.magnitude;
				if(magnitude > 5) {
					// The speed above 5 maps to 0..1 over the next 20 units. For example, 15 gives
					// (15-5)/20 = 0.5, and 25 or more gives 1.
					magnitude = Mathf.Clamp01(((magnitude - 5) / 20f));
					Box2DCollisionLayers otherLayer = (Box2DCollisionLayers)otherIndex;
					bool playCollisionClip = true;
					if(otherLayer == Box2DCollisionLayers.wall) {
						SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.FoodHitWall, magnitude);
					} else if(otherLayer == Box2DCollisionLayers.food) {
						SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.FoodHitFood, magnitude);
					} else if(otherLayer == Box2DCollisionLayers.plate) {
						SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.FoodHitPlate, magnitude);
					} else if(otherLayer == Box2DCollisionLayers.container) {
						// Containers get neither the impact clip nor the squish clip. A juicer or
						// an unlisted layer gets no impact clip but still plays the squish clip.
						playCollisionClip = false;
					} else if(otherLayer == Box2DCollisionLayers.juicer) {
						
					} else if(otherLayer == Box2DCollisionLayers.metal) {
						SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.FoodHitMetal, magnitude);
					} else {
						playCollisionClip = true;
					}
					if(playCollisionClip) {
						// Above 0.5 the level runs from 0.1 to 0.2: squishiness 0.75 gives
						// Lerp(0.1, 0.2, 0.5) = 0.15. From 0 to 0.5 it runs from 0 to 0.1: 0.25
						// gives 0.05. At 0 nothing plays. Speed does not change these levels.
						float squishiness = instance.OriginBlueprint.Squishiness;
						if(squishiness > 0.5f) {
							SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.FoodCut, Mathf.Lerp(0.1f, 0.2f, (squishiness - 0.5f) * 2f));
						} else if(squishiness > 0f) {
							SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.FoodRoughness, Mathf.Lerp(0, 0.1f, squishiness * 2f));
						}
					}

					// Fires only for impacts faster than 5 on non-floating food.
					if(OnFoodCollision != null) OnFoodCollision(instance.Object, otherLayer);
					lastSound = Time.time;
				}
				// Only the first instance whose body matches is handled.
				break;
			}
		}
	}

	/// <summary>
	/// Required by B2DCollisionListener. Food takes no action after the solver step or when a
	/// contact ends.
	/// </summary>
	public void OnPostSolveCollision(int thisIndex, int otherIndex, System.IntPtr impulse)
	{
	}

	public void OnCollisionEnd(int thisIndex, int otherIndex)
	{
	}

	void OnDestroy() {
		B2DCollisionManager.RemoveOnCollisionListener((long)Box2DCollisionLayers.food, this);
		NativeBox2D.B2D.OnContactFilter -= OnContactFilter;
		if(ToolLoader.Instance != null) {
			ToolLoader.Instance.OnToolDestroyed -= OnToolDestroyed;
			ToolLoader.Instance.OnToolWillBeDestroyed -= OnToolWillBeDestroyed;
			ToolLoader.Instance.OnToolLoaded -= OnToolLoaded;
		}
	}

	/// <summary>
	/// Saves table positions while the objects still exist, and only when the character view is up.
	/// </summary>
	void OnToolWillBeDestroyed() {
		if(CharacterViewController.Instance != null) {
			SaveTableFood();
		}
	}

	/// <summary>
	/// Every food object is destroyed and activeFood starts empty. tableFood and toolFood keep
	/// their instances, so RestoreToolFoodToTable can spawn them again.
	/// </summary>
	void OnToolDestroyed() 
	{
		foreach(FoodInstance instance in activeFood) 
		{
			if(instance.Object != null) Object.Destroy(instance.Object.gameObject);
			instance.Object = null;
		}
		activeFood = new List<FoodInstance>();
	}

	internal FoodInstance CreateFoodInstance(FoodBlueprint blueprint) 
	{
		return new FoodInstance(blueprint, ++nextInstanceID, true);
	}

	/// <summary>
	/// Always records the piece as table food, whatever view is up. If a touch is given, the new
	/// object takes it so the drag goes on. CheckMaxFood may then drop older pieces.
	/// </summary>
	public FoodGameObject CreateTableFood(FoodInstance instance, STTouch touch, Vector3 position, float rot, int layer=0) 
	{
		activeFood.Add(instance);
		tableFood.Add(instance);
		InstanceFoodObject(instance, position, Quaternion.Euler(0,0,rot), false, false, layer);

		if(touch != null) 
		{
			instance.Object.GetComponent<FoodDrag>().TakeTouch(touch, true);
		}

		CheckMaxFood();
		return instance.Object;
	}

	/// <summary>
	/// Runs two passes. The first limits distinct origins when the tool allows fewer than
	/// MaxTableFood. The second drops the oldest pieces while ComputeTotalFood is above
	/// MaxTableFood.
	/// </summary>
	void CheckMaxFood() 
	{
		if(ToolRootController.Instance.MaxFoodOriginsOnTool < MaxTableFood) 
		{
			int max = ToolRootController.Instance.MaxFoodOriginsOnTool;
			List<FoodInstance> overloadedFood = new List<FoodInstance>();

			// Counting each piece on its own: the oldest Count - max entries overflow, whatever
			// their origin. For example, 7 active pieces with max 3 overflow indices 0 to 3.
			if(ToolRootController.Instance.CountFoodOriginsPerSeparate) {
				for(int i=0; i<activeFood.Count; i++) {
					var instance = activeFood[i];
					if(i < activeFood.Count - max) {
						overloadedFood.Add(instance);
					} else break;
				}
			} else {
				// For example, with max 2 and origins A, B, A, C from newest to oldest, A and B
				// are counted and C overflows.
				HashSet<int> originIDsCounted = new HashSet<int>();
				// Walks newest to oldest and keeps the first max distinct origins. Once that many
				// are counted, pieces from any other origin overflow.
				for(int i=activeFood.Count-1; i>=0; i--) {
					var instance = activeFood[i];
					if(originIDsCounted.Count == max && !originIDsCounted.Contains(instance.OriginInstanceID)) {
						overloadedFood.Add(instance);
					} else {
						originIDsCounted.Add(instance.OriginInstanceID);
					}
				}
			}

			// Overflowed pieces are either absorbed by the tray or made to fall. This pass does
			// not take them out of the lists.
			foreach(var instance in overloadedFood) 
			{
				if(instance.Object != null) {
					if(ToolRootController.Instance.AbsorbExtraFoodPieces) TrayController.Instance.AbsorbFood(instance.Object);
					else instance.Object.FallDown();
				}
			}
		}

		// Each pass needs activeFood[0] to leave activeFood or lose its object; otherwise the
		// total does not go down.
		while (ComputeTotalFood() > MaxTableFood) 
		{
			var instance = activeFood[0];
			var instancesToRemove = new List<FoodInstance>();
			instancesToRemove.Add(instance);

			// Without absorption, every piece of the oldest piece's origin falls together. With
			// absorption, only that one oldest piece is absorbed on each pass.
			if(!ToolRootController.Instance.AbsorbExtraFoodPieces)
			{
				foreach (var auxInstance in activeFood)
				{
					if(auxInstance.OriginInstanceID == instance.OriginInstanceID && auxInstance != instance)
					{
						instancesToRemove.Add(auxInstance);
					}
				}

				foreach (var removeInstance in instancesToRemove)
				{
					// MakeFoodFallDown takes the piece out of activeFood, which lets the while
					// condition move on.
					MakeFoodFallDown(removeInstance.Object);
					if(tableFood.Contains(removeInstance)) tableFood.Remove(removeInstance);
					if(toolFood.Contains(removeInstance)) toolFood.Remove(removeInstance);
				}
			}
			else
			{
				foreach (var removeInstance in instancesToRemove)
					TrayController.Instance.AbsorbFood(removeInstance.Object);
			}
		}
	}

	/// <summary>
	/// Each piece with an object adds half of RootCountInstances, rounded up. A count of 1 or 2
	/// adds 1, and a count of 3 adds 2.
	/// </summary>
	int ComputeTotalFood() 
	{
		int total = 0;
		foreach(FoodInstance instance in activeFood) {
			if(instance.Object != null) {
				total += Mathf.CeilToInt(instance.RootCountInstances() * 0.5f);
			}
		}
		return total;
	}

	/// <summary>
	/// Counts pieces of the same origin from newest to oldest, including this one, and drops every
	/// piece past MaxSlicesPerFood.
	/// </summary>
	void CheckMaxSlices(FoodInstance instance) 
	{
		List<FoodInstance> overloadedFood = new List<FoodInstance>();
		// Starts at 1 to count the new piece. Same-origin pieces are counted from newest to
		// oldest, so with a limit of 20 the 19 newest others stay and any older ones fall.
		int slices = 1;
		for(int i=activeFood.Count-1; i>=0; i--) {
			var auxInstance = activeFood[i];
			if(auxInstance.OriginInstanceID == instance.OriginInstanceID && auxInstance.Object != null && auxInstance != instance) {
				slices++;
				if(slices > MaxSlicesPerFood) {
					overloadedFood.Add(auxInstance);
				}
			}
		}
		foreach(var removeInstance in overloadedFood) 
		{

			// FallDown is called directly, so these pieces stay in activeFood and in the other
			// lists.
			removeInstance.Object.FallDown();
		}
	}

	/// <summary>
	/// The piece goes to table or tool food depending on whether CharacterViewController exists.
	/// Its object is validated before the food cap runs.
	/// </summary>
	internal void CreateFood(FoodInstance instance, STTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition=false, int layer=0) 
	{
		if(CharacterViewController.Instance != null) {
			tableFood.Add(instance);
		} else {
			toolFood.Add(instance);
		}
		activeFood.Add(instance);
		InstanceFoodObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);

		if(touch != null) 
		{
			instance.Object.GetComponent<FoodDrag>().TakeTouch(touch, true);
		}
		
		instance.Object.CheckValidObject();
		CheckMaxFood();
	}

	/// <summary>
	/// Used by slicing. Unlike CreateFood, it takes no touch, runs no cap check and raises no spawn
	/// event.
	/// </summary>
	internal void CreateFoodFromBody(FoodInstance instance, Vector3 position, Quaternion quaternion, Vector3 scale, bool fromKnownPosition=false, int layer=0) 
	{
		if(CharacterViewController.Instance != null) {
			tableFood.Add(instance);
		} else {
			toolFood.Add(instance);
		}
		activeFood.Add(instance);
		InstanceFoodObjectWithBody(instance, position, quaternion, scale, false, fromKnownPosition, layer);
	}

	public void SaveTableFood() {
		foreach(FoodInstance instance in tableFood) {
			instance.SaveObjectData();
		}
	}

	/// <summary>
	/// Each selected piece spawns at position plus a random XY offset from
	/// Vec2.RandomRange(-radius, radius), tilted up to 30 degrees. It joins activeFood and
	/// toolFood, and can get a random push.
	/// </summary>
	public void RestoreSelectedFoodToToolCircular(Vector3 position, float radius, bool RandomPush=false, bool TightPack=false) {
		if(selectedFood == null || selectedFood.Count == 0) return;
		foreach(FoodInstance instance in selectedFood) {
			Vector3 instancePosition;
			instancePosition = position + Vec3.New(Vec2.RandomRange(-radius,radius), 0f);
			FoodGameObject go=InstanceFoodObject(
				instance, 
				instancePosition, 
				Quaternion.AngleAxis(UnityEngine.Random.Range(-30f,30f), Vector3.forward),
				true, false, FoodLayer);
			activeFood.Add(instance);
			toolFood.Add(instance);
			if(RandomPush)
			{
				go.PushBody(Vec2.RandomRangeDonut(200,100));
			}
		}
		CheckMaxFood();
		// Clearing the selection means the same pieces cannot be restored twice.
		selectedFood = null;
	}


	public void RestoreSelectedFoodToToolLinear(Vector3 position, Vector3 line, bool RandomPush=false) {
		if(selectedFood == null || selectedFood.Count == 0) return;

		// The line's length scales with the count, up to 10 pieces. For example, 4 pieces on a
		// line of length 10 use length 4 and step 1, starting half the line before position:
		// offsets -2, -1, 0 and 1.
		line *= Mathf.Clamp01(selectedFood.Count / 10f);
		Vector3 step = line / selectedFood.Count;

		Vector3 at = position - line * 0.5f;

		// Loops over a copy, so changes to selectedFood while the pieces spawn do not affect the
		// loop.
		FoodInstance[] instances=new FoodInstance[selectedFood.Count];
		selectedFood.CopyTo(instances);
		foreach(FoodInstance instance in instances) {
			FoodGameObject go=InstanceFoodObject(
				instance, 
				at, 
				Quaternion.AngleAxis(UnityEngine.Random.Range(-30f,30f), Vector3.forward),
				true, false, FoodLayer);
			activeFood.Add(instance);
			toolFood.Add(instance);
			if(RandomPush)
			{
				go.PushBody(Vec2.RandomRangeDonut(200,100));
			}
			at += step;


		}
		CheckMaxFood();

		selectedFood = null;
	}

	/// <summary>
	/// Returns 0 when inner collision is on and attaching is off, and -1 otherwise.
	/// </summary>
	int GetFoodGroupIndex()
	{
		return (ToolRootController.Instance.AllowFoodInnerCollision && 
				!ToolRootController.Instance.AttachingFoodEnabled)?0:-1;
	}

	FoodGameObject InstanceFoodObject(FoodInstance instance, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0) 
	{
		// Keeps only the z rotation, so food stays flat in the XY plane.
		quaternion = Quaternion.Euler(Vec3.New(Vector2.zero, quaternion.eulerAngles.z));

		// Written onto the prefab itself, so the clone made next takes this value.
		FoodPrefab.GetComponent<FoodShape>().groupIndex=GetFoodGroupIndex();

		GameObject go = Object.Instantiate(FoodPrefab, position, quaternion) as GameObject;
		FoodGameObject fGo = go.GetComponent<FoodGameObject>();
		// The instance and the object are linked both ways before Init, so Init and the spawn
		// handlers can reach each other.
		instance.Object = fGo;
		fGo.Instance = instance;

		Vector3 scale = Vector3.one * (OnComputeFoodSpawnScale != null? OnComputeFoodSpawnScale(instance) : 1f);
		fGo.Init(instance, scale, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);

		if(OnFoodGameObjectSpawned != null) OnFoodGameObjectSpawned(fGo);

		return fGo;
	}

	/// <summary>
	/// Like InstanceFoodObject, but sets the caller's transform scale and does not raise
	/// OnFoodGameObjectSpawned.
	/// </summary>
	void InstanceFoodObjectWithBody(FoodInstance instance, Vector3 position, Quaternion quaternion, Vector3 scale, bool quickInit, bool fromKnownPosition = false, int layer = 0) 
	{
		quaternion = Quaternion.Euler(Vec3.New(Vector2.zero, quaternion.eulerAngles.z));

		FoodPrefab.GetComponent<FoodShape>().groupIndex=GetFoodGroupIndex();

		GameObject go = Object.Instantiate(FoodPrefab, position, quaternion) as GameObject;
		go.transform.localScale = scale;
		FoodGameObject fGo = go.GetComponent<FoodGameObject>();
		instance.Object = fGo;

		Vector3 fgoScale = Vector3.one * (OnComputeFoodSpawnScale != null? OnComputeFoodSpawnScale(instance) : 1f);
		fGo.Init(instance, fgoScale, quickInit, System.IntPtr.Zero, fromKnownPosition, layer);
	}

	/// <summary>
	/// Adds every piece with an object that is touched, together with all other active pieces from
	/// the same origin.
	/// </summary>
	internal void AddSelectAllTouchedFood()
	{
		if(selectedFood == null) {
			selectedFood = new List<FoodInstance>();
		}
		foreach(FoodInstance instance in activeFood) {
			if(instance.Object != null && instance.Object.drag.HasTouch()) {
				AddSelectFood(instance);
			}
		}
	}

	/// <summary>
	/// Adds every active piece that shares the given piece's origin, skipping any already selected.
	/// </summary>
	public void AddSelectFood(FoodInstance foodInstance) 
	{
		if(selectedFood == null) 
		{
			selectedFood = new List<FoodInstance>();
		}
		foreach(FoodInstance instance in activeFood) 
		{
			if(instance.OriginInstanceID == foodInstance.OriginInstanceID) 
			{
				if(!selectedFood.Contains(instance))
					selectedFood.Add(instance);
			}
		}
	}

	/// <summary>
	/// Replaces the selection with all active pieces of the given piece's origin.
	/// </summary>
	public void SelectFood(FoodInstance foodInstance) 
	{
		selectedFood = new List<FoodInstance>();
		foreach(FoodInstance instance in activeFood) {
			if(instance.OriginInstanceID == foodInstance.OriginInstanceID) {
				selectedFood.Add(instance);
			}
		}
	}

	/// <summary>
	/// Only removes the pieces from the table list; the selection itself stays.
	/// </summary>
	internal void RemoveSelectedFoodFromTable() {
		if(selectedFood == null) return;
		foreach(FoodInstance instance in selectedFood) {
			tableFood.Remove(instance);
		}
	}

	/// <summary>
	/// Table food spawns back at its saved positions. Tool food and then cached food are spread
	/// along the line and become table food, and both of those lists are then emptied.
	/// </summary>
	public void RestoreToolFoodToTable(Vector3 position, Vector3 line) 
	{
		foreach(FoodInstance instance in tableFood) {
			InstanceFoodObject(instance, instance.ObjectPosition, instance.ObjectRotation, true, false, FoodLayer);
			activeFood.Add(instance);
		}

		line *= Mathf.Clamp01((toolFood.Count + cachedFood.Count) / 10f);
		// The step is used only when at least one tool or cached piece spawns.
		Vector3 step = line / (toolFood.Count + cachedFood.Count);

		Vector3 at = position - line * 0.5f;

		foreach(FoodInstance instance in toolFood) 
		{
			SpawnFoodAtTop(instance, ref at, step);
			// Only tool food triggers the delayed character reaction; cached food does not.
			CharacterController.Instance.ReactToSpawnFoodDelayed(instance.Object);
		}

		foreach(FoodInstance instance in cachedFood) 
		{
			SpawnFoodAtTop(instance, ref at, step);
		}

		toolFood = new List<FoodInstance>();
		cachedFood = new List<FoodInstance>();

		CheckMaxFood();
	}

	/// <summary>
	/// at is passed by ref so each call moves one step further along the line. SelectFood runs for
	/// each piece, so the last origin spawned ends up selected.
	/// </summary>
	void SpawnFoodAtTop(FoodInstance food, ref Vector3 at, Vector3 step) {
		InstanceFoodObject(food, at, Quaternion.Euler(0,0,UnityEngine.Random.Range(-35f,35f)), true, false, FoodLayer);
		tableFood.Add(food);
		activeFood.Add(food);

		at += step;
		SelectFood(food);
	}

	/// <summary>
	/// Stretches the cut to 100 times its length so it crosses the whole piece: start (0,0) with
	/// end (1,0) becomes (0,0) to (100,0).
	/// </summary>
	public NativeBox2D.FoodSlicerOutput SliceFood(FoodInstance foodInstance, Vector2 start, Vector2 end, float offset = 0f) {		
		end = start + (end - start) * 100;
		
		// World to piece space: first into the root object's local space, then through the inverse
		// of this piece's placement inside the root.
		Matrix4x4 worldToPieceMatrix = foodInstance.objectTransform.inverse * foodInstance.rootFoodInstance.Object.trans.worldToLocalMatrix;
		Vector3 localStart = worldToPieceMatrix.MultiplyPoint(start);
		Vector3 localEnd = worldToPieceMatrix.MultiplyPoint(end);		
		
		return SliceAndCreateFgo(foodInstance, localStart, localEnd);
	}

	/// <summary>
	/// Cuts the hull with the native slicer and cuts the mesh only when the result is above 1.
	/// Otherwise the output is returned as built from food.
	/// </summary>
	public NativeBox2D.FoodSlicerOutput SliceAndCreateFgo(FoodInstance food, Vector2 start, Vector2 end) {

		NativeBox2D.B2DBodySlicerOutput bodySlicerResult = NativeBox2D.B2D.SliceBody(start, end, ref food.HullTriangles[0], food.HullTriangles.Length);
		NativeBox2D.FoodSlicerOutput foodSlicerOutput = new NativeBox2D.FoodSlicerOutput(food);
		if(bodySlicerResult.result > 1)
		{
			// Trash objects are not cut. Both the old and new instance point to the piece, and
			// Detach is set.
			if (food.OriginBlueprint.TrashObject)
			{
				foodSlicerOutput.newFoodInstance=foodSlicerOutput.oldFoodInstance=food;
				foodSlicerOutput.Detach=true;
				return foodSlicerOutput;
			}
			
			// Slice
			Vector3 localSliceDirection = (end - start);
			// A normal at right angles to the cut in the XY plane: direction (1,0) gives (0,-1).
			Vector3 normal = new Vector3 (localSliceDirection.y, - localSliceDirection.x, 0);
			normal.Normalize();
			foodSlicerOutput.localSlicePlane = new Plane(normal, start);
			
			SliceMesh(ref foodSlicerOutput, bodySlicerResult, start, localSliceDirection, foodSlicerOutput.localSlicePlane);
		}
		
		
		
		
		LastInteractedFoodInstance = food;
		// Only when the output reports two pieces is the slice limit checked for the new instance.
		if(foodSlicerOutput.CutCount == 2) 
			CheckMaxSlices(foodSlicerOutput.newFoodInstance);
		
		return foodSlicerOutput;
	}
	
	/// <summary>
	/// Cuts the display mesh in native code, builds one mesh per side, splits the attachment points
	/// by the side of the plane they lie on, picks which side keeps the old instance, and finishes
	/// each side in CompleteSide. It always returns true.
	/// </summary>
	bool SliceMesh(ref NativeBox2D.FoodSlicerOutput foodSlicerOutput, NativeBox2D.B2DBodySlicerOutput bodySlicerResult, Vector3 localStart, Vector3 localSliceDirection, Plane localSlicePlane) {
		float hullArea=foodSlicerOutput.oldFoodInstance.HullArea;
		
		Vector3 localEnd = localStart + localSliceDirection;
		
		FoodInstance oldFood = foodSlicerOutput.oldFoodInstance;
		Mesh mesh = oldFood.DisplayMesh;
		Matrix4x4 prevFoodLocalToWorld = oldFood.rootFoodInstance.Object.trans.localToWorldMatrix;
		Matrix4x4 prevRenderTransform = oldFood.objectTransform;
		
		int meshVertexCount = mesh.vertexCount;
		int meshIndexCount = mesh.triangles.Length / 3;
		int meshUVCount = mesh.uv.Length;
		
		Bounds originalBounds = oldFood.OriginBlueprint.DisplayMesh.bounds;
		// True when the cut spans more of the original bounds along x than along y; that choice
		// picks the horizontal or vertical inside offsets.
		bool xProjection = ComputeMostSignificantProjection(localStart, localEnd, originalBounds);
		
		Vector2 insideOffset = xProjection ? oldFood.OriginBlueprint.HorizontalInsideOffset : oldFood.OriginBlueprint.VerticalInsideOffset;
		Vector2 insideSize = xProjection ? oldFood.OriginBlueprint.HorizontalInsideOffsetSize : oldFood.OriginBlueprint.VerticalInsideOffsetSize;
		
		Vector2[] uv = mesh.uv;
		NativeBox2D.MeshSlicerOutput meshOutput = NativeBox2D.B2D.SliceMesh(ref mesh.vertices[0], mesh.vertexCount, 
		                                                                    ref mesh.triangles[0], mesh.triangles.Length, 
		                                                                    ref uv[0], uv.Length, 
		                                                                    ref mesh.normals[0], mesh.normals.Length, 
		                                                                    ref mesh.colors32[0], mesh.colors32.Length, 
		                                                                    localStart, localEnd, 
		                                                                    xProjection, 
		                                                                    originalBounds.min, originalBounds.max, 
		                                                                    insideOffset, insideSize);
		// Each array has at least one element, so passing [0] by ref stays valid even when a side
		// is empty.
		Vector3[] newVertices = new Vector3[Mathf.Max(meshOutput.verticesACount, 1)];
		Vector3[] otherNewVertices = new Vector3[Mathf.Max(meshOutput.verticesBCount, 1)];

		Vector2[] newUvs = new Vector2[newVertices.Length];
		Vector2[] otherNewUvs = new Vector2[otherNewVertices.Length];

		Color32[] newColors = new Color32[Mathf.Max(meshOutput.verticesACount, 1)];
		Color32[] otherNewColors = new Color32[Mathf.Max(meshOutput.verticesBCount, 1)];

		int[] newIndices = new int[Mathf.Max(meshOutput.indicesACount, 1)];
		int[] otherNewIndices = new int[Mathf.Max(meshOutput.indicesBCount, 1)];

		Vector3[] newNormals = new Vector3[newVertices.Length];
		Vector3[] otherNewNormals = new Vector3[otherNewVertices.Length];
		
		
		NativeBox2D.B2D.RetrieveSlicerOutput(ref newVertices[0], ref otherNewVertices[0], 
		                                     ref newUvs[0], ref otherNewUvs[0], 
		                                     ref newIndices[0], ref otherNewIndices[0], 
		                                     ref newNormals[0], ref otherNewNormals[0], 
		                                     ref newColors[0], ref otherNewColors[0]);
		
		List<FoodAttachmentPoint> attachmentsA = new List<FoodAttachmentPoint>();
		List<FoodAttachmentPoint> attachmentsB = new List<FoodAttachmentPoint>();
		
		// The last attachment that can reach the old root sets which side keeps the old instance.
		bool attachmentsFromA = true;
		foreach(FoodAttachmentPoint attachment in oldFood.AttachmentPoints) {
			bool sideA = localSlicePlane.GetSide(attachment.localPosition);
			(sideA ? attachmentsA : attachmentsB).Add(attachment);
			if(attachment.SendCanReachFoodInstance(oldFood.rootFoodInstance)) {
				attachmentsFromA = sideA;
			}
		}
		// If the old piece has its own object, side A keeps it only when A has attachment points.
		if(oldFood.Object != null) attachmentsFromA = attachmentsA.Count > 0;
		
		
		Vector3 hullCenter = new Vector3(meshOutput.hullCenterX, meshOutput.hullCenterY, meshOutput.hullCenterZ);		
		
		Mesh newMeshA = BuildMesh(newVertices, newUvs, newIndices, newNormals, newColors);
		Mesh newMeshB = BuildMesh(otherNewVertices, otherNewUvs , otherNewIndices, otherNewNormals, otherNewColors);		
		
		Vector3 normalA = new Vector3(localSliceDirection.y, -localSliceDirection.x, localSliceDirection.z);
		Vector3 normalB = new Vector3(-localSliceDirection.y, localSliceDirection.x, localSliceDirection.z);

		FoodInstance foodInstanceA, foodInstanceB;
		Vector2[] trianglesHullA = new Vector2[bodySlicerResult.vertexCountA];
		Vector2[] trianglesHullB = new Vector2[bodySlicerResult.vertexCountB];
		NativeBox2D.B2D.RetrieveSliceBodyVertices(ref trianglesHullA[0], bodySlicerResult.vertexCountA, ref trianglesHullB[0], bodySlicerResult.vertexCountB);
		// The side that keeps the old instance also keeps the old root. The other side gets the
		// output's new instance and root, and CompleteSide creates whichever of these is null.
		if(attachmentsFromA) {
			foodInstanceB = foodSlicerOutput.newFoodInstance;
			foodInstanceA = foodSlicerOutput.oldFoodInstance;
			foodSlicerOutput.rootFoodA = oldFood.rootFoodInstance;
		} 
		else 
		{
			foodInstanceA = foodSlicerOutput.newFoodInstance;
			foodInstanceB = foodSlicerOutput.oldFoodInstance;
			foodSlicerOutput.rootFoodB = oldFood.rootFoodInstance;
		}
		
		// The attachments and the old collider are dropped here; CompleteSide gives each side its
		// share back.
		oldFood.AttachmentPoints.Clear();
		oldFood.rootFoodInstance.Object.RemoveBoxCollider(oldFood);

		float totalArea=bodySlicerResult.areaA+bodySlicerResult.areaB;
		//check for dust
		CompleteSide(true, ref foodSlicerOutput, prevFoodLocalToWorld, prevRenderTransform, foodInstanceA, attachmentsA, newMeshA, normalA, hullCenter, trianglesHullA, newMeshA.vertexCount==0 || (totalArea*2)<hullArea?0:bodySlicerResult.areaA);
		CompleteSide(false, ref foodSlicerOutput, prevFoodLocalToWorld, prevRenderTransform, foodInstanceB, attachmentsB, newMeshB,normalB, hullCenter, trianglesHullB, newMeshB.vertexCount==0 || (totalArea*2)<hullArea?0:bodySlicerResult.areaB);

		return true;
	}
	
	/// <summary>
	/// Moves the side's mesh, hull and splat offset so the mesh is centred on its bounds, then
	/// places the piece: as a new object when it has no root, by adjusting objectTransform inside
	/// the root's object, or by moving its own body.
	/// </summary>
	void CompleteSide(bool side, ref NativeBox2D.FoodSlicerOutput slicerOutput, Matrix4x4 prevFoodLocalToWorld, Matrix4x4 prevRenderTransform, FoodInstance foodInstance, List<FoodAttachmentPoint> attachments, Mesh mesh, Vector3 normal, Vector3 hullCenter, Vector2[] triangleHull, float hullArea) {

		FoodInstance oldFood = slicerOutput.oldFoodInstance;
		FoodInstance rootFood = side?slicerOutput.rootFoodA:slicerOutput.rootFoodB;
		
		if(foodInstance == null) {
			// The new instance shares the origin ID, so the limits and selection treat it as the
			// same food. It also copies the cooking state and splat offset.
			foodInstance = new FoodInstance(oldFood.OriginBlueprint, oldFood.OriginInstanceID, false);
			foodInstance.CopyCookingState(oldFood);
			foodInstance.SetSplatOffset(slicerOutput.oldFoodInstance.GetSplatOffset());
		}
		Vector3[] vertices = mesh.vertices;
		// For example, with a bounds centre of (2,1), vertex (3,1) becomes (1,0). The splat offset
		// gains (2,1), and the position gains (2,1) in world space, so nothing looks moved.
		float prevMeshCenterX=mesh.bounds.center.x;
		float prevMeshCenterY=mesh.bounds.center.y;
		for(int i=0; i<vertices.Length; i++) {
			vertices[i].x-=prevMeshCenterX;
			vertices[i].y-=prevMeshCenterY;
		}

		for (int i = 0; i < triangleHull.Length; i++)
		{
			triangleHull[i].x-=prevMeshCenterX;
			triangleHull[i].y-=prevMeshCenterY;
		}

		mesh.vertices = vertices;
		mesh.RecalculateBounds();
		foodInstance.HullTriangles = triangleHull;
		foodInstance.HullArea=hullArea;
		foodInstance.DisplayMesh = mesh;

		Vector2 splatOffset=foodInstance.GetSplatOffset();
		splatOffset.x+=prevMeshCenterX;
		splatOffset.y+=prevMeshCenterY;
		foodInstance.SetSplatOffset(splatOffset);

		if (rootFood == null)
		{
			// The old piece's world matrix is the root's localToWorld times the piece transform.
			// Column 3 gives its position, the recentring offset is added, and the z and y columns
			// give the rotation.
			Matrix4x4 mat=prevFoodLocalToWorld*prevRenderTransform;
			Vector3 at=mat.GetColumn(3);
			Vector3 changeOrigin=mat.MultiplyVector(new Vector3(prevMeshCenterX,prevMeshCenterY)); 
			at.x+=changeOrigin.x;
			at.y+=changeOrigin.y;

			Quaternion rot=Quaternion.LookRotation(mat.GetColumn(2),mat.GetColumn(1));
			CreateFoodFromBody(foodInstance, at, rot, Vector3.one, true, FoodLayer);
			// newFoodInstance ends up pointing at the last side created here.
			slicerOutput.newFoodInstance = foodInstance;
			if(side) {
				slicerOutput.rootFoodA = foodInstance;
			} else {
				slicerOutput.rootFoodB = foodInstance;
			}
			// The piece becomes its own root, so the attachments below move into its object.
			rootFood = foodInstance;

		}
		else if(foodInstance.Object == null) {
			// A joined piece has no object: the recentring goes into its place in the root's
			// object, and it gets back the collider the slice took.
			foodInstance.objectTransform *= Matrix4x4.TRS(new Vector3(prevMeshCenterX,prevMeshCenterY), Quaternion.identity, Vector3.one);
			foodInstance.attachmentCollider = rootFood.Object.AddBoxCollider(foodInstance);
		}
		else {
			//update body
			Vector3 changeOrigin=foodInstance.Object.trans.TransformDirection(new Vector3(prevMeshCenterX,prevMeshCenterY));
			float angle=NativeBox2D.B2D.GetAngle(foodInstance.GetB2DBody());
			Vector2 at;
			NativeBox2D.B2D.GetPosition(foodInstance.GetB2DBody(),out at);
			at.x+=changeOrigin.x;
			at.y+=changeOrigin.y;
			NativeBox2D.B2D.SetTransform(foodInstance.GetB2DBody(),at,angle);
			foodInstance.Object.trans.position+=changeOrigin;
			foodInstance.Object.body.b2dPosition+=changeOrigin;
		}
		
		foreach(FoodAttachmentPoint attachment in attachments) {			
			attachment.localPosition.x-=prevMeshCenterX;
			attachment.localPosition.y-=prevMeshCenterY;
			// The joined pieces move from the old root object's space into this side's root object.
			attachment.SendSwitchLocalTransform(prevFoodLocalToWorld, rootFood.Object.trans.worldToLocalMatrix);
			// The attachment now belongs to this side's instance.
			attachment.ownerInstance = foodInstance;
		}

		foodInstance.AttachmentPoints.AddRange(attachments);
		foodInstance.RootSwitchRootInstance(rootFood);

		// Any fixtures listed on the instance are removed from its body before the shape is
		// updated.
		if(foodInstance.FixtureList!=System.IntPtr.Zero)
		{
			NativeBox2D.B2D.RemoveFixtureListFromBody(foodInstance.GetB2DBody(),foodInstance.FixtureList,foodInstance.FixtureCount);
		}

		foodInstance.rootFoodInstance = rootFood;
		foodInstance.UpdateShape();
		foodInstance.RecomputeBounds();
		
		// The root's bounds are recomputed because one of its pieces changed, and then the root
		// object is validated.
		foodInstance.rootFoodInstance.RootComputeAABB();
		foodInstance.rootFoodInstance.Object.CheckValidObject();
	}
	
	/// <summary>
	/// Fills the mesh only when the index count is a multiple of 3. Otherwise the mesh is empty
	/// with vertexCount 0, which SliceMesh treats as a side with area 0. The mesh is always marked
	/// dynamic.
	/// </summary>
	Mesh BuildMesh(Vector3[] vertices, Vector2[] uvs, int[] indices, Vector3[] normals, Color32[] colors) {
		
		Mesh aMesh = new Mesh();										
		
		if(indices.Length % 3 == 0) 
		{
			aMesh.vertices = vertices;
			aMesh.triangles = indices;
			aMesh.uv = uvs;
			aMesh.normals = normals;
			
			aMesh.colors32 = colors;
			
			aMesh.RecalculateBounds();
		}


		aMesh.MarkDynamic();

		return aMesh;
	}
	
	
	
	/// <summary>
	/// Compares how far the cut runs along x and along y, each divided by the bounds extents. For
	/// example, a=(0,0) and b=(4,1) with extents x 2 and y 1 give 2 against 1, so the result is
	/// true.
	/// </summary>
	bool ComputeMostSignificantProjection(Vector3 a, Vector3 b, Bounds originalBounds) {
		Plane xPlane = new Plane(Vector3.up, Vector3.zero);
		Plane yPlane = new Plane(Vector3.right, Vector3.zero);
		
		Vector3 xProjectionA = ProjectPointToPlane(a, xPlane, Vector3.zero);
		Vector3 xProjectionB = ProjectPointToPlane(b, xPlane, Vector3.zero);
		
		Vector3 yProjectionA = ProjectPointToPlane(a, yPlane, Vector3.zero);
		Vector3 yProjectionB = ProjectPointToPlane(b, yPlane, Vector3.zero);
		
		float xDistance = (xProjectionA - xProjectionB).magnitude / originalBounds.extents.x ;
		float yDistance = (yProjectionA - yProjectionB).magnitude / originalBounds.extents.y;
		
		
		return xDistance > yDistance;
	}
	
	/// <summary>
	/// Projects onto the plane through pointInPlane along plane.normal and ignores plane.distance;
	/// every call passes the origin.
	/// </summary>
	Vector3 ProjectPointToPlane(Vector3 point, Plane plane, Vector3 pointInPlane) {
		Vector3 local = point - pointInPlane;
		float dot = Vector3.Dot(local, plane.normal);
		return point - dot * plane.normal;
	}
	
	/// <summary>
	/// After attaching, the whole root's origin becomes the selection and the character reacts to
	/// the root's object.
	/// </summary>
	public void AttachFoodToFood(FoodInstance receiverFood, FoodInstance attachedFood, Vector2 position, float angle) {

		receiverFood.AttachFood(attachedFood, position, angle);
		LastInteractedFoodInstance = receiverFood;
		SelectFood(receiverFood.rootFoodInstance);
		if(CharacterController.Instance != null) CharacterController.Instance.ReactToCombineFood(receiverFood.rootFoodInstance.Object);
	}
	
	/// <summary>
	/// If the instance has already lost its object, a repeated call does nothing. The lists and
	/// Box2D are cleared before the GameObject is destroyed, and the event fires with Object
	/// already null.
	/// </summary>
	internal void DestroyFoodGameObject(FoodGameObject foodGameObject) {
		FoodInstance foodInstance = foodGameObject.Instance;
		
		if(foodInstance.Object == null) return;

		foodGameObject.destroying=true;

		ClearFoodInstance(foodInstance);
		
		// LastInteractedFoodInstance is cleared if its root was this object.
		if(LastInteractedFoodInstance != null && LastInteractedFoodInstance.rootFoodInstance.Object == foodGameObject) {
			LastInteractedFoodInstance = null;
		}
		
		Object.Destroy (foodInstance.Object.gameObject);
		foodInstance.Object = null;
		
		if(OnFoodGameObjectDestroyed != null) OnFoodGameObjectDestroyed(foodInstance);			
	}
	
	/// <summary>
	/// Takes the instance out of every list, then has its root destroy the instance in Box2D.
	/// </summary>
	internal void ClearFoodInstance(FoodInstance food) {
		if(selectedFood != null && selectedFood.Contains(food)) {
			selectedFood.Remove(food);
		}
		if(activeFood.Contains(food)) activeFood.Remove(food);
		if(tableFood.Contains(food)) tableFood.Remove(food);
		if(toolFood.Contains(food)) toolFood.Remove(food);
		
		food.RootDestroyInB2D();
	}

	/// <summary>
	/// Unless the position is known, the point is clamped inside the floor and walls by TestRadius.
	/// For example, with the floor at 0, radius 0.5 and y -2, y becomes 0.5. A missing marker gives
	/// a floor at 0 or walls at plus or minus 1000.
	/// </summary>
	public Vector2 SolveSpawnPoint(FoodGameObject fgo, bool fromKnownPosition = false, bool checkSafeSpot = true) 
	{
		Vector2 spawnPoint = fgo.trans.position;
		if(!fromKnownPosition) 
		{
			float floorY = GroundMarker.Instance != null ? GroundMarker.Instance.Y : 0f;
			float leftX = LeftWallMarker.Instance != null ? LeftWallMarker.Instance.X : -1000f;
			float rightX = RightWallMarker.Instance != null ? RightWallMarker.Instance.X : 1000f;
			if(spawnPoint.y < floorY + fgo.TestRadius) spawnPoint.y = floorY + fgo.TestRadius;
			if(spawnPoint.x < leftX + fgo.TestRadius) spawnPoint.x = leftX + fgo.TestRadius;
			if(spawnPoint.x > rightX - fgo.TestRadius) spawnPoint.x = rightX - fgo.TestRadius;
		}
		if(OnComputeFoodSpawnPosition != null) 
		{
			Vector3 tmpPos = fgo.trans.position;
			// The handler sees the object at the clamped point, and the object is moved back
			// afterwards.
			fgo.trans.position = spawnPoint;
			spawnPoint = OnComputeFoodSpawnPosition(fgo);
			fgo.trans.position = tmpPos;
		}
		return spawnPoint;
	}

	/// <summary>
	/// Casts along the segment between two touch points. It returns null for zero length and
	/// otherwise the non-floating piece drawn on top.
	/// </summary>
	public FoodGameObject HitTestLine(Vector3 lastTouchP, Vector3 p) {

		if(activeFood.Count == 0) return null;

		Vector3 diff = p - lastTouchP;
		float magnitude = diff.magnitude;
		if(magnitude == 0) return null;
		Ray lineRay = new Ray(lastTouchP, diff);
		RaycastHit[] results = Physics.RaycastAll(lineRay, magnitude, 1 << FoodLayer);
		int topQueue = -1;
		
		FoodGameObject foodReceiver = null;
		foreach(RaycastHit result in results) {
			FoodGameObject fGo = result.collider.GetComponent<FoodGameObject>();
			if(fGo == null) continue;

			if(!fGo.floating) 
				if(fGo.LastRenderQueue >= topQueue) {
					foodReceiver = fGo;
					topQueue = fGo.LastRenderQueue;
				}
		}

		return foodReceiver;
	}

	/// <summary>
	/// Uses each object's own SphereCastTest instead of physics. With oneResult it stops at the
	/// first match in activeFood order, which is the oldest, not the piece drawn on top.
	/// </summary>
	public FoodGameObject[] SphereCastAll(Ray r, float radius, FoodGameObject ignoredFood=null, bool oneResult=false) {
		List<FoodGameObject> foods=new List<FoodGameObject>();

		foreach(FoodInstance instance in activeFood) {
			if(instance.Object != null && 
				instance.Object!=ignoredFood &&
				instance.Object.SphereCastTest(r,radius) 
				)
				foods.Add(instance.Object);
			if(oneResult&&foods.Count>0)
				break;
		}
		return foods.ToArray();
	}
	
	public FoodGameObject SphereCast(Ray r, float radius, FoodGameObject ignoredFood=null) {
		FoodGameObject[] foods=SphereCastAll(r,radius,ignoredFood,true);
		return foods.Length>0?foods[0]:null;
	}

	/// <summary>
	/// Casts 1000 units, skips ignoreFgo and floating food, and returns the piece drawn on top.
	/// </summary>
	public FoodGameObject HitTestRay(Ray ray, FoodGameObject ignoreFgo = null) {

		if(activeFood.Count == 0) return null;

		RaycastHit[] results = Physics.RaycastAll(ray, 1000, 1 << FoodLayer);
		int topQueue = -1;
		
		FoodGameObject foodReceiver = null;
		foreach(RaycastHit result in results) {
			FoodGameObject fGo = result.collider.GetComponent<FoodGameObject>();
			if(fGo == null || fGo == ignoreFgo) continue;
			if(!fGo.floating) 
				if(fGo.LastRenderQueue >= topQueue) {
					foodReceiver = fGo;
					topQueue = fGo.LastRenderQueue;
				}
		}

		return foodReceiver;
	}

	/// <summary>
	/// Casts from 500 units in front along +z and returns the first RaycastAll entry, whose order
	/// is not guaranteed to follow distance or drawing order.
	/// </summary>
	public FoodGameObject HitTestPointFoodGo(Vector3 pos, FoodGameObject ignore = null) 
	{
		RaycastHit[] results = Physics.RaycastAll(pos - Vector3.forward * 500f, Vector3.forward, 1000, 1 << FoodLayer);
		foreach(RaycastHit result in results) 
		{
			FoodGameObject fGo = result.collider.GetComponent<FoodGameObject>();
			if(fGo != null && fGo != ignore)
				return fGo;
		}
		return null;
	}

	/// <summary>
	/// Matches any instance's body, joined pieces included, and returns the root's object.
	/// GetFoodGoByFixture only matches an object's own body.
	/// </summary>
	public FoodGameObject GetFoodGoWithFixture(System.IntPtr fixture)
	{
		System.IntPtr body = NativeBox2D.B2D.GetBody(fixture);

		if(body != System.IntPtr.Zero) 
		{
			foreach(FoodInstance instance in activeFood) {
				if(instance.GetB2DBody() == body) {
					return instance.rootFoodInstance.Object;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Casts a sphere of radius 0.05 and returns the piece inside onObject whose collider was hit.
	/// </summary>
	internal FoodInstance HitTestPointInstance(Vector3 pos, FoodGameObject onObject) {
		RaycastHit[] results = Physics.SphereCastAll(pos - Vector3.forward * 500f,0.05f, Vector3.forward, 1000, 1 << FoodLayer);
		foreach(RaycastHit result in results) {
			FoodGameObject fGo = result.collider.GetComponent<FoodGameObject>();
			if(fGo != null&&fGo == onObject) {
				return fGo.FindFoodInstanceForCollider(result.collider);
			}
		}
		return null;
	}

	internal FoodInstance HitTestPointInstanceIgnore(Vector3 pos, FoodGameObject ignoreObject) 
	{
		RaycastHit[] results = Physics.SphereCastAll(pos - Vector3.forward * 500f,0.05f, Vector3.forward, 1000, 1 << FoodLayer);
		foreach(RaycastHit result in results) 
		{
			FoodGameObject fGo = result.collider.GetComponent<FoodGameObject>();
			if(fGo != null && fGo != ignoreObject) 
			{
				return fGo.FindFoodInstanceForCollider(result.collider);
			}
		}
		return null;
	}

	/// <summary>
	/// A piece at the end of activeFood is drawn last and is the last one the cap drops.
	/// </summary>
	internal void MoveToFront(FoodGameObject fgo) {
		if(activeFood.Contains(fgo.Instance)) {
			activeFood.Remove(fgo.Instance);
			activeFood.Add(fgo.Instance);
		}
	}
	
	/// <summary>
	/// Returns the first overlapping piece in activeFood order, along with its contact points; if
	/// none overlaps, both points are zero.
	/// </summary>
	internal FoodGameObject HitTestObject(FoodGameObject foodGo, out Vector2 pointA, out Vector2 pointB) {
		BoxCollider[] boxColliders = foodGo.GetComponents<BoxCollider>();
		
		foreach(FoodInstance instance in activeFood) {
			if(instance.Object == null || instance.Object == foodGo) 
				continue;

			if(NativeBox2D.B2D.TestOverLap(foodGo.body.body, instance.Object.body.body, out pointA, out pointB)) {
				return instance.Object;
			}
		}
		
		pointA = Vector2.zero;
		pointB = Vector2.zero;
		return null;
	}

	/// <summary>
	/// The piece leaves activeFood but stays in tableFood and toolFood.
	/// </summary>
	internal void MakeFoodFallDown(FoodGameObject foodGameObject) {

		activeFood.Remove(foodGameObject.Instance);
		foodGameObject.FallDown();
	}

	/// <summary>
	/// Returns the list itself, so changes made by callers change the controller's state.
	/// </summary>
	public List<FoodInstance> GetTableFood() {
		return tableFood;
	}

	public List<FoodInstance> GetToolFood() {
		return toolFood;
	}
	
	public FoodGameObject GetFoodGoByFixture(System.IntPtr fixture) {
		System.IntPtr body = NativeBox2D.B2D.GetBody(fixture);

		foreach(FoodInstance instance in activeFood) {
			if(instance.Object != null && instance.Object.body.body == body) {
				return instance.Object;
			}
		}
		return null;
	}
	
	public List<FoodInstance> GetActiveFood() {
		return activeFood;
	}
	
	public void AddCachedFoodInstance(FoodInstance food)
	{
		cachedFood.Add(food);
	}
	
	public void UnCacheFoodInstance(FoodInstance foodInstance) 
	{
		cachedFood.Remove(foodInstance);
	}
	
	internal void RemoveFromTableFood(FoodInstance foodInstance) {
		if(tableFood.Contains(foodInstance))
			tableFood.Remove(foodInstance);
	}
	
	/// <summary>
	/// Walks backwards so entries removed from activeFood during absorption do not shift the
	/// entries still to visit.
	/// </summary>
	internal void SendAllFoodToTray(FoodInstance ignoreInstance) {
		for(int i=activeFood.Count-1; i>=0; i--) {
			FoodInstance foodInstance = activeFood[i];
			if(foodInstance != ignoreInstance && foodInstance.Object != null) {
				TrayController.Instance.AbsorbFood(foodInstance.Object);
			}
		}
	}
	
	public void ReleaseAllActiveFood(bool forget = false) {
		foreach(FoodInstance food in activeFood) {
			// Every active instance must have an object here; a null Object throws.
			food.Object.drag.ReleaseTouch(forget);
		}
	}

	/// <summary>
	/// The piece moves from tool food to liquid food, and MakeLiquid runs only the first time it is
	/// added.
	/// </summary>
	internal void MoveToLiquidFood(FoodInstance foodInstance) {
		if(toolFood.Contains(foodInstance))
			toolFood.Remove(foodInstance);
		if(!liquidFood.Contains(foodInstance)) {
			foodInstance.MakeLiquid();
			liquidFood.Add(foodInstance);
		}
	}

	internal void ClearLiquidFood() {
		// Swaps in an empty list; the instances that were there are not otherwise changed.
		liquidFood = new List<FoodInstance>();
	}

	/// <summary>
	/// Selects the origin of the oldest active piece, but only when nothing is selected yet.
	/// </summary>
	internal void ForceSelectFood() {
		if(selectedFood != null && selectedFood.Count != 0) return;
		if(activeFood.Count == 0) return;
		SelectFood(activeFood[0]);
	}

	internal FoodGameObject GetRandomActiveFood() {
		if(activeFood == null || activeFood.Count == 0) return null;
		// Random.Range with integer bounds excludes the upper bound, so each entry is equally
		// likely. The result can be null if that instance has no object.
		return activeFood[UnityEngine.Random.Range(0, activeFood.Count)].Object;
	}
}
