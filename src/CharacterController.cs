/*
 * Drives a single character that opens its mouth when food or a drink comes near, eats or drinks
 * it, rates it, and plays a matching animation clip, sound and particle burst. Update polls
 * CharacterMouth and DrinkingGlass every frame and moves the character between IDLE, GAPEING,
 * EATING, REACTING and BUSY. Eat, Drink, the React* entry points and the coroutines they start
 * also change that state, and the reaction entry points act only while it is IDLE. A rating comes
 * from a score checked against the CharacterFoodEvaluation thresholds, and an over-spice result
 * takes priority over the score. Several paths call StopAllCoroutines, so a new bite or reaction
 * cancels whatever sequence was running.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Mouth pose chosen by OpenMouth: NORMAL for food, DRINK for a liquid at the straw, IGNORE when
/// the food scores below Hate. CloseMouth picks the closing clip from it.
/// </summary>
public enum CharacterGapeingState{NORMAL, NICHT_VOM_IGEL, DRINK, IGNORE} 
public class CharacterController : SingleBehaviour<CharacterController> 
{
	private Animation anim;
	public Transform EatingPos;
	public Transform[] DrinkTargets;
	private bool eating;
	
	/// <summary>
	/// Public so other code can read it. Update acts only in IDLE or GAPEING, and the coroutines
	/// below set REACTING or BUSY and later restore IDLE.
	/// </summary>
	public CharacterState state = CharacterState.IDLE;
	/// <summary>
	/// Set by OpenMouth and reset to NORMAL by EatCO. IsDrink, CanDrink and Drink read it together
	/// with state.
	/// </summary>
	private CharacterGapeingState gapeingState;
	
	private CharacterMouth cm;
	private CharacterEyesController cec;
	
	public AnimationClip IdleClip;
	public AnimationClip OpenMouthClip;
	public AnimationClip MouthOpenIdelClip;
	public AnimationClip CloseMouthClip;
	
	public AnimationClip OpenMouthDrinkClip;
	public AnimationClip MouthOpenIdelDrinkClip;
	public AnimationClip CloseMouthDrinkClip;
	
	public AnimationClip ChewingSmall;
	public AnimationClip ChewingMedium;
	public AnimationClip ChewingBig;
	public AnimationClip DrinkingClip;
	public AnimationClip HappyReactionClip1;
	public AnimationClip HappyReactionClip2;
	public AnimationClip DislikeReactionClip;
	
	public AnimationClip SuperLoveFoodClip;
	public AnimationClip LoveFoodClip;
	public AnimationClip LikeFoodClip;
	public AnimationClip NeutralFoodClip;
	public AnimationClip DislikeFoodClip;
	public AnimationClip HateFoodClip1;
	public AnimationClip BurpFoodClip;
	public AnimationClip IgnoreFoodInClip;
	public AnimationClip IgnoreFoodIdleClip;
	public AnimationClip IgnoreFoodOutClip;
	public AnimationClip SaltyFoodClip;
	public AnimationClip PepperyFoodClip;
	public AnimationClip HotSauceFoodClip;
	public AnimationClip SourFoodClip;
	public AnimationClip WarmFoodClip;
	public AnimationClip HotFoodClip;
	public AnimationClip SpitOutClip;
	public AnimationClip ConfusedClip;
	public AnimationClip FaintClip;
	public AnimationClip ReatToOverSpiceClip;
	public AnimationClip GreetingClip;
	
	/// <summary>
	/// Static, so it can be set before this object exists. Start clears it, so the greeting plays
	/// once for each time it is set.
	/// </summary>
	public static bool DoGreetingAnimation = false;
	
	/// <summary>
	/// Thresholds on a bite's bounding-box area (x times y) that choose the chewing clip: above 80
	/// big, above 40 medium, otherwise small. A 10 by 5 piece (area 50) gets the medium clip.
	/// </summary>
	public float BigChewingArea = 80;
	public float MediumChewingArea = 40;
	
	public SAEffect SuperLoveFoodEffect;
	public SAEffect LoveFoodEffect;
	public SAEffect LikeFoodEffect;
	public SAEffect DislikeFoodEffect;
	public SAEffect NeutralFoodEffect;
	public SAEffect HateFoodEffect1;
	public SAEffect IgnoreFoodEffect;
	public SAEffect HappyReactionEffect1;
	public SAEffect HappyReactionEffect2;
	public SAEffect DislikeReactionEffect;
	public SAEffect BurpReactionEffect; 
	public SAEffect SaltyFoodEffect;
	public SAEffect PepperyFoodEffect;
	public SAEffect HotSauceFoodEffect;
	public SAEffect SourFoodEffect;
	public SAEffect WarmFoodEffect;
	public SAEffect HotFoodEffect; 
	
	public SAEffect ChewSmallEffect;
	public SAEffect ChewMediumEffect;
	public SAEffect ChewBigEffect;
	public SAEffect ChewCrunshyEffect;
	public SAEffect DrinkingEffect;
	public SAEffect BiteEffect;
	public SAEffect GapingEffect;
	public SAEffect DrinkGapingEffect;
	public SAEffect ReatToOverSpiceEffect;
	public SAEffect GreetingEffect;
	
	
	public SAEffect IdleEffect;
	public SAEffect IdleLookingEffect;
	
	public SAEffect SpitOutEffect;
	public SAEffect ConfusedEffect;
	public SAEffect FaintEffect;
	
	/// <summary>
	/// Piece counts at which ReactToCombineFood reacts: the first happy reaction at 5 pieces, the
	/// second at 8.
	/// </summary>
	public int ReactToCombineCountLimit = 5;
	public int ReactToVeryCombineCountLimit = 8;
	
	/// <summary>
	/// Time of the last OpenMouth. A new gaping sound starts only if more than 0.2 s have passed
	/// since then.
	/// </summary>
	private float lastGapeTime = 0;
	
	/// <summary>
	/// These three remember the last combination and the last food instance reacted to, so the same
	/// one is not reacted to again.
	/// </summary>
	private FoodGameObject lastCombineReactObject;
	private FoodGameObject lastVeryCombineReactObject;
	private FoodInstance lastOverSpiceInstance;
	/// <summary>
	/// Food the mouth opened for. Update keeps the mouth open only while the mouth still reports
	/// this same object, and Eat chews in the NORMAL pose only when it matches.
	/// </summary>
	private FoodGameObject gapeFgo;
	/// <summary>
	/// Area of the previous bite. EatCO adds it to a force-fed bite, and every reaction resets it
	/// to 0.
	/// </summary>
	private float lastEatArea = 0;
	
	
	/// <summary>
	/// Seconds the eyes look at newly spawned food or liquid before it is rated.
	/// </summary>
	public float SpawnFoodReactionDelay = 0.5f;
	public float SpawnLiquidReactionDelay = 0.25f;
	
	/// <summary>
	/// Registers a clip under its own name, so later calls can play it by clip.name. A null clip is
	/// skipped.
	/// </summary>
	void AddClip(AnimationClip clip)
	{
		if(clip == null)
		{
			return;
		}
		
		anim.AddClip(clip, clip.name);
	}
	
	void Start()
	{
		// Legacy Animation component of this GameObject. Every clip below is registered on it, so
		// Start must run before anything plays a clip.
		anim = animation;

		AddClip(IdleClip);
		AddClip(OpenMouthClip);
		AddClip(MouthOpenIdelClip);
		AddClip(CloseMouthClip);
		
		AddClip(OpenMouthDrinkClip);
		AddClip(MouthOpenIdelDrinkClip);
		AddClip(CloseMouthDrinkClip);
		
		AddClip(ChewingSmall);
		AddClip(ChewingMedium);
		AddClip(ChewingBig);
		AddClip(DrinkingClip);
		AddClip(HappyReactionClip1);
		AddClip(HappyReactionClip2);
		AddClip(DislikeReactionClip);
		
		AddClip(SuperLoveFoodClip);
		AddClip(LoveFoodClip);
		AddClip(LikeFoodClip);
		AddClip(NeutralFoodClip);
		AddClip(DislikeFoodClip);
		AddClip(HateFoodClip1);
		AddClip(BurpFoodClip);
		AddClip(IgnoreFoodIdleClip);
		AddClip(IgnoreFoodInClip);
		AddClip(IgnoreFoodOutClip);
		AddClip(SaltyFoodClip);
		AddClip(PepperyFoodClip);
		AddClip(HotSauceFoodClip);
		AddClip(SourFoodClip);
		AddClip(WarmFoodClip);
		AddClip(HotFoodClip);
		AddClip(ReatToOverSpiceClip);
		AddClip(GreetingClip);
		AddClip(SpitOutClip);
		AddClip(ConfusedClip);
		AddClip(FaintClip);
		
		// IdleClip is used without a null check and has to be assigned.
		anim.Play(IdleClip.name);
		
		state = CharacterState.IDLE;
		
		
		// Update uses cm and cec without null checks, so these singletons must exist when Start
		// runs. drinkingGlass is null-checked before use.
		cm = CharacterMouth.Instance;
		cec = CharacterEyesController.Instance;
		drinkingGlass = DrinkingGlass.Instance;
		fc = FoodController.Instance;

		trans = transform;
		// Starting yaw. Update turns the character toward the camera around this value.
		orgRotY = trans.eulerAngles.y;
		
		if(DoGreetingAnimation)
		{
			DoGreetingAnimation = false;
			StartCoroutine(DoGreetingAnimationCO());
		}
		
		// The first idle glance at food comes after 8 seconds, and later ones every 5 to 8
		// seconds.
		lookAtFoodRandomlyTimer = 8;
	}
	
	private Transform trans;
	private float orgRotY = 0;
	
	private DrinkingGlass drinkingGlass;
	private FoodController fc;
	
	/// <summary>
	/// Per-frame state machine. In IDLE it opens the mouth for food at the mouth, or for a drink
	/// the straw allows, or else runs the idle-glance timer. In GAPEING it closes the mouth after a
	/// grace period once the food or drink is gone. In every state it then turns toward the camera.
	/// </summary>
	void Update()
	{
		FoodGameObject fgo = cm.GotFood();
		bool gotDrink = drinkingGlass != null && drinkingGlass.GotDrink();  
		// doDrink can only be true when gotDrink is true.
		bool doDrink = gotDrink && DrinkingStraw.Instance != null && DrinkingStraw.Instance.CanDrink();
		
		
		if(state == CharacterState.IDLE)
		{
			if(fgo != null)
			{
				gapeFgo = fgo;

				// Opens in the IGNORE pose if this food's raw score is below the Hate threshold,
				// otherwise in the NORMAL pose.
				OpenMouth(WillIgnoreFood(fgo), false);
				
			}
			else if(doDrink)
			{
				// WillIgnoreLiquid returns false, so a drink opens the DRINK pose.
				OpenMouth(WillIgnoreLiquid(), true);
			}
			else
			{
				lookAtFoodRandomlyTimer -= Time.deltaTime;
				
				if(lookAtFoodRandomlyTimer <= 0)
				{
					// Reset before anything else, so the next glance comes 5 to 8 seconds after
					// this one.
					lookAtFoodRandomlyTimer = Random.Range(5f, 8f);
					
					FoodGameObject randomFood = FoodController.Instance.GetRandomActiveFood();

					// The previous idle sound is faded out first, so successive idle sounds do not
					// overlap.
					SimplyAudio.Instance.FadeOutEffectByPlayId(lastIdleSoundPlayID, 0.12f);
					
					if(randomFood != null)
					{
						// The eyes turn only toward a food other than the last one looked at. The
						// same food again just gets the plain idle sound.
						if(lastLookAtFood == null || lastLookAtFood != randomFood)
						{
							lastIdleSoundPlayID = SimplyAudio.Instance.PlayEffect(IdleLookingEffect, 1, -1).PlayID;
							cec.LookAtFood(randomFood, 4);		
							lastLookAtFood = randomFood;
						}
						else
						{
							lastIdleSoundPlayID = SimplyAudio.Instance.PlayEffect(IdleEffect, 1, -1).PlayID;
						}

					}
					else
					{
						lastIdleSoundPlayID = SimplyAudio.Instance.PlayEffect(IdleEffect, 1, -1).PlayID;
					}
				}
			}
		}
		else if(state == CharacterState.GAPEING)
		{
			// The timer runs while neither the same food is at the mouth nor a drink is possible.
			// Any frame where either is back resets it to 0.
			if((fgo == null || gapeFgo != fgo) && (!gotDrink ||  !doDrink))
			{
				closeMouthTimer += Time.deltaTime;
				
				const float GRACE_TIME = 0.2f;
				
				// The mouth stays open for 0.5 s after ignored food leaves and 0.2 s otherwise, so
				// a brief loss of contact does not close it.
				if(closeMouthTimer > (gapeingState == CharacterGapeingState.IGNORE ? 0.5f : GRACE_TIME))
				{
					CloseMouth();
				}
			}
			else{
				closeMouthTimer =0;
			}
		}	
				
		// Keeps the glance timer at 5 to 8 seconds while not IDLE, so no glance fires right after
		// returning to IDLE.
		if(state != CharacterState.IDLE) {
			lookAtFoodRandomlyTimer = Random.Range(5f, 8f);
		}
		
		if(GameCamera.Instance != null)
		{
			Vector3 direction = GameCamera.Instance.trans.position - transform.position;
			// Angle in degrees to the camera in the x/y plane, shifted by -90. A camera straight
			// along +y gives 0, and one along +x gives -90.
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
			
			// The eyes get 75% of that angle as extra rotation.
			cec.ExtraRotation = angle * 0.75f;
			// The yaw moves halfway toward the angle, since orgRotY - (orgRotY - angle) * 0.5
			// equals (orgRotY + angle) / 2. With orgRotY 0 and angle -90, the yaw is -45.
			transform.eulerAngles = new Vector3(0, orgRotY - (orgRotY - angle) * 0.5f, 0);
		}
	}
	
	/// <summary>
	/// Holds BUSY so Update neither opens the mouth nor glances during the greeting. It returns to
	/// IDLE once the greeting clip, less its 0.12 s fade, has run; for a 2 s clip that is 1.88 s
	/// after the 0.4 s wait.
	/// </summary>
	IEnumerator DoGreetingAnimationCO() 
	{
		state = CharacterState.BUSY;
		
		yield return new WaitForSeconds(0.4f);
		
		float delay = 0;

		SimplyAudio.Instance.PlayEffect(GreetingEffect);
			
		anim.CrossFadeQueued(GreetingClip.name, 0.12f, QueueMode.CompleteOthers);
		delay += GreetingClip.length - 0.12f;
					
		anim.CrossFadeQueued(IdleClip.name, IdelCrossFadeTime, QueueMode.PlayNow);
		
		yield return new WaitForSeconds(delay);
		
		state = CharacterState.IDLE;
	}
	
	/// <summary>
	/// Starts the delayed reaction to a newly spawned liquid.
	/// </summary>
	internal void ReactToSpawnLiquid(Transform liquidTransform)
	{
		StartCoroutine(ReactToSpawnLiquidCO(liquidTransform));
	}
	
	IEnumerator ReactToSpawnLiquidCO(Transform liquidTransform)
	{
		// Waits three frames so that the spawned liquid is set up before it is looked at and rated.
		yield return null;
		yield return null;
		
		cec.LookAtTransform(liquidTransform, 2);	
		yield return new WaitForSeconds(SpawnLiquidReactionDelay);
		
		
		
		// The liquid is rated after the delay, so the rating reflects its state at that moment.
		FoodValue value = EvaluateDrink();
		
		if(state == CharacterState.IDLE) 
		{ //someone could have done it by now
			// Any other running sequence on this behaviour is stopped before the reaction starts.
			StopAllCoroutines();
			StartCoroutine(ReactCO(value));			
		}
	}
	
	/// <summary>
	/// Starts the delayed reaction to a newly spawned food.
	/// </summary>
	internal void ReactToSpawnFoodDelayed(FoodGameObject fgo) 
	{
		StartCoroutine(ReactToSpawnFoodDelayedCO(fgo));
	}
	
	IEnumerator ReactToSpawnFoodDelayedCO(FoodGameObject fgo)
	{
		yield return null;
		
		cec.LookAtFood(fgo, 2);
		yield return new WaitForSeconds(SpawnFoodReactionDelay);
		
		// The reaction is skipped if the eyes still follow a transform (LookAtTransform) after the
		// delay.
		if(!cec.GotLookAtTransform())
		{
			ReactToSpawnFood(fgo);
		}
	}
	
	/// <summary>
	/// NEUTRAL and WARM foods get a reaction only when Heat is above 0.1, through ReactHeatCO.
	/// Every other rating goes to ReactCO, which animates only LOVE, LIKE, HATE and IGNORE and
	/// otherwise just queues idle and returns to IDLE.
	/// </summary>
	public void ReactToSpawnFood(FoodGameObject fgo)
	{
		if(state != CharacterState.IDLE) {
			return;
		}
		
		FoodValue value = EvaluateFood(fgo.Instance, false);
		
		if(value == FoodValue.NEUTRAL || value == FoodValue.WARM)
		{
			if(fgo.Instance.Heat > 0.1f)
			{
				StopAllCoroutines();
				StartCoroutine(ReactHeatCO());
				cec.LookAtFood(fgo, 2.5f, true);
			}
		}
		else
		{
			cec.LookAtFood(fgo, 2);
			StopAllCoroutines();
			StartCoroutine(ReactCO(value));
		}
	}
	
	
	/// <summary>
	/// Keeps REACTING for 80% of the hot clip less its fade: a 1.12 s clip gives (1.12 - 0.12) *
	/// 0.8 = 0.8 s.
	/// </summary>
	IEnumerator ReactHeatCO() 
	{
		state = CharacterState.REACTING;
		
		float delay = 0;
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastIdleSoundPlayID, 0.12f);
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastReactPlayId, 0.12f);
		lastReactPlayId = SimplyAudio.Instance.PlayEffect(HotFoodEffect, 1, -1).PlayID;
				
		anim.CrossFadeQueued(HotFoodClip.name, 0.12f, QueueMode.CompleteOthers);
		delay += (HotFoodClip.length - 0.12f) * 0.8f;

		anim.CrossFadeQueued(IdleClip.name, IdelCrossFadeTime, QueueMode.PlayNow);
		
		yield return new WaitForSeconds(delay);
		
		state = CharacterState.IDLE;
	}
	
	/// <summary>
	/// Short reaction used for spawned food and liquid. Idle and reaction sounds are faded first so
	/// they don't overlap the new one.
	/// </summary>
	IEnumerator ReactCO(FoodValue value) 
	{
		state = CharacterState.REACTING;
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastIdleSoundPlayID, 0.12f);
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastReactPlayId, 0.12f);
		float delay = 0;
		
		switch(value)
		{
		case FoodValue.LOVE:
		case FoodValue.LIKE:
				// Random.Range with int arguments excludes the upper bound, so each happy variant
				// is picked half the time.
				if(Random.Range(0, 2) == 0)
				{
					lastReactPlayId = SimplyAudio.Instance.PlayEffect(HappyReactionEffect1, 1, -1).PlayID;
					
					anim.CrossFadeQueued(HappyReactionClip1.name, 0.12f, QueueMode.CompleteOthers);
					delay += (HappyReactionClip1.length - 0.12f) * 0.8f;
				}
				else
				{
					lastReactPlayId = SimplyAudio.Instance.PlayEffect(HappyReactionEffect2, 1, -1).PlayID;
					
					anim.CrossFadeQueued(HappyReactionClip2.name, 0.12f, QueueMode.CompleteOthers);
					delay += (HappyReactionClip2.length - 0.12f) * 0.8f;
				}
				
				break;
				
		case FoodValue.HATE:
		case FoodValue.IGNORE:
			lastReactPlayId = SimplyAudio.Instance.PlayEffect(DislikeReactionEffect, 1, -1).PlayID;
		
			anim.CrossFadeQueued(DislikeReactionClip.name, 0.12f, QueueMode.CompleteOthers);
			delay += (DislikeReactionClip.length - 0.12f) * 0.8f;
			break;
		}
		
		anim.CrossFadeQueued(IdleClip.name, IdelCrossFadeTime, QueueMode.PlayNow);

		
		yield return new WaitForSeconds(delay);
		
		state = CharacterState.IDLE;
	}
	
	/// <summary>
	/// A combination reaches ReactToCombineCountLimit pieces: a happy reaction, once per object;
	/// at ReactToVeryCombineCountLimit the other one, once more. Only an idle character reacts.
	/// </summary>
	public void ReactToCombineFood(FoodGameObject fgo)
	{
		if(state != CharacterState.IDLE) {
			return;
		}
		
		int count = fgo.Instance.RootCountInstances();
		
		// The 8-piece check comes first and also marks the object for the 5-piece check. A
		// combination that jumps past 8 gets one reaction, and one already reacted to at 8 gets no
		// 5-piece reaction later.
		if(count >= ReactToVeryCombineCountLimit && lastVeryCombineReactObject != fgo)
		{
			lastVeryCombineReactObject = fgo;
			lastCombineReactObject = fgo;
			cec.LookAtFood(fgo, 2);
			StartCoroutine(ReactCombineCo(fgo, HappyReactionClip2, HappyReactionEffect2));
		}
		else if(count >= ReactToCombineCountLimit && lastCombineReactObject != fgo)
		{
			lastCombineReactObject = fgo;
			cec.LookAtFood(fgo, 2);
			StartCoroutine(ReactCombineCo(fgo, HappyReactionClip1, HappyReactionEffect1));
		}
	}
	
	/// <summary>
	/// Runs alongside any other coroutines, since it stops none. Its sound's play id is not stored,
	/// so later fades of lastReactPlayId leave it playing.
	/// </summary>
	IEnumerator ReactCombineCo(FoodGameObject fgo, AnimationClip reactClip, SAEffect reactEffect)
	{
		state = CharacterState.REACTING; 
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastIdleSoundPlayID, 0.12f); 
		SimplyAudio.Instance.PlayEffect(reactEffect, 1, -1); 
		anim.CrossFadeQueued(reactClip.name, 0.12f, QueueMode.CompleteOthers); 
		
		// Here the fade time is added, not subtracted: a 1 s clip keeps REACTING for 0.8 + 0.12 =
		// 0.92 s.
		float delay = reactClip.length * 0.8f + 0.12f;

		anim.CrossFadeQueued(IdleClip.name, IdelCrossFadeTime, QueueMode.PlayNow);
		
		yield return new WaitForSeconds(delay);
		
		state = CharacterState.IDLE;
	}
	
	/// <summary>
	/// Drops repeats: a non-drink call for the same non-null instance as last time, and a drink
	/// call right after another drink call. A non-drink call that gets through clears the drink
	/// flag, and every accepted call records its instance.
	/// </summary>
	internal void ReactToOverSpice(SpiceTaste taste, FoodInstance instance, Transform lookAtTransform, bool isDrink = false)
	{
		if(state != CharacterState.IDLE || (!isDrink && instance == lastOverSpiceInstance && lastOverSpiceInstance != null)) {
			return;
		}
		
		if(isDrink && lastWasDrink) {
			return;
		}
		
		if(isDrink) {
			lastWasDrink = true;
		}
		else {
			lastWasDrink = false;
		}
		
		lastOverSpiceInstance = instance;
		
		StartCoroutine(ReactToOverSpiceCO(taste));
		
		// The eyes follow the food object while it still exists, otherwise the given transform.
		if(instance != null && instance.Object != null) {
			cec.LookAtFood(instance.Object, 2);
		}
		else {
			cec.LookAtTransform(lookAtTransform, 2);
		}
	}
	
	IEnumerator ReactToOverSpiceCO(SpiceTaste taste) 
	{
		state = CharacterState.REACTING; 
			SimplyAudio.Instance.FadeOutEffectByPlayId(lastIdleSoundPlayID, 0.12f);
			lastReactPlayId = SimplyAudio.Instance.PlayEffect(ReatToOverSpiceEffect, 1, -1).PlayID;
			anim.CrossFadeQueued(ReatToOverSpiceClip.name, 0.12f, QueueMode.CompleteOthers);
		// For a 1 s clip the state stays REACTING for 0.92 s.
		float delay = ReatToOverSpiceClip.length * 0.8f + 0.12f;

		anim.CrossFadeQueued(IdleClip.name, IdelCrossFadeTime, QueueMode.PlayNow);

		yield return new WaitForSeconds(delay);
		
		state = CharacterState.IDLE;
	}
	
	/// <summary>
	/// Enters GAPEING, silences the reaction and idle sounds, then picks the pose. IGNORE wins over
	/// drink. The IGNORE pose also reverses the eyes, which CloseMouth undoes.
	/// </summary>
	private void OpenMouth(bool willIgnore, bool drink)
	{
		openMouthTime = Time.time;
		
		state = CharacterState.GAPEING;
				
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastReactPlayId, 0.1f);
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastIdleSoundPlayID, 0.12f);
		
		if(willIgnore)
		{
			cec.Reverse();
			gapeingState = CharacterGapeingState.IGNORE;
				
			anim.CrossFadeQueued(IgnoreFoodInClip.name, 0.12f, QueueMode.CompleteOthers);
			anim.CrossFadeQueued(IgnoreFoodIdleClip.name, 0.12f, QueueMode.PlayNow);
			
			lastIgnorePlayID = SimplyAudio.Instance.PlayEffect(IgnoreFoodEffect, 1, -1).PlayID;
		}
		else if(drink)
		{
			gapeingState = CharacterGapeingState.DRINK;
			
			anim.CrossFadeQueued(OpenMouthDrinkClip.name, 0.12f, QueueMode.CompleteOthers);
			anim.CrossFadeQueued(MouthOpenIdelDrinkClip.name, 0.12f, QueueMode.PlayNow);
			
			// Reopening within 0.2 s of the last open starts no new gaping sound.
			if(Time.time - lastGapeTime > 0.2f) 
			{
				SimplyAudio.Instance.StopEffectByPlayId(lastGapeingPlayID);
				SimplyAudio.Instance.StopEffectByPlayId(lastReactPlayId);
				lastGapeingPlayID = SimplyAudio.Instance.PlayEffect(DrinkGapingEffect, 1, -1).PlayID;
			}
		}
		else
		{
			gapeingState = CharacterGapeingState.NORMAL;
			
			anim.CrossFadeQueued(OpenMouthClip.name, 0.12f, QueueMode.CompleteOthers);
			anim.CrossFadeQueued(MouthOpenIdelClip.name, 0.12f, QueueMode.PlayNow);
			
			if(Time.time - lastGapeTime > 0.2f) 
			{
				SimplyAudio.Instance.StopEffectByPlayId(lastGapeingPlayID);
				SimplyAudio.Instance.StopEffectByPlayId(lastReactPlayId);	
				lastGapeingPlayID = SimplyAudio.Instance.PlayEffect(GapingEffect, 1, -1).PlayID;
			}
		}
		
		lastGapeTime = Time.time;
	}
	
	
	private bool WillIgnoreFood(FoodGameObject fgo)
	{
		// A food is ignored when its raw score is below Hate, the same range for which
		// EvaluateScore returns IGNORE.
		return fgo.Instance.RootEvaluateFood(FoodEvaluation, true) < FoodEvaluation.Hate;
	}
	
	private bool WillIgnoreLiquid()
	{
		return false;
	}
	
	/// <summary>
	/// Returns to IDLE with the closing clip that matches the pose OpenMouth chose, then fades out
	/// the ignore and gaping sounds.
	/// </summary>
	private void CloseMouth()
	{	
		state = CharacterState.IDLE;
		
		switch(gapeingState)
		{
		case CharacterGapeingState.IGNORE:
			cec.Unreverse();
			
			anim.CrossFadeQueued(IgnoreFoodOutClip.name, 0.12f, QueueMode.CompleteOthers);
			break;
		case CharacterGapeingState.NORMAL:
			anim.CrossFadeQueued(CloseMouthClip.name, 0.12f, QueueMode.CompleteOthers);
			break;
		case CharacterGapeingState.DRINK:
			anim.CrossFadeQueued(CloseMouthDrinkClip.name, 0.12f, QueueMode.CompleteOthers);
			break;
		}
		
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastIgnorePlayID, 0.2f);
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastGapeingPlayID, 0.3f);
		anim.CrossFadeQueued(IdleClip.name, IdelCrossFadeTime, QueueMode.PlayNow);
	}
	
	/// <summary>
	/// True only while drinking. EatCO sets the pose back to NORMAL as soon as a bite starts.
	/// </summary>
	public bool IsDrink()
	{
		return state == CharacterState.EATING && gapeingState == CharacterGapeingState.DRINK;	
	}
	
	internal float DrinkingNormalizedTime()
	{
		// Playback position of the drinking clip, where 0 is its start and 1 is one full pass.
		return anim[DrinkingClip.name].normalizedTime;
	}
	
	/// <summary>
	/// Ends a drink early: it stops DrinkCO's pending reaction and all drink sounds, rates the
	/// liquid again and plays the reaction at once with force. BUSY keeps Update from reopening the
	/// mouth until ReactToFoodCO moves the state on.
	/// </summary>
	public void QuitDrinking()
	{
		if(!IsDrink())
		{
			return;
		}
		
		StopAllCoroutines();
		
		SimplyAudio.Instance.StopEffectByPlayId(lastDrinkingPlayID);
		SimplyAudio.Instance.StopEffectByPlayId(lastGapeingPlayID);
		SimplyAudio.Instance.StopEffectByPlayId(lastReactPlayId);
		SimplyAudio.Instance.StopEffectByPlayId(lastIdleSoundPlayID);
	
			FoodValue value = EvaluateDrink();
			
			currentEatingColor = fc.LiquidState.colorTarget;
			
			state = CharacterState.BUSY;
			StartCoroutine(ReactToFoodCO(value, 0.12f, true));
	}
	
	/// <summary>
	/// True while the mouth is in the DRINK pose, whether it is still gaping or already drinking.
	/// </summary>
	public bool CanDrink()
	{
		if(state == CharacterState.GAPEING)
		{
			if(gapeingState == CharacterGapeingState.DRINK)
			{
				return true;	
			}
		}	
		else if(state == CharacterState.EATING)
		{
			if(gapeingState == CharacterGapeingState.DRINK)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Starts drinking only from the DRINK gaping pose. While already drinking it returns true
	/// without restarting.
	/// </summary>
	public bool Drink()
	{
		if(state == CharacterState.GAPEING)
		{
			if(gapeingState == CharacterGapeingState.DRINK)
			{
				StartCoroutine(DrinkCO());
				return true;	
			}	
		}
		else if(state == CharacterState.EATING)
		{
			if(gapeingState == CharacterGapeingState.DRINK)
			{
				return true;
			}	
		}
			
		return false;
	}
	
	/// <summary>
	/// The liquid is rated as drinking starts. Its reaction is scheduled for when the drinking
	/// clip, less its fade, has run.
	/// </summary>
	IEnumerator DrinkCO()
	{
		state = CharacterState.EATING;
		
		anim.CrossFadeQueued(DrinkingClip.name, 0.12f, QueueMode.CompleteOthers);
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastIdleSoundPlayID, 0.12f);
		SimplyAudio.Instance.StopEffectByPlayId(lastGapeingPlayID);
		lastDrinkingPlayID = SimplyAudio.Instance.PlayEffect(DrinkingEffect, 1, -1).PlayID;
		
		FoodValue value = EvaluateDrink();	
		currentEatingColor = fc.LiquidState.colorTarget;
		StartCoroutine(ReactToFoodCO(value, DrinkingClip.length - 0.12f, false));
		
		yield return null;
	}
	
	/// <summary>
	/// While reacting or chewing, acceptable food cancels the current sequence and starts a new
	/// bite. While gaping, the food must be gapeFgo in the NORMAL pose, or any food in the DRINK
	/// pose, which sets EATING first (so EatCO treats it as force-feeding) and skips the bite
	/// delay. IDLE and BUSY ignore the call.
	/// </summary>
	public void Eat(FoodGameObject fgo, Vector3 p)
	{
		if(state == CharacterState.REACTING || state == CharacterState.EATING)
		{
			if(!WillIgnoreFood(fgo))
			{
				StopAllCoroutines();
				SimplyAudio.Instance.FadeOutEffectByPlayId(lastReactPlayId, 0.1f);
				StartCoroutine(EatCO(fgo, p));
			}
		}
		else if(state == CharacterState.GAPEING)
		{
			if(!WillIgnoreFood(fgo))
			{
				if(fgo == gapeFgo && gapeingState == CharacterGapeingState.NORMAL) // if he's opened his mouth for this food
				{
					StartCoroutine(EatCO(fgo, p));
				}
				else if(gapeingState == CharacterGapeingState.DRINK)
				{
					state = CharacterState.EATING;
					StartCoroutine(EatCO(fgo, p, true));
				}
			}
		}
	}
	
	/// <summary>
	/// Reports whether Eat would take this food now. In the NORMAL gaping pose, any food that is
	/// not ignored counts.
	/// </summary>
	public bool AnticipateEating(FoodGameObject fgo, Vector3 p)
	{
		if(state == CharacterState.GAPEING && gapeingState == CharacterGapeingState.NORMAL) // if he's opened his mouth for this food
		{
			if(!WillIgnoreFood(fgo))
			{
				return true;
			}
		}
		// While he chews or reacts, food held at the mouth is taken too: Eat lets it interrupt.
		else if((state == CharacterState.EATING || state == CharacterState.REACTING) && cm.AtMouth(fgo) && !WillIgnoreFood(fgo))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Thresholds Love, Like, Neutral, Dislike and Hate. EvaluateScore checks them from Love down,
	/// so a score falls in the first tier whose threshold it reaches.
	/// </summary>
	public CharacterFoodEvaluation FoodEvaluation;
	
	/// <summary>
	/// Tint for the particle bursts below, taken from the eaten slice or the liquid's target color.
	/// </summary>
	private Color currentEatingColor;
	
	int lastGapeingPlayID;
	int lastChewingPlayId;
	
	bool lastWasDrink = false;

	/// <summary>
	/// Counts bites less than 1.5 s apart. The first bite after a pause sets eatInRow to 0, so with
	/// BurpCount 2 the third quick bite in a row burps.
	/// </summary>
	IEnumerator EatCO(FoodGameObject fgo, Vector3 p, bool skipDelay = false)
	{	
		// Read before state becomes EATING, so it is true only when a bite interrupts chewing or a
		// drink.
		bool forceFeeding = state == CharacterState.EATING;
		
		float timeDiff = Time.time - lastEatTime;
			
		if(timeDiff < BurpTimeingCountDelay) {
			eatInRow++;
		}
		else {
			eatInRow = 0;
		}
		
		lastEatTime = Time.time;
		
		SimplyAudio.Instance.StopEffectByPlayId(lastChewingPlayId);
		SimplyAudio.Instance.FadeOutEffectByPlayId(lastIdleSoundPlayID, 0.12f);
		
		state = CharacterState.EATING;
		gapeingState = CharacterGapeingState.NORMAL;
		
		// EatUp gets the mouth position and returns a time, of which 60% is waited before chewing
		// starts unless skipDelay is set.
		float d = fgo.EatUp(EatingPos.position);
		
		if(!skipDelay) 
		{
			yield return new WaitForSeconds(d * 0.6f);

		}
		
		AnimationClip chewingClip = null;
		SAEffect chewingEffect = null;
		
		float area = fgo.Instance.rootAABBSize.x * fgo.Instance.rootAABBSize.y;
		
		if(forceFeeding)
		{
			// Force-fed bites add up: bites of area 30 and 20 give 50, which picks the medium
			// clip.
			area += lastEatArea;
		}
		
		lastEatArea = area;
		
		if(area > BigChewingArea)
		{
			chewingClip = ChewingBig;
			chewingEffect = ChewBigEffect;
			
		}
		else if(area > MediumChewingArea)
		{
			chewingClip = ChewingMedium;
			chewingEffect = ChewMediumEffect;
		}
		else
		{
			chewingClip = ChewingSmall;
			chewingEffect = ChewSmallEffect;
		}
		
		// Deep-fried food keeps its size's chewing clip but swaps in the crunchy sound.
		if(fgo.Instance.DeepFryed >= 1)
		{
			chewingEffect = ChewCrunshyEffect;
		}
		
		anim.CrossFadeQueued(chewingClip.name, 0.12f, QueueMode.CompleteOthers);
		
		SimplyAudio.Instance.PlayEffect(BiteEffect);

		SimplyAudio.Instance.StopEffectByPlayId(lastGapeingPlayID);
		
		if(chewingEffect != null)
		{
			lastChewingPlayId = SimplyAudio.Instance.PlayEffect(chewingEffect, 1, -1).PlayID;
		}

		
		FoodValue value = EvaluateFood(fgo.Instance, true);
		
		// Too many quick bites turn the rating into BURP, unless it is SALTY, PEPPERY, SOUR or
		// HOT.
		if(eatInRow >= BurpCount)
		{
			if(value != FoodValue.SALTY && value != FoodValue.PEPPERY && value != FoodValue.SOUR && value != FoodValue.HOT)
			value = FoodValue.BURP;
		}
		
		currentEatingColor = fgo.Instance.GetSliceColor();

		// The reaction starts when the chewing clip, less its fade, has run.
		StartCoroutine(ReactToFoodCO(value, chewingClip.length - 0.12f, false));
	}
	
	private int BurpCount = 2;
	private float BurpTimeingCountDelay = 1.5f;
	private int eatInRow = 0;
	private float openMouthTime;
	private float lastEatTime;
	
	private float lookAtFoodRandomlyTimer;
	private FoodGameObject lastLookAtFood;
	private int lastIgnorePlayID;
	private int lastReactPlayId;
	private int lastDrinkingPlayID;
	private int lastIdleSoundPlayID;
	private float closeMouthTimer;
	
	/// <summary>
	/// Queues the rating clip with QueueMode.CompleteOthers when force is set, otherwise with
	/// PlayNow. It waits delay, then enters REACTING, or BUSY for harsher ratings, which also
	/// blocks Eat and the reaction entry points. Each case either leaves the clip's remainder in
	/// delay for the final wait or waits it itself and sets delay to 0. A rating with no case, such
	/// as IGNORE, just queues idle and returns to IDLE.
	/// </summary>
	IEnumerator ReactToFoodCO(FoodValue value, float delay, bool force = false)
	{	
		switch(value)
		{
			case FoodValue.SUPER_LOVE:
				cec.Disable();
				anim.CrossFadeQueued(SuperLoveFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.REACTING;
				
				// Each case resets the stacked bite area, so the next bite starts fresh.
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(SuperLoveFoodEffect, 1, -1).PlayID;
				
				delay = SuperLoveFoodClip.length - 0.12f;
				break;
				
			case FoodValue.LOVE:
				cec.Disable();
				anim.CrossFadeQueued(LoveFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.REACTING;
				
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(LoveFoodEffect, 1, -1).PlayID;
				
				delay = LoveFoodClip.length - 0.12f;
				break;
				
			case FoodValue.LIKE:
				anim.CrossFadeQueued(LikeFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.REACTING;

				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(LikeFoodEffect, 1, -1).PlayID;
				
				delay = LikeFoodClip.length - 0.12f;
				break;
				
			case FoodValue.NEUTRAL:
				anim.CrossFadeQueued(NeutralFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.REACTING;
				
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(NeutralFoodEffect, 1, -1).PlayID;
				
				delay = NeutralFoodClip.length - 0.12f;
				break;
				
			case FoodValue.DISLIKE:
				cec.Disable();
				anim.CrossFadeQueued(DislikeFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.REACTING;
				
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(DislikeFoodEffect, 1, -1).PlayID;
				delay = DislikeFoodClip.length - 0.12f;
				break;

			case FoodValue.HATE:
				cec.Disable();
				AnimationClip HateFoodClip = HateFoodClip1;
				SAEffect HateFoodEffect = HateFoodEffect1;
				anim.CrossFadeQueued(HateFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);

				state = CharacterState.REACTING;
				
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(HateFoodEffect, 1, -1).PlayID;
				delay = HateFoodClip.length - 0.12f;
				break;
				
			case FoodValue.SALTY:
				anim.CrossFadeQueued(SaltyFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.REACTING;
				
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(SaltyFoodEffect, 1, -1).PlayID;
				delay = (SaltyFoodClip.length - 0.12f);
				break;
			
			case FoodValue.PEPPERY: 
				anim.CrossFadeQueued(PepperyFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				cec.Disable();
				
				state = CharacterState.BUSY;
				
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(PepperyFoodEffect, 1, -1).PlayID;
				// With force, 0.24 s is taken off the clip instead of 0.12 s.
				yield return new WaitForSeconds(PepperyFoodClip.length - (force ? 0.24f :0.12f)); 
				
				delay = (0); 
				break; 
			case FoodValue.HOT:
				anim.CrossFadeQueued(HotSauceFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				cec.Disable();
				
				state = CharacterState.BUSY; 
				 
				lastEatArea = 0;  
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(HotSauceFoodEffect, 1, -1).PlayID;
				
				yield return new WaitForSeconds(HotSauceFoodClip.length - (force ? 0.24f :0.12f));
				
				delay = (0);  
				break;
				
			case FoodValue.SOUR:
				anim.CrossFadeQueued(SourFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.REACTING; 
				 
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(SourFoodEffect, 1, -1).PlayID; 
				delay = SourFoodClip.length - 0.12f;
				break;  
			case FoodValue.WARM:
				anim.CrossFadeQueued(WarmFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.REACTING;
				
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(WarmFoodEffect, 1, -1).PlayID;
				// Waits the clip less 0.62 s: a 2 s clip gives 1.38 s before idle is queued.
				yield return new WaitForSeconds(WarmFoodClip.length - 0.12f - 0.5f);
				
				
				delay = 0;
				break;
			case FoodValue.BURP:
				anim.CrossFadeQueued(BurpFoodClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				cec.Disable();
				
				state = CharacterState.BUSY;
				
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(BurpReactionEffect, 1, -1).PlayID;
				
				
				yield return new WaitForSeconds(BurpFoodClip.length - 0.12f);
				delay = 0;
				break;
			case FoodValue.SPIT_OUT:
				cec.Disable();
				anim.CrossFadeQueued(SpitOutClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.BUSY;
				
				lastEatArea = 0;
				lastReactPlayId = SimplyAudio.Instance.PlayEffect(SpitOutEffect, 1, -1).PlayID;
				
				delay = SpitOutClip.length - 0.12f;
				break;
			case FoodValue.FAINT:
				anim.CrossFadeQueued(FaintClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				cec.Disable();
				
				state = CharacterState.BUSY;
				
				lastEatArea = 0;
				if(FaintEffect != null)
				{
					lastReactPlayId = SimplyAudio.Instance.PlayEffect(FaintEffect, 1, -1).PlayID;
				}
				
				
				yield return new WaitForSeconds(FaintClip.length - (force ? 0.24f :0.12f));
				delay = 0;
				break;
			case FoodValue.CONFUSED:
				cec.Disable();
				anim.CrossFadeQueued(ConfusedClip.name, 0.12f, force ? QueueMode.CompleteOthers : QueueMode.PlayNow);
				
				yield return new WaitForSeconds(delay);
				
				state = CharacterState.BUSY;
				
				lastEatArea = 0;
				if(ConfusedEffect != null)
				{
					lastReactPlayId = SimplyAudio.Instance.PlayEffect(ConfusedEffect, 1, -1).PlayID;
				}
				
				
				yield return new WaitForSeconds(ConfusedClip.length - (force ? 0.24f :0.12f));
				
				delay = 0;
				break;
		}
		
		
		anim.CrossFadeQueued(IdleClip.name, IdelCrossFadeTime, QueueMode.PlayNow);

		
		// For LOVE with a 1.12 s clip this waits (1.12 - 0.12) * 0.8 = 0.8 s. Cases that waited
		// themselves have delay 0 and end at once.
		yield return new WaitForSeconds(delay * 0.8f);
		
		// The eyes are turned back on whatever the case, undoing the Disable calls above.
		cec.Enable();
		
		state = CharacterState.IDLE;
		lastEatArea = 0;
	}
	
	FoodValue EvaluateFood(FoodInstance instance, bool useRawValues)
	{	
		// Over-spice takes priority. IGNORE from RootEvaluateOverSpice means no over-spice, and
		// only then is the score used.
		FoodValue value = instance.RootEvaluateOverSpice();
		
		if(value != FoodValue.IGNORE)
		{
			return value;
		}
		
		float score = instance.RootEvaluateFood(FoodEvaluation, useRawValues);
		
		return EvaluateScore(instance, score);
	}
	
	/// <summary>
	/// A null food means the liquid, whose spice count comes from LiquidState. At or above Love, a
	/// nonzero spice count of at most 3 gives SUPER_LOVE; for example 2 gives SUPER_LOVE, while 0
	/// or 4 gives LOVE.
	/// </summary>
	FoodValue EvaluateScore(FoodInstance food, float score)
	{
		if(score >= FoodEvaluation.Love)
		{
			if(food == null)
			{
				int spicesPassed = fc.LiquidState.GetSpicesPassedCount(FoodEvaluation);
				
				if(spicesPassed != 0)
				{
					if(spicesPassed <= 3)
					{
						return FoodValue.SUPER_LOVE;	
					}
				}
				
				return FoodValue.LOVE;
			}
			else
			{
				int spicesPassed = food.GetSpicesPassedCount(FoodEvaluation);
				
				if(spicesPassed != 0)
				{
					if(spicesPassed <= 3)
					{
						return FoodValue.SUPER_LOVE;
					}
				}	
				
				return FoodValue.LOVE;
			}
		}
		else if(score >= FoodEvaluation.Like)
		{
				return FoodValue.LIKE;
		}
		else if(score >= FoodEvaluation.Neutral)
		{
				return FoodValue.NEUTRAL;
		}
		else if(score >= FoodEvaluation.Dislike)
		{
				return FoodValue.DISLIKE;
		}
		else if(score >= FoodEvaluation.Hate)
		{
				return FoodValue.HATE;
		}
		
		return FoodValue.IGNORE;
	}
	
	/// <summary>
	/// The liquid's own over-spice is checked first, then each food's in order, and the first one
	/// found is returned. Otherwise the average score is scaled by the non-water share: scores 6
	/// and 4 with waterPercent 0.5 give 5 * 0.5 = 2.5.
	/// </summary>
	FoodValue EvaluateDrink()
	{	
		float score = 0;
		int count = 0;
		
		FoodValue value = fc.LiquidState.EvaluateOverSpice();
		
		if(value != FoodValue.IGNORE)
		{
			return value;
		}
		
		foreach (FoodInstance food in fc.liquidFood) 
		{
					value = food.RootEvaluateOverSpice();
					
					if(value != FoodValue.IGNORE)
					{
						return value;
					}
					
					score += food.RootEvaluateFood(FoodEvaluation, false);
					count++;
		}
		FoodValue v = FoodValue.NEUTRAL;
		
		// With no food in the liquid the rating stays NEUTRAL.
		if(count != 0)
		{
			v = EvaluateScore(null, (score / count) * (1-FoodController.Instance.LiquidState.waterPercent ));
		}
		
		// A drink is never rated IGNORE; that result becomes HATE.
		if(v == FoodValue.IGNORE)
		{
			v = FoodValue.HATE;
		}
		
		return v;
	}
	
	/// <summary>
	/// Fade time used every time the idle clip is queued back after another clip.
	/// </summary>
	public float IdelCrossFadeTime = 0.12f;
	
	
	//Particle System
	
	public void Particle_CharacterSneeze()
	{ 
		// Fires at the mouth, offset by -1 on z and turned from the head bone, tinted with the
		// eaten color. It also fires the camera sneeze at the origin.
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterSneeze, (cec.MouthCenter + new Vector3(0,0,-1)), cec.HeadBone.rotation* Quaternion.Euler(90, 0, 90), currentEatingColor);
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterCameraSneeze, Vector3.zero, Quaternion.identity, currentEatingColor);
	}
	
	public void Particle_CharacterChew(int BurstParticleSize)  
	{
		// The chew bursts use a -2 offset on z and the caller's burst size.
		Quaternion rotation = cec.HeadBone.rotation *Quaternion.Euler(90, 0, 90);
		Vector3 particlePos = cec.MouthCenter + new Vector3(0, 0, -2);
		
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterChew, particlePos, currentEatingColor, BurstParticleSize, rotation);
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterChewSaliva, particlePos, currentEatingColor, BurstParticleSize, rotation);
	}
	
	public void Particle_CharacterSpit()
	{
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterSpit1, cec.MouthCenter + new Vector3(0, 0, -1), cec.HeadBone.rotation*Quaternion.Euler(90, 0, 90), currentEatingColor);
	}
	
	public void Particle_CharacterSpit2()
	{
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterSpit2, cec.MouthCenter + new Vector3(0, 0, -1), cec.HeadBone.rotation*Quaternion.Euler(90, 0, 90), currentEatingColor);
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterCameraSneeze, Vector3.zero, Quaternion.identity, currentEatingColor);
	}

	public void Particle_CharacterHotFood()
	{
		// The heat, thirst, spice, sour and sweat bursts use white instead of the eaten color.
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterHotFoodSmoke, cec.MouthCenter + new Vector3(0, 0, -1), cec.HeadBone.rotation*Quaternion.Euler(90, 0, 90), Color.white);
	}
	
	public void Particle_CharacterThirsty()
	{
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterThirsty, cec.MouthCenter + new Vector3(0, 0, -1), cec.HeadBone.rotation*Quaternion.Euler(90, 0, 90), Color.white);
	}
	
	public void Particle_CharacterHotSpicy()
	{
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterHotSpicy, cec.MouthCenter + new Vector3(0, 0, -1), cec.HeadBone.rotation*Quaternion.Euler(90, 0, 90), Color.white);
	}
	
	public void Particle_CharacterSour()
	{
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterSour, cec.MouthCenter + new Vector3(0, 0, -1), cec.HeadBone.rotation*Quaternion.Euler(90, 0, 90), Color.white);
	}
	
	public void Particle_CharacterSweat()
	{
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterSweat, cec.MouthCenter + new Vector3(0, 0, -1), cec.HeadBone.rotation*Quaternion.Euler(90, 0, 90), Color.white);
	}
	
	public void Particle_CharacterBurp()
	{
		// The burp burst sits further out than the others, at -3 on z.
		ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CharacterBurp, cec.MouthCenter + new Vector3(0, 0, -3), cec.HeadBone.rotation*Quaternion.Euler(90, 0, 90), currentEatingColor); 
	}                                                                                    
}
