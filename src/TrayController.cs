using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manages that hideable scrolling food container, `The Tray`
/// </summary>
public class TrayController : SingleBehaviour<TrayController> {

	const float PLATE_WIDTH = 8.2f;
	public Transform TrayShelf;
	public Transform PlateHolder;
	public Transform TempSpotHolder;
	public Transform TrayStuffHolder;
	public Transform ScreenLeftSide;
	public GameObject PlatePrefab;
	public GameObject TempSpotPrefab;
	public GameObject TrayFoodPrefab;
	public Collider TrayCollider;
	public AnimationCurve FoodAbsorbCurve;
	private float trayOrgY, trayHiddenY;
	/// <summary>
	/// Reference to currently grabed food gameobject.
	/// </summary>
	private FoodGameObject currentFoodGameObject;
	/// <summary>
	/// Reference to food grabing ST touch.
	/// </summary>
	private STTouch foodTouch;
	public int TrayLayer;
	/// <summary>
	/// List of trays plates.
	/// </summary>
	private List<TrayPlate> plates;
	/// <summary>
	/// List of temporary spots.
	/// </summary>
	private List<TrayTemporarySpot> tempSpots;

	/// <summary>
	/// List of tray items currently not stored in ShoppingController.
	/// </summary>
	private List<TrayItem> trayItemsInScene;

	private TrayItem[] trayItems;

	//scroll
	private STTouch scrollTouch;
	private Vector3 scrollLastPos;
	private float holderTargetX;
	private float holderOrgX;
	private float trayLength;
	private float screenLeftSideX;
	private float plateHolderOrgX;
	private float scrollOffset;
	public AnimationCurve RubberCurve;
	private Vector3 orgScrollPos;
	private float orgHolderX;
	/// <summary>
	/// Is tray closed?
	/// </summary>
	[HideInInspector]
	public bool IsClosed = true;
	public float InitialRotationRange = 30f;
	public float LerpTime = 1f;
	private float ScrollRubberStrength = 0.14f;
	public float OpenTrayDelay = 0.5f;
	private float openTrayTimer = 0f;
	/// <summary>
	/// To open tray we drag over the screen, this is our touch
	/// </summary>
	private STTouch openTouch = null;
	/// <summary>
	/// when we grab three in fridge, we have to move this far to show all trays spots
	/// </summary>
	public float CondimentWidth;

	//events 
	/// <summary>
	/// called when tray finished opening 
	/// </summary>
	public event TrayDelegate OnTrayOpen;
	/// <summary>
	/// called when tray finished closing
	/// </summary>
	public event TrayDelegate OnTrayClose;
	/// <summary>
	/// called when a tray item has been thrown on tray and we should check with shopping controller
	/// </summary>
	public event TrayDelegate OnTrayItemMovedDelegate;
	
	public delegate void TrayDelegate();
	
	// Use this for initialization
	void Start () {
		//we save two y values, one is when its open one is when its closed
		trayOrgY = TrayShelf.localPosition.y;
		// The closed position is 11 units below the open one. The outside-tap close check uses 10%
		// of this gap.
		trayHiddenY = trayOrgY - 11;
		Vector3 p;
		p = TrayShelf.localPosition;
		p.y = trayHiddenY;
		TrayShelf.localPosition = p;
		trayLength = 20;
		holderOrgX = TrayStuffHolder.localPosition.x;
		plateHolderOrgX = PlateHolder.transform.localPosition.x;
		holderTargetX = holderOrgX + CondimentWidth;
		screenLeftSideX = ScreenLeftSide.localPosition.x;

		// These subscriptions are never removed, so this controller has to outlive the ToolLoader
		// events.
		ToolLoader.Instance.OnToolWillBeDestroyed += OnToolWillBeDestroyed;
		ToolLoader.Instance.OnToolLoaded += OnToolLoaded;

		//we add this to operate foods inside tray, as foods are layered ontop of tray stuff in scene, thus we check tray first and clear touch.
		SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.TRAY);
		
		plates = new List<TrayPlate>();
		tempSpots = new List<TrayTemporarySpot>();
		trayItemsInScene = new List<TrayItem>();
		trayItems = transform.GetComponentsInChildren<TrayItem>();
		//add essential spots
		AddPlate();
		AddPlate();
		AddPlate();
		AddPlate();
		AddPlate();
	}

	/// <summary>
	/// All foods in tray, including spots
	/// </summary>
	/// <returns>Number of all foods currently in tray</returns>
	public int FoodCount(){
		int c = 0;
		foreach (TraySpot item in tempSpots) {
			// Spots with no food list are skipped, so a null list counts as zero.
			if(item.GetTrayFoods() == null){
				continue;
			}
			c += item.GetTrayFoods().Count;
		}
		foreach (TraySpot item in plates) {
			if(item.GetTrayFoods() == null){
				continue;
			}
			c += item.GetTrayFoods().Count;
		}
		return c;
	}

	//add one more tray
	private void AddPlate () {
		GameObject g = Instantiate(PlatePrefab) as GameObject;
		TrayPlate p = g.GetComponent<TrayPlate>();
		g.transform.parent = PlateHolder;
		g.transform.localPosition = new Vector3(TotalSpotsWidth(),0f,0f);
		plates.Add(p);
		RecomputeTrayLength();
	}

	//adds spots with already grabbed tray foods
	internal void AddTempTraySpotsWithTableFood () {
		foreach (FoodInstance item in FoodController.Instance.GetTableFood()) {
			TrayTemporarySpot spot = FindSpotWithFoodID(item);
			if(spot == null){
				//make new spot
				AddNewTempSpot().AddFood(item, Random.Range(-InitialRotationRange, InitialRotationRange));
			}else{
				//set food on spot
				spot.AddFood(item);
			}
		}

		RecomputeTrayLength();
	}

	//create a tray food from fridge foodgameobject, rotation is random
	public void AbsorbFood (FoodGameObject fgo) {

		if(fgo == null){
			return;
		}

		TrayTemporarySpot spot = FindSpotWithFoodID(fgo.Instance);
		TrayFood food = null;
		if(spot == null) {
			food = AddNewTempSpot().AddFood(fgo,Random.Range(-InitialRotationRange, InitialRotationRange));
		} else {
			food = spot.AddFood(fgo);
		}
		RecomputeTrayLength();
		// The new food is told to absorb only after the spot is placed and the length is
		// recomputed.
		food.SetAbsorbing();

		// The fridge object is destroyed, but its FoodInstance is still cached and used below, so
		// it stays reachable.
		FoodController.Instance.DestroyFoodGameObject(fgo);
		FoodController.Instance.AddCachedFoodInstance(fgo.Instance);
	}

	//add a new tray temporary spot with a food
	private TrayTemporarySpot AddNewTempSpot() {
		GameObject g = Instantiate(TempSpotPrefab) as GameObject;
		TrayTemporarySpot p = g.GetComponent<TrayTemporarySpot>();
		g.transform.parent = TempSpotHolder;
		// A new temp spot goes to the front, so it sits at x = 0 and older spots shift right by
		// PLATE_WIDTH each. PlaceTempSpots lerps them there.
		tempSpots.Insert(0,p);

		// After Insert(0), IndexOf is always 0 here, so the new spot starts at x = 0.
		g.transform.localPosition = new Vector3(tempSpots.IndexOf(p) * PLATE_WIDTH,0f,0f);
		StartCoroutine(SetRotationDelayed(g.transform));

		return p;
	}

	IEnumerator SetRotationDelayed(Transform tran){
		//we need to wait because plate is positioned with fixedupdate
		yield return new WaitForEndOfFrame();
		//we set the same rotation as plate so we dont start from 0 and lerp to target, but instead we spawn with the same rotation as plate and lerp from there
		tran.localRotation = plates[0].transform.localRotation;
	}

	private TrayTemporarySpot FindSpotWithFoodID(FoodInstance food) {
		TrayTemporarySpot spot = null;
		foreach (TrayTemporarySpot item in tempSpots) {
			// This matches on OriginInstanceID, so copies of the same origin food gather on one
			// temp spot. If several spots match, the last one found is returned.
			foreach (TrayFood foodItem in item.GetTrayFoods()) {
				if(foodItem.Instance.OriginInstanceID != food.OriginInstanceID){
					continue;
				}
				spot = foodItem.Spot as TrayTemporarySpot;
				break;
			}
		}
		return spot;
	}

	/// <summary>
	/// Removes all temp spots.
	/// </summary>
	private void RemoveTempTraySpots() {
		if(tempSpots.Count == 0) {
			return;
		}
		foreach (TrayTemporarySpot item in tempSpots) {
			Destroy(item.gameObject);
		}
		tempSpots.Clear();
		RecomputeTrayLength();
	}

	internal void RemoveTempTraySpot(TrayTemporarySpot spot) {
		if(!tempSpots.Contains(spot)){
			return;
		}
		spot.Kill();
	}

	/// <summary>
	/// Recomputes total tray length.
	/// </summary>
	private void RecomputeTrayLength() {
		trayLength = plateHolderOrgX + TotalSpotsWidth();
	}

	/// <summary>
	/// Width of all the spots in tray
	/// </summary>
	/// <returns>The spots width.</returns>
	private float TotalSpotsWidth () {
		return plates.Count * PLATE_WIDTH + tempSpots.Count * PLATE_WIDTH;
	}

	void OnToolLoaded(){
		//we need shelfs and fridge for tray, make sure
		if(FridgeController.Instance != null) {
			FridgeController.Instance.OnFridgeOpen+=OnFridgeOpen;
		}
		if(ShelfController.Instance != null) {
			ShelfController.Instance.OnShelfOpen+=OnShelfOpen;
		}

		if(CharacterViewController.Instance == null) {
			AddTempTraySpotsWithTableFood();
		}else{
			// When a CharacterViewController is present, temp spots are dropped instead of rebuilt
			// from table food.
			RemoveTempTraySpots();
			RecomputeTrayLength();
		}
		// The scroll position is reset to its origin on every tool load.
		TrayStuffHolder.localPosition = new Vector3(holderOrgX,TrayStuffHolder.transform.localPosition.y,TrayStuffHolder.transform.localPosition.z);
		RecomputeTrayLength();
	}

	void OnToolWillBeDestroyed(){
		//we need shelfs and fridge for tray, make sure
		if(FridgeController.Instance != null) {
			FridgeController.Instance.OnFridgeOpen-=OnFridgeOpen;
		}
		if(ShelfController.Instance != null) {
			ShelfController.Instance.OnShelfOpen-=OnShelfOpen;
		}
	}

	//force close tray when one of the fridge or shelf is being opened
	void OnShelfOpen () {
		Close();
	}
	void OnFridgeOpen () {
		Close();
	}

	/// <summary>
	/// Closes tray
	/// </summary>
	public void Close () {
		// The sound plays only on a real change of state, but the rest runs on every call, so
		// Close is safe to repeat.
		if(!IsClosed){
			SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.TrayClose);
		}
		IsClosed = true;
		GUIController.Instance.trayButton.Show();
		if(scrollTouch != null) {
			scrollTouch.Used = false;
			scrollTouch = null;
		}
		//also release food if its grabbed
		ReleaseFoodTouch();
		//and call delegate
		if(OnTrayClose != null){
			OnTrayClose();
		}
	}

	/// <summary>
	/// Opens tray
	/// </summary>
	public void Open () {
		if(IsClosed){
			SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.TrayOpen);
		}
		IsClosed = false;
		GUIController.Instance.trayButton.Hide();
		//and call delegate
		if(OnTrayOpen != null){
			OnTrayOpen();
		}
	}

	//set render queue of all tray items
	void LateUpdate () {
		
		// The render queue is counted through plates first and then temp spots, starting at
		// FoodController.MaxRenderQueue. Each Render call moves the counter on, so later items
		// draw in a different order than earlier ones.
		int u = FoodController.MaxRenderQueue;
		foreach (TrayPlate item in plates) {
			item.Render(ref u);
		}
		foreach (TrayTemporarySpot item in tempSpots) {
			item.Render(ref u);
		}
	}

	// Update is called once per frame
	void Update () {
		bool shelfClosed = false;
		if(ShelfController.Instance){
			shelfClosed = ShelfController.Instance.IsClosed;
		}
		//dragin a food and we wait to open
		if(IsClosed && openTouch != null && shelfClosed) {
			openTrayTimer += Time.deltaTime;
			if(openTrayTimer > OpenTrayDelay) {
				Open();
			}
		}else{
			//safe guard, reset counter if we are not touching
			openTrayTimer = 0f;
		}

		//open close position
		Vector3 pos = TrayShelf.localPosition;
		// A frame-rate based lerp at rate 10, so the shelf eases toward its target and never lands
		// exactly on it.
		pos.y = Mathf.Lerp(pos.y, !IsClosed ? trayOrgY : trayHiddenY , Time.deltaTime * 10f);
		TrayShelf.localPosition = pos;

		//if open we move camera down so we can view everything, moving all tools and stuff, which is causing then also move down and tray be way above of us
		if(!IsClosed) {
			GameCamera.Instance.MoveY(ToolRootController.Instance.TrayCameraOffset);
		} 

		//we are dragging a trayfood from tray
		if(currentFoodGameObject != null) {
			//if touch has ended then release 
			if(!TouchFilter(foodTouch)){
				currentFoodGameObject.TrayShadowRenderer.enabled = false;
				ReleaseFoodTouch();
			}else{
				//else lets move food to our touch
				Vector3 pivot = foodTouch.ScreenPositionAtDepthOnPlane(TrayShelf.position.z-2f);
				currentFoodGameObject.FloatTo(pivot);
			}
		}
		
		PlacePlates();
		PlaceTempSpots();

		//scolling
		Vector3 p;
		p = TrayStuffHolder.localPosition;
		float curMaxX = holderOrgX + CondimentWidth;
		// The left limit moves as spots are added. trayLength grows by PLATE_WIDTH (8.2) per plate
		// or temp spot, so each spot lets the holder scroll 8.2 units further left.
		float curMinX = screenLeftSideX + holderOrgX - trayLength;

		if(scrollTouch != null) {
			Vector3 po = scrollTouch.ScreenPositionAtDepthOnPlane(p.z, TrayCamera.Instance.Cam);
			// scrollLastPos is reset to zero when a drag is taken, so the first frame of a drag
			// only records the position and does not move the holder.
			if(scrollLastPos != Vector3.zero) {
				// The offset is measured from where the drag started, not from the last frame, so
				// the holder follows the finger exactly. The frying pan tool scrolls 1.5 times
				// faster.
				scrollOffset = (po.x - orgScrollPos.x) * (ToolRootController.Instance.ToolType == ToolType.FryingPan ? 1.5f : 1f);
				holderTargetX = orgHolderX - scrollOffset;
				//rubber strech
				if(holderTargetX > curMaxX) {
					float distance = holderTargetX - curMaxX;
					// Overshoot past the right limit is passed through RubberCurve, so the holder
					// only stretches a little past it. With a 10 unit overshoot the curve is read
					// at 0.2 and scaled by 5, so the stretch stays bounded by the curve's range
					// times 5.
					holderTargetX = curMaxX + RubberCurve.Evaluate(distance/50f) * 5f;
				}
				if(holderTargetX < curMinX) {
					float distance = curMinX - holderTargetX;
					holderTargetX = curMinX - RubberCurve.Evaluate(distance/50f) * 5f;
				}
				
			}
			scrollLastPos = po;
			
			p.x = holderTargetX;
			
			TrayStuffHolder.localPosition = p;
		}else{
			//still have to follow holder target, we are letting go
			if(curMaxX < curMinX){
				holderTargetX = Mathf.Clamp(holderTargetX, curMaxX, curMinX);
			}else{
				holderTargetX = Mathf.Clamp(holderTargetX, curMinX, curMaxX);
			}
			p.x = Mathf.Lerp(p.x, holderTargetX, Time.deltaTime * 10f);
			TrayStuffHolder.localPosition = p;
		} 
	}

	private void PlacePlates () {
		Vector3 pos = PlateHolder.transform.localPosition;

		// Plates sit to the right of all temp spots. With 2 temp spots they lerp to
		// plateHolderOrgX + 16.4.
		pos.x = Mathf.Lerp(pos.x, plateHolderOrgX + tempSpots.Count * PLATE_WIDTH, Time.deltaTime * 10f);
		PlateHolder.transform.localPosition = pos;
	}

	private void PlaceTempSpots () {
		foreach (TrayTemporarySpot item in tempSpots) {
			Vector3 pos = item.transform.localPosition;
			pos.x = Mathf.Lerp(pos.x, tempSpots.IndexOf(item) * PLATE_WIDTH, Time.deltaTime * 10f);
			item.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// ST drag condition was found, scroll tray
	/// </summary>
	/// <param name="touch">Scroll touch</param>
	internal void TakeDrag(STTouch touch) {
		if(scrollTouch != null) {
			return;
		}
		scrollTouch = touch;
		//inti the drag scroll values
		if(scrollTouch != null) {
			scrollTouch.Used = true;
			orgScrollPos = scrollTouch.ScreenPositionAtDepthOnPlane(TrayStuffHolder.localPosition.z, TrayCamera.Instance.Cam);
			orgHolderX = TrayStuffHolder.localPosition.x;
			scrollLastPos = Vector3.zero;
		}
	}

	/// <summary>
	/// Somebody stole our scroll touch, release it and variable
	/// </summary>
	internal void LoseScrollTouch() {
		scrollTouch = null;
	}

	/// <summary>
	/// On touch. Its immportant to note that this is mostly different from trayfood and spots and tray stuff.
	/// </summary>
	/// <param name="touches">Touches.</param>
	void OnTouch(List<STTouch> touches) {
		
		//tap outside, close tray
		if(SimplyTouch.FilterTouch(touches, STTouchState.Release, TouchOutsideFilter) != null) {
			//we had a valid touch and we didnt let go of it, we only count sure presses
			if(scrollTouch == null && !IsClosed) {
				// Only a tray that is within 10% of its open height closes on an outside tap, so a
				// tap while it is still sliding open does nothing.
				if(Mathf.Abs(TrayShelf.localPosition.y - trayOrgY) < Mathf.Abs(trayOrgY-trayHiddenY)*0.1f) {
					Close();
				}
			}
		}
		
		//user is grabbing food from table and wants to open tray
		if(IsClosed && openTouch == null) {
			openTouch = SimplyTouch.FilterTouch(STTouchState.Hold, OpenTouchFilter);
		}
		
		//if we have an open touch and we let go then close
		if(openTouch != null) {
			if(openTouch.State == STTouchState.Release || !OpenTouchFilter(openTouch)) {
				openTouch = null;
			}
		}
		
		if(foodTouch == null && !IsClosed) {
			foreach (STTouch item in touches) {
				// Only a held touch on the tray that another handler already marked Used and that
				// carries a FoodGameObject can be taken over for floating.
				if(!TouchFilter(item) || item.State != STTouchState.Hold) {
					continue;
				}
			
				if(!item.Used) {
					continue;
				}
				FoodGameObject fgo = item.UserData as FoodGameObject;
				if(fgo == null) {
					continue;
				}
				currentFoodGameObject = fgo;
				currentFoodGameObject.StartFloat(TrayLayer);
				currentFoodGameObject.TrayShadowRenderer.enabled = true;
				foodTouch = item;
				break;
			}
		}else if(foodTouch != null && foodTouch.State == STTouchState.Release) {
			//release of food, move food back to tray and find if there is a nearby plate we can land in
			if(foodTouch.UserData is FoodGameObject) {
				FoodGameObject fgo = foodTouch.UserData as FoodGameObject;
				if(fgo == null) {
					return;
				}
				Vector3 pivot = foodTouch.ScreenPositionAtDepthOnPlane(TrayShelf.position.z-2f);
				TraySpot plate = FindClosestAvailablePlateForFood(fgo.Instance, pivot);
				if(plate == null) {
					ReleaseFoodTouch();
					return;
				}
				plate.AddFood(fgo);
				foodTouch = null;
			}
			ReleaseFoodTouch();
		}
		
		//scrolling tray stuff
		if(scrollTouch == null) {
			// The scroll touch is marked Used so that other handlers treat it as taken.
			scrollTouch = SimplyTouch.FilterTouch(STTouchState.Press, TouchFilter, false);
			if(scrollTouch != null) {
				scrollTouch.Used = true;
				orgScrollPos = scrollTouch.ScreenPositionAtDepthOnPlane(TrayStuffHolder.localPosition.z, TrayCamera.Instance.Cam);
				orgHolderX = TrayStuffHolder.localPosition.x;
				scrollLastPos = Vector3.zero;
			}
		}else if(scrollTouch.State == STTouchState.Release) {
			scrollTouch = null;
		}

		foreach (STTouch item in touches) {
			//release
			if(item.State == STTouchState.Release && TouchFilter(item) && item.UserData is TrayFood) {
				TrayFood trayFood = item.UserData as TrayFood;
				// A TrayFood that was never dragged out of the Static state makes the whole
				// handler return, so the rest of the touches are skipped this frame.
				if(trayFood == null || trayFood.dragState == TrayFood.DraggedStates.Static) {
					return;
				}
				
				//when touch has ended we either put it back to spot or try find new spot
				Vector3 pivot = item.ScreenPositionAtDepthOnPlane(TrayShelf.position.z-2f);
				
				//check if we hit a plate with this release, if not then we release to spot
				bool hitPlate = false;
				foreach (TrayPlate plateItem in plates) {
					RaycastHit hit;
					if(plateItem.collider.Raycast(item.ToRay(), out hit, 1000f)){
						hitPlate = true;
						break;
					}
				}
				
				// A release that misses every plate collider sends the food back to the spot it
				// came from.
				if(!hitPlate) {
					trayFood.Spot.AddFood(trayFood);
					return;
				}
				
				//pick right plate
				TraySpot plate = FindClosestAvailablePlateForFood(trayFood.Instance,pivot);
				if(plate == null) {
					ReleaseFoodTouch();
					continue;
				}
				plate.AddFood(trayFood);
			}
		}
	}

	bool OpenTouchFilter(STTouch touch){

		if(touch.Used && touch.UserData is FoodGameObject){
			//touch is within bottom 20%
			if(touch.ViewPortPosition().y <= 0.2f){
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Finds closest plate aka tray spot
	/// </summary>
	/// <returns>The closest plate.</returns>
	/// <param name="p">tray space position</param>
	TraySpot FindClosestPlate (Vector3 p, List<TraySpot> ignores = null) {
		TraySpot closest = null;
		float closestDistance = float.MaxValue;
		foreach (TrayPlate item in plates) {
			float distance = (p-item.transform.position).magnitude;
			if(distance < closestDistance){
				// The ignore check runs only after the distance test, so an ignored plate that is
				// closer than the best so far is skipped without changing closestDistance.
				if(ignores != null && ignores.Contains(item)){
					continue;
				}
				closest = item;
				closestDistance = distance;
			}
		}
		return closest;
	}
	
	/// <summary>
	/// Finds closest available spot where we can put this food to.
	/// </summary>
	/// <returns>The closest available plate for food.</returns>
	/// <param name="food">The food to put</param>
	/// <param name="point">Dropping point</param>
	TraySpot FindClosestAvailablePlateForFood(FoodInstance food, Vector3 point) {
		//we cost over array never ending loop if all plates contain foods
		List<TraySpot> alreadyTried = new List<TraySpot>();
		TraySpot plate = null;
		// Each pass either stops on a plate that takes the food or adds one plate to alreadyTried,
		// so the loop ends after at most plates.Count passes and returns null when none fits.
		while(alreadyTried.Count < plates.Count){
			plate = FindClosestPlate(point, alreadyTried);
			
			//we found empty plate, we are good to go
			if(plate.GetTrayFoods().Count == 0){
				break;
			}
			//omg no more available plates
			bool rejected = false;
			// A non-empty plate only takes the food if every food on it has the same blueprint
			// type and both are sliced; one mismatch marks the plate as tried.
			foreach (TrayFood item in plate.GetTrayFoods()) {
				//if its a sliceable food we are trying to put, and its not the same sliceable type with same status sliced, lets put it in
				if(food.OriginBlueprint.Type != item.Instance.OriginBlueprint.Type 
				   || !food.Sliced || !item.Instance.Sliced
				   || plate.GetTrayFoods().Count >= 15){
					alreadyTried.Add(plate);
					rejected = true;
					plate = null;
					break;
				}
			}
			if(!rejected) {
				break;
			}
		}
		return plate;
	}
	
	/// <summary>
	/// On touch filter. 
	/// </summary>
	/// <returns><c>true</c>, if filter was touched, <c>false</c> otherwise.</returns>
	/// <param name="touch">Touch.</param>
	bool TouchFilter(STTouch touch) {
		RaycastHit hit;
		return TrayCollider.Raycast(touch.ToRay(), out hit, 1000f);
	}
	
	/// <summary>
	/// Raycast off tray, so we can use it for closing tray when tapped
	/// </summary>
	/// <returns><c>true</c>, if touch filtey was touchected, <c>false</c> otherwise.</returns>
	/// <param name="touch">Touch.</param>
	bool TouchOutsideFilter(STTouch touch) {
		RaycastHit hit;
		return !(touch.UserData is FoodGameObject)
			&& !(touch.UserData is TrayItem)
			&& !TrayCollider.Raycast(touch.ToRay(), out hit, 1000f);
	}
	
	/// <summary>
	/// Releases touch of food right away
	/// </summary>
	private void ReleaseFoodTouch() {
		//release touch
		if(currentFoodGameObject != null) {
			// While the shelf is open and still moving this same food, the float is left running
			// and only the references are cleared.
			if(ShelfController.Instance != null && !ShelfController.Instance.IsClosed) {
				FoodGameObject f = ShelfController.Instance.GetFoodTouchFood();
				if(f != null && f == currentFoodGameObject) {
					//we are still moving shelf content! dont release floatings!
				} else {
					currentFoodGameObject.StopFloat();
				}
			} else {
				currentFoodGameObject.StopFloat();
			}
		}
		currentFoodGameObject = null;
		foodTouch = null;
	}

	internal void ReleaseTouch (STTouch touch) {
		// Only the references are dropped here. The food is not told to stop floating.
		if(foodTouch == touch) {
			currentFoodGameObject = null;
			foodTouch = null;
		}
	}

	/// <summary>
	/// Removes temp trayspot from list
	/// </summary>
	/// <param name="spot">Spot.</param>
	public void RemoveTempSpot (TrayTemporarySpot spot) {
		tempSpots.Remove(spot);
		RecomputeTrayLength();
	}

	/// <summary>
	/// First plate rotation. This is used when we are spawning a new trayfood plate, and we want to start from the first plates rotation for final rotation (plate/food is circular)
	/// </summary>
	/// <returns>The plate rotation.</returns>
	public Quaternion GetPlateRotation () {
		return plates[0].transform.rotation;
	}

	public float GetPlateZ () {
		return plates[0].transform.position.z;
	}

	public TrayPlate GetAPlate () {

		return plates[0];
	}

	internal bool GotFood () {
		foreach (TrayPlate item in plates) {
			if(item.GotFood()){
				return true;
			}
		}
		return false;
	}

	internal void OnTrayItemMoved (TrayItem trayItem) {
		trayItemsInScene.Add(trayItem);
		if(OnTrayItemMovedDelegate != null){
			OnTrayItemMovedDelegate();
		}
	}

	internal void OnTrayItemReturnedToTray (TrayItem trayItem) {
		trayItemsInScene.Remove(trayItem);
	}

	public List<TrayItem> GetTrayItemsInScene () {
		return trayItemsInScene;
	}
}
