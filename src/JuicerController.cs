/*
 * Runs the juicer tool. A single touch on the button, accepted only while the tray is closed,
 * either plays a short empty blend or starts the fill-and-mix sequence for the food that
 * FoodController reports as active. Each Update measures the topmost world point of that food, and
 * the state set by the coroutines decides whether Update shakes the machine, sinks the Box2D
 * ground collider and streams the food out as liquid. PrepareForMixing rocks the side colliders
 * until the pile fits under FullLimit, CloseLid then switches to Mixing, and OnMixFinished resets
 * colliders, lid, button and locks. Spawn callbacks from FoodController size, place and cull newly
 * added pieces.
 */
using NativeBox2D;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JuicerController : SingleBehaviour<JuicerController>
{
    public Transform LidGroup;
    /// <summary>
    /// Min and Max are the corners of the box that spawned food is scaled to fit and whose x range
    /// it must stay inside.
    /// </summary>
    public Transform Min;
    public Transform Max;
    public Transform FoodSpawnerTransform;
    public Transform BottomColliderTransform;
    public Transform JuiceColliderTransform;
    /// <summary>
    /// Mixing ends once the top of the food falls below this height; PrepareForMixing lowers it
    /// along with the ground and OnMixFinished restores it.
    /// </summary>
    public Transform MixLimit;
    /// <summary>
    /// The pile's top must be under this height before the lid can close.
    /// </summary>
    public Transform FullLimit;
    /// <summary>
    /// Only a marker, moved each Update to the measured top of the food.
    /// </summary>
    public Transform HighestY;
    public Transform JuiceMachineShakePart;
    public Transform JuiceMachineTopShakePart;
    public Transform ButtonTransform;

    public Collider ButtonCollider;
    /// <summary>
    /// While the tray is open, touches on this collider are consumed so they do not reach food
    /// beneath it.
    /// </summary>
    public Collider BlockFoodCollider;
    public Animation LidAnimator;

    public ParticleSystem PuffPS;

    [HideInInspector]
    public State state;


    /// <summary>
    /// Local z targets for the button; Update eases the button toward buttonTargetZ.
    /// </summary>
    private const float BUTTON_START_Z = 0f;
    private const float BUTTON_PUSHED_Z = -0.9f;

    private Quaternion targetShakeRotation = Quaternion.identity;
    private Quaternion targetTopShakeRotation = Quaternion.identity;
    private Quaternion originalTopRotation;
    private float startTime;
    /// <summary>
    /// scale, foodWidth and foodHeight are written by ComputeFoodSpawnScale and then read by
    /// ComputeSpawnPosition for the same piece.
    /// </summary>
    private float scale;
    private float foodWidth = 0f;
    private float foodHeight = 0f;

    /// <summary>
    /// The one touch being tracked; while it is set, new presses are ignored until it is released.
    /// </summary>
    private STTouch touch;

    /// <summary>
    /// Native Box2D handle of the bottom collider, set by GetGroundIntPtr a frame after Start;
    /// Update drives its velocity every frame.
    /// </summary>
    private IntPtr groundIntPtr;
    private float originalGroundAngle;
    private Vector2 originalGroundPosition;
    /// <summary>
    /// Top world y of all active food, recomputed each Update; it is float.MinValue when there is
    /// none.
    /// </summary>
    private float highestY;

    /// <summary>
    /// Side collider bodies with their starting angles and positions, indexed alike and restored
    /// after each shake and mix.
    /// </summary>
    private B2DBody[] juicerCollidersB2DBodies;
    private float[] originalJuiceColliderAngle;
    private Vector2[] originalJuiceColliderPosition;
    private Vector3 originalMixLimitPosition;
    private Quaternion originalJuiceMachineRotation;

    private bool playBlendFoodLoop = false;
    private SASource blendFoodSource = null;

    private const string LID_OPEN_ANIMATION = "LidOpenAnimation";
    private const string LID_CLOSE_ANIMATION = "LidCloseAnimation";
    /// <summary>
    /// While set, OnTouch ignores all input; EmptyMix and OnMixFinished clear it.
    /// </summary>
    private bool touchLocked = false;

    /// <summary>
    /// Velocity given to the ground collider each frame; it stays zero unless the state is Mixing.
    /// </summary>
    private Vector2 fallSpeed;
    /// <summary>
    /// Snapshot of active food taken in Update and reused by the coroutines and OnMixFinished.
    /// </summary>
    private List<FoodInstance> toolFood;

    /// <summary>
    /// Shared time gate for both shake calls; see ShakeTransform.
    /// </summary>
    private float lastShakeTime = 0f;

    public float ShakeFrequency = 0.02f;
    public float ShakeRotationAmount = 1.5f;

    private float buttonTargetZ = BUTTON_START_Z;

    /// <summary>
    /// The piece whose top defines highestY.
    /// </summary>
    private FoodInstance highestFoodInstance = null;
    public float StartMixingDelay = 0f;
    /// <summary>
    /// Offset added to each side collider's original angle for one swing; it grows and flips sign
    /// after every swing.
    /// </summary>
    private float colliderRotationValue = 0.1f;

    //FOR MONITORING FOOD ADDED TO JUICER
    private float timeSinceLastSpawn = 5f;
    private int lastSpawnedOriginFoodId;

    //THIS PREVENTS FOOD SPAWNED FROM THE SAME FRUIT
    //FROM BEING REMOVED IN THE SAME JUICE LOAD
    private int lastSpawnedFoodOriginId;

    /// <summary>
    /// Angle each side collider starts its next swing from in PrepareForMixing.
    /// </summary>
    private float[] lerpFromAngle;

    private void Start()
    {
        // startTime opens a 0.5 s start-up window in which spawns are stacked and overlaps culled
        // instead of being rate-limited.
        startTime = Time.time;

        //START WITH THE LID OPENED
        var lidState = LidAnimator[LID_OPEN_ANIMATION];
        // Jumping to the clip's end shows the lid already open instead of animating it.
        lidState.time = lidState.length;
        LidAnimator.Play(LID_OPEN_ANIMATION);

        //INITIALIZE BUTTON POSITION ON THE START POSITION
        buttonTargetZ = BUTTON_START_Z;

        //REGISTER TOUCH DELEGATE
        SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.TOOL);

        //GET A REFERENCE TO THE FOOD CONTROLLER
        var foodController = FoodController.Instance;

        //REGISTER DELEGATES
        foodController.OnComputeFoodSpawnScale += ComputeFoodSpawnScale;
        foodController.OnComputeFoodSpawnPosition += ComputeSpawnPosition;
        foodController.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;

        // Until this coroutine finishes, groundIntPtr and the side collider arrays are unset.
        StartCoroutine(GetGroundIntPtr());

        // Rest pose of the mix limit and both shaking parts, returned to when idle or finished.
        originalMixLimitPosition = MixLimit.position;

        originalJuiceMachineRotation = JuiceMachineShakePart.localRotation;
        originalTopRotation = JuiceMachineTopShakePart.localRotation;
    }

    private IEnumerator GetGroundIntPtr()
    {
        // Waits until the end of the first frame before reading the B2DBody handles.
        yield return new WaitForEndOfFrame();

        groundIntPtr = BottomColliderTransform.GetComponent<B2DBody>().body;

        originalGroundAngle = B2D.GetAngle(groundIntPtr);
        B2D.GetPosition(groundIntPtr, out originalGroundPosition);

        // Every B2DBody on the juice collider object is tracked, and the two arrays below follow
        // the same order.
        juicerCollidersB2DBodies = JuiceColliderTransform.GetComponents<B2DBody>();

        originalJuiceColliderAngle = new float[juicerCollidersB2DBodies.Length];
        originalJuiceColliderPosition = new Vector2[juicerCollidersB2DBodies.Length];

        for (int i = 0; i < juicerCollidersB2DBodies.Length; i++)
        {
            originalJuiceColliderAngle[i] = B2D.GetAngle(juicerCollidersB2DBodies[i].body);
            B2D.GetPosition(juicerCollidersB2DBodies[i].body, out originalJuiceColliderPosition[i]);
        }
    }

    private void OnDestroy()
    {
        // Each singleton is checked before unregistering, since either may already be gone during
        // teardown.
        if (SimplyTouch.Instance != null)
        {
            SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
        }

        //GET A REFERENCE TO THE FOOD CONTROLLER
        var foodController = FoodController.Instance;

        if (foodController != null)
        {
            //REMOVE DELEGATES
            foodController.OnComputeFoodSpawnScale -= ComputeFoodSpawnScale;
            foodController.OnComputeFoodSpawnPosition -= ComputeSpawnPosition;
            foodController.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
        }
    }

    private void OnTouch(List<STTouch> touches)
    {
        if (touchLocked) return;

        // A new touch is looked for only when none is held; the button filter is tried first, then
        // the body blocker.
        if (touch == null)
        {
            touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, ButtonTouchFilter);
            if (touch != null)
            {
                touch.Used = true;

                //IF THERE'S SOMETHING IN THE JUICER SO WHE HAVE TO WAIT UNTIL IT MIXES
                if (FoodController.Instance.GetActiveFood().Count > 0)
                {
                    //PLAY START MIX JUICE SOUND EFECT
                    SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.JuicerButton);

                    //JUST PRESSED THE BUTTON ON ROOT SO WE NEED TO LOCK
                    //INTERECTIONS UNTIL THE JUICE IS MIXED AND SERVED
                    touchLocked = true;
                    // Clearing the touch at once means this press's release is never seen;
                    // touchLocked covers the rest of the sequence.
                    touch = null;

                    //FORCE THE RELEASE OF ALL FOOD
                    //BECAUSE WHEN THE LID CLOSES
                    //THEY COULD BE COLLIDING 
                    //WITH THE JUICE MACHINE
                    FoodController.Instance.ReleaseAllActiveFood();

                    ToolRootController.Instance.AllowFoodDrag = false;

                    //MOVE THE BUTTON TO THE PUSHED POSITION
                    buttonTargetZ = BUTTON_PUSHED_Z;

                    //CHECK IF THE JUICE WILL FIT IN THE CUP
                    if (highestY < FullLimit.position.y)
                    {
                        // Started by name so OnFoodGameObjectSpawned can stop it by the same name;
                        // PrepareForMixing below is started the same way.
                        StartCoroutine("CloseLid");
                    }
                    else
                    {
                        StartCoroutine("PrepareForMixing");
                    }
                }
                else
                {
                    //PLAY EMPTY BUTTON PRESS SOUND
                    SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.JuicerButton);

                    //SIMULATE EMPTY MIXING FOR
                    //JUST THE TIME OF THE ANIMATIONS
                    //AND LOCK INTERACTIONS UNTIL ITS DONE
                    touchLocked = true;
                    touch = null;

                    // EmptyMixing makes Update shake the machine and play the empty blend loop
                    // until EmptyMix resets the state.
                    state = State.EmptyMixing;

                    // The puff fires at 0.6 s, after EmptyMix has already returned the state to
                    // Default at 0.5 s.
                    StartCoroutine(WaitAndExecute(0.6f, () =>
                    {
                        //PLAY THE PS WITH THE PUFF EFFECT
                        PuffPS.Play();

                        //PLAY PUFF SOUND SFX
                        SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.PuffEffect);
                    }));

                    //MOVE THE BUTTON TO THE PUSHED POSITION
                    buttonTargetZ = BUTTON_PUSHED_Z;

                    StartCoroutine(EmptyMix());
                }
            }
            else
            {
                //PRESSED THE JUICER BODY, BLOCK INTERACTION TO PREVENT FOOD BEING PICKED
                touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, BlockerTouchFilter);

                if (touch != null)
                {
                    touch.Used = true;
                }
            }
        }
        else if (touch.State == STTouchState.Release)
        {
            touch = null;
        }
    }

    private bool BlockerTouchFilter(STTouch stTouch)
    {
        // The blocker applies only while the tray is open, the opposite of ButtonTouchFilter, so a
        // press matches at most one of the two.
        if (TrayController.Instance.IsClosed)
            return false;

        RaycastHit hit;
        return (BlockFoodCollider.Raycast(stTouch.ToRay(), out hit, 1000f));
    }

    /// <summary>
    /// Runs action once after time seconds of scaled time.
    /// </summary>
    private IEnumerator WaitAndExecute(float time, Action action)
    {
        yield return new WaitForSeconds(time);

        action();
    }

    private IEnumerator CloseLid()
    {
        // Update's switch has no ClosingLid case, so the shake targets are left unchanged and
        // fallSpeed stays zero while the lid shuts.
        state = State.ClosingLid;


        //PLAY CLOSE JUICE LID SOUND EFECT
        SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.JuicerCloseLid);

        LidAnimator.CrossFade(LID_CLOSE_ANIMATION);
        // Waits the clip's full length, then StartMixingDelay, before Update begins mixing.
        yield return new WaitForSeconds(LidAnimator[LID_CLOSE_ANIMATION].length);

        //GIVE IT A LITTLE BIT TO WAIT UNTIL IT STARTS MIXING
        yield return new WaitForSeconds(StartMixingDelay);

        // Restarting mixingTime makes Update's 6 s limit count from this point.
        mixingTime = 0f;
        state = State.Mixing;
    }

    private IEnumerator EmptyMix()
    {
        // After 0.5 s the button returns and input unlocks.
        yield return new WaitForSeconds(0.5f);

        state = State.Default;

        buttonTargetZ = BUTTON_START_Z;

        touchLocked = false;
    }
    /// <summary>
    /// Limit on preparingTime after which shaking is abandoned and the remaining food absorbed.
    /// </summary>
    public float FailSafeTime;
    private IEnumerator PrepareForMixing()
    {
        //GIVE THE OBJECTS DROPPED INSIDE OF THE JUICER SOME TIME TO SETTLE
        if (highestY > FullLimit.position.y + 3)
            yield return new WaitForSeconds(0.75f);

        // PreMixing leaves Update's switch idle, so only this coroutine moves the colliders.
        state = State.PreMixing;

        // Releases any drags still held on the pieces.
        foreach (var foodInstance in FoodController.Instance.GetActiveFood())
        {
            foodInstance.Object.drag.ReleaseTouch();
        }

        // How far the pile's top sits above FullLimit, kept between 0 and 50.
        float overShooting = highestY - FullLimit.position.y;
        overShooting = Mathf.Clamp(overShooting, 0f, 50f);

        //MOVE BOTTOM COLLIDER
        Vector2 newPos = originalGroundPosition;
        // The ground drops by the overshoot plus one extra unit when there is any: a top 2.5 above
        // FullLimit moves the ground down 3.5 and the mix limit down 2.5.
        newPos.y -= overShooting + (overShooting == 0 ? 0 : 1);
        B2D.SetTransform(groundIntPtr, newPos, originalGroundAngle);

        //MOVE MIX LIMIT POINT
        newPos = originalMixLimitPosition;
        newPos.y -= overShooting;
        MixLimit.transform.position = newPos;

        //STORE CURRENT ROTATION TO LERP BETWEEN FROM AND TARGET
        lerpFromAngle = new float[originalJuiceColliderAngle.Length];
        float[] targetAngle = new float[originalJuiceColliderAngle.Length];
        for (int i = 0; i < originalJuiceColliderAngle.Length; i++)
        {
            lerpFromAngle[i] = (originalJuiceColliderAngle[i]);
            targetAngle[i] = 0;
        }

        //SHAKE THE JUICER WHILE THERE ARE STILL ITEMS TO TAKE
        preparingTime = 0f;
        // Each pass swings every side collider once; Update refreshes highestY between frames, so
        // the loop ends as soon as the pile fits.
        while (highestY > FullLimit.position.y)
        {
            float currentLerpValue = 0;
            while (currentLerpValue < 1f)
            {
                // Lerp progress rises at 3.33 per second, so a swing lasts about 0.3 s.
                currentLerpValue += 3.3333333f * Time.deltaTime;

                //MOVE COLLIDERS
                for (int i = 0; i < originalJuiceColliderAngle.Length; i++)
                {
                    // Lerps from where the last swing ended to the original angle plus the current
                    // offset; the position stays at the original.
                    targetAngle[i] = Mathf.Lerp(lerpFromAngle[i], (originalJuiceColliderAngle[i] + colliderRotationValue), currentLerpValue);
                    B2D.SetTransform(juicerCollidersB2DBodies[i].body, originalJuiceColliderPosition[i], targetAngle[i]);
                }

                yield return null;
            }

            //PLACE LATEST VALUE
            for (int i = 0; i < originalJuiceColliderAngle.Length; i++)
            {
                lerpFromAngle[i] = targetAngle[i];
            }

            //INVERT TOLERANCE VALUE
            colliderRotationValue *= 1.005f;
            colliderRotationValue = -colliderRotationValue;

            // preparingTime gains one frame's delta per completed swing, and that sum is what
            // FailSafeTime is compared against.
            preparingTime += Time.deltaTime;

            if (preparingTime > FailSafeTime)
            {
                //FORCE EXIT
                for (int i = toolFood.Count - 1; i >= 0; i--)
                {
                    // Absorbs the snapshot from the last Update, then leaves the loop with
                    // preparingTime over the limit.
                    TrayController.Instance.AbsorbFood(toolFood[i].Object);
                }
                break;
            }

            yield return null;
        }

        //KEEP THE COLLIDERS IN THE SAME POSITION
        for (int i = 0; i < originalJuiceColliderAngle.Length; i++)
        {
            //MOVE COLLIDER
            B2D.SetTransform(juicerCollidersB2DBodies[i].body, originalJuiceColliderPosition[i], originalJuiceColliderAngle[i]);
        }

        // The fail-safe path finishes without animating the lid, which has not been closed yet;
        // otherwise closing the lid leads into mixing.
        if (preparingTime > FailSafeTime)
        {
            OnMixFinished(null, false);
        }
        else
        {
            StartCoroutine("CloseLid");
        }
    }

    private bool ButtonTouchFilter(STTouch stTouch)
    {
        // Button presses count only while the tray is closed.
        if (!TrayController.Instance.IsClosed)
            return false;

        RaycastHit hit;
        return (ButtonCollider.Raycast(stTouch.ToRay(), out hit, 1000f));
    }

    private void OnFoodGameObjectSpawned(FoodGameObject fgo)
    {
        // After the start-up window, a spawn less than 0.1 s after the last accepted one is
        // absorbed, unless it shares the previous spawn's origin id.
        if (Time.time - startTime > 0.5f)
        {
            if (timeSinceLastSpawn < 0.1f && lastSpawnedFoodOriginId != fgo.Instance.OriginInstanceID)
            {
                // The piece is absorbed at the end of the frame, and the rest of this handler is
                // skipped.
                StartCoroutine(AbsorbFoodDelayed(fgo));
                return;
            }
            else
            {
                timeSinceLastSpawn = 0f;
            }
        }

        SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.FoodInJuicer);

        // Food arriving mid-sequence cancels it: both coroutines are stopped by name and the mix
        // finishes, sparing the new piece and reopening the lid at four times speed.
        if (state != State.Default)
        {
            StopCoroutine("PrepareForMixing");
            StopCoroutine("CloseLid");

            OnMixFinished(fgo, true);
        }

        bool absorbed = false;

        //CHECK IF THE NEW PIECE IS SPAWN OVER ANOTHER ONE
        //UPON START UP
        if (Time.time - startTime < 0.5f)
        {
            // Pieces are collected first and absorbed after the scan; every other live piece that
            // overlaps the new one is removed.
            List<FoodGameObject> foodToRemove = new List<FoodGameObject>();

            FoodController foodController = FoodController.Instance;
            for (int i = foodController.activeFood.Count - 1; i >= 0; i--)
            {
                FoodInstance fi = foodController.activeFood[i];

                // Skips destroyed entries, the new piece itself and pieces already being
                // destroyed.
                if (fi.Object == null || fi.Object == fgo)
                    continue;

                if (fi.Object.destroying)
                {
                    continue;
                }

                if (foodController.CheckFoodOverlap(fi.Object, fgo))
                {
                    foodToRemove.Add(fi.Object);
                }
            }

            foreach (FoodGameObject fgoToRemove in foodToRemove)
            {
                TrayController.Instance.AbsorbFood(fgoToRemove);
            }
        }
        //CHECK IF FOOD PIECE INSIDE OF JUICER BEFORE FULL BEFORE ITS ADDED
        else
        {
            FoodController foodController = FoodController.Instance;
            for (int i = foodController.activeFood.Count - 1; i >= 0; i--)
            {
                FoodInstance fi = foodController.activeFood[i];

                if (fi.Object == null || fi.Object == fgo)
                    continue;

                if (fi.Object.destroying)
                {
                    continue;
                }

                // Only the first overlapping piece, scanning from the end of the list, is
                // absorbed.
                if (foodController.CheckFoodOverlap(fi.Object, fgo))
                {
                    //REMOVE THE FOOD INSIDE THE JUICER
                    TrayController.Instance.AbsorbFood(fi.Object);

                    absorbed = true;

                    break;
                }
            }
        }

        //IF THE FOOD WAS NOT ABSORBED WE CAN CHECK IF
        //IT WILL GO OVER THE FULL LIMIT
        if (!absorbed)
        {
            //HACK FOR ISSUE PCJUICE-35
            if (FullLimit.position.y < highestY && lastSpawnedFoodOriginId != fgo.Instance.OriginInstanceID)
            {
                StartCoroutine(DoubleCheckFullLimit(fgo, highestFoodInstance));
            } 
        }

        // Recorded for every spawn that reaches this point, including those during start-up.
        lastSpawnedFoodOriginId = fgo.Instance.OriginInstanceID;
    }

    private IEnumerator DoubleCheckFullLimit(FoodGameObject fgo, FoodInstance highestFoodInstance)
    {
        // If the highest piece is gone after the wait, the new piece is absorbed instead;
        // otherwise the highest piece is absorbed only if its top is still over FullLimit.
        yield return new WaitForSeconds(0.3f);

        //JUICED THE CARROT
        if (highestFoodInstance.Object == null)
        {
            TrayController.Instance.AbsorbFood(fgo);
            yield break;
        }

        Vector3 highestPoint = GetHighestPoint(highestFoodInstance);
        if (FullLimit.position.y < highestPoint.y)
        {
            TrayController.Instance.AbsorbFood(highestFoodInstance.Object);
        }
    }

    /// <summary>
    /// Plays the named lid clip after time seconds.
    /// </summary>
    private IEnumerator WaitAndAnimate(float time, string animation)
    {
        yield return new WaitForSeconds(time);

        LidAnimator.Play(animation);
    }

    /// <summary>
    /// Waits until the end of the frame before absorbing.
    /// </summary>
    private IEnumerator AbsorbFoodDelayed(FoodGameObject fgo)
    {
        yield return new WaitForEndOfFrame();
        TrayController.Instance.AbsorbFood(fgo);
    }

    private float ComputeFoodSpawnScale(FoodInstance foodInstance)
    {
        // Box size comes from the Min and Max corners; ScaleFoodForSquareArea receives the food's
        // size by ref and returns the scale.
        float squareHeight = Max.transform.position.y - Min.transform.position.y;
        float squareWidth = Max.transform.position.x - Min.transform.position.x;

        foodHeight = foodInstance.rootAABBSize.y;
        foodWidth = foodInstance.rootAABBSize.x;

        scale = foodInstance.ScaleFoodForSquareArea(ref foodHeight, ref foodWidth, squareHeight, squareWidth, startTime);

        //HARDCODING TO FIX PCJUICE-34
        if(foodInstance.OriginBlueprint.Type == FoodType.WATERMELON)
        {
            // Watermelon pieces get a fixed 0.95 scale regardless of the computed one.
            scale = 0.95f;
        }

        // The result is also kept in scale for ComputeSpawnPosition.
        return scale;
    }

    private Vector3 ComputeSpawnPosition(FoodGameObject fgo)
    {
        // Starts at the spawner; x is replaced only when the scaled food would cross Min or Max.
        var spawnPos = FoodSpawnerTransform.position;
        var foodCenter = fgo.trans.position + fgo.GetCenter();

        //CENTER THE FOOD ON THE SPAWNER X (IF NEEDED)
        float w = foodWidth * scale;

        // x becomes the box midpoint corrected by the pivot-to-centre gap: with Min -2, Max 2,
        // pivot x 1 and centre x 1.5, spawnPos.x is -0.5, so the centre lands on 0.
        if ((foodCenter.x - w / 2f) < Min.transform.position.x)
        {
            spawnPos.x = (Max.transform.position.x + Min.transform.position.x) / 2f;
            spawnPos.x += fgo.trans.position.x - foodCenter.x;
        }

        if ((foodCenter.x + w / 2f) > Max.transform.position.x)
        {
            spawnPos.x = (Max.transform.position.x + Min.transform.position.x) / 2f;
            spawnPos.x += fgo.trans.position.x - foodCenter.x;
        }

        //OFFSET THE SPAWING IF THIS IS THE STARTUP HACK
        if (Time.time - startTime < 0.5f && foodPieceIndex < 8)
        {
            // During start-up the first eight pieces are lifted 1, 2 and so on up to 8 units,
            // stacking them above the spawner.
            foodPieceIndex++;
            spawnPos.y += foodPieceIndex;
        }

        return spawnPos;
    }

    public float SmallStreamArea = 5f;
    private int foodPieceIndex;
    /// <summary>
    /// mixingTime caps Mixing at 6 s; preparingTime feeds the PrepareForMixing fail-safe.
    /// </summary>
    private float mixingTime;
    private float preparingTime;

    private void Update()
    {
        // Feeds the 0.1 s spawn check in OnFoodGameObjectSpawned.
        timeSinceLastSpawn += Time.deltaTime;

        var buttonPosition = ButtonTransform.localPosition;

        //INITIALIZE FALL SPEED
        fallSpeed = Vector2.zero;

        //CHECK IF STUFF IS DROPPING
        highestY = float.MinValue;
        highestFoodInstance = null;
        // Refreshed every frame; the coroutines and OnMixFinished read this snapshot.
        toolFood = FoodController.Instance.GetActiveFood();

        foreach (var foodInstance in toolFood)
        {
            //HACK WHEN HOLDING THE JUICER LIKE AN IDIOT
            if (foodInstance.Object == null)
                continue;

            // Ties go to the later piece, because only a strictly lower top is skipped.
            Vector3 highestPoint = GetHighestPoint(foodInstance);
            float foodInstanceY = highestPoint.y;
            if (foodInstanceY < highestY)
                continue;

            highestY = foodInstanceY;
            highestFoodInstance = foodInstance;
        }

        // Draws only in the editor's views.
        Debug.DrawRay(Vector3.up * highestY, Vector3.right * 30, Color.red);

        switch (state)
        {
            // PreMixing is driven by its coroutine; here fallSpeed stays zero and the targets are
            // untouched.
            case State.PreMixing:
                break;

            case State.Mixing:
                playBlendFoodLoop = true;

                // The mixed food pours out as juice of its pieces' mean liquid colour and becomes
                // the glass's liquid food.
                Color juiceColor = Color.clear;
                int juicePieces = 0;
                float juiceArea = 0f;
                foreach (var foodInstance in toolFood)
                {
                    foodInstance.GetLiquidColor(ref juiceColor, ref juicePieces, null);
                    juiceArea += foodInstance.HullArea;
                    FoodController.Instance.MoveToLiquidFood(foodInstance);
                }
                // No stream when no piece contributed colour, which also avoids dividing by zero.
                if (juicePieces > 0)
                    LiquidStream.Instance.StreamFood(juiceColor / juicePieces, juiceArea);

                // The ground sinks at a random speed each frame: a 30% chance of 0.1 to 0.5
                // downward, otherwise 1 to 3.
                fallSpeed = (UnityEngine.Random.Range(0f, 10f) < 3) ? new Vector2(0, -UnityEngine.Random.Range(0.1f, 0.5f)) : new Vector2(0, -UnityEngine.Random.Range(1f, 3f));
                // Body first, top second: only the second call moves lastShakeTime forward, so
                // both parts pick new targets on the same frames, every ShakeFrequency seconds.
                ShakeTransform(originalJuiceMachineRotation, ref targetShakeRotation);
                ShakeTransform(originalTopRotation, ref targetTopShakeRotation, true);

                if (highestFoodInstance != null)
                {
                    Vector3 highestPoint = GetHighestPoint(highestFoodInstance);
                    float foodInstanceY = highestPoint.y;

                    // Done once the top falls under MixLimit; within 1 unit of it, the liquid
                    // rotation stops early.
                    if (foodInstanceY < MixLimit.position.y)
                    {
                        OnMixFinished();
                    }
                    else if (Mathf.Abs(foodInstanceY - MixLimit.position.y) < 1)
                    {
                        LiquidStream.Instance.StopRotation();
                    }

                    //BREAK INFINTE LOOPING BUGS
                    mixingTime += Time.deltaTime;
                    // After 6 s of Mixing, whatever is left is absorbed and the mix finished.
                    if (mixingTime > 6f)
                    {
                        //FORCE EXIT
                        for (int i = toolFood.Count - 1; i >= 0; i--)
                        {
                            TrayController.Instance.AbsorbFood(toolFood[i].Object);
                        }

                        OnMixFinished();
                        break;
                    }
                }
                else
                {
                    // No food is left above the limit, so the mix is done.
                    OnMixFinished();
                }
                break;

            case State.EmptyMixing:

                playBlendFoodLoop = true;

                ShakeTransform(originalJuiceMachineRotation, ref targetShakeRotation);
                ShakeTransform(originalTopRotation, ref targetTopShakeRotation, true);
                break;

            case State.Default:
                // Idle: the shake targets return to the rest rotations, and the lerp below eases
                // the parts there.
                playBlendFoodLoop = false;
                targetShakeRotation = originalJuiceMachineRotation;
                targetTopShakeRotation = originalTopRotation;
                break;
        }

        //INTERPOLATE BETWEEN POSITIONS
        JuiceMachineShakePart.transform.localRotation = Quaternion.Lerp(JuiceMachineShakePart.transform.localRotation, targetShakeRotation, Time.deltaTime * 15);
        JuiceMachineTopShakePart.transform.localRotation = Quaternion.Lerp(JuiceMachineTopShakePart.transform.localRotation, targetTopShakeRotation, Time.deltaTime * 15);

        //UPDATE PUSHING LOGIC FOR THE BUTTON
        buttonPosition.z = Mathf.Lerp(buttonPosition.z, buttonTargetZ, Time.deltaTime * 30);

        //APPLY CHANGES TO THE TRANSFORM
        ButtonTransform.localPosition = buttonPosition;

        //APPLY DROP SPEED TO GROUND COLLIDER
        B2D.SetLinearVelocity(groundIntPtr, fallSpeed);

        //PLAY START MIX JUICE SOUND EFECT
        if (playBlendFoodLoop)
        {
            // The empty loop plays for EmptyMixing and the food loop otherwise; the previous
            // source is passed back in and the result kept.
            blendFoodSource = SimplyAudio.Instance.PlayLoop(state == State.EmptyMixing ? GameAudioHub.Instance.BlendingEmptyLoop : GameAudioHub.Instance.BlendingFoodLoop, blendFoodSource);
        }

        //HIGHEST Y UPDATE
        Vector3 highestYPos = HighestY.transform.position;
        highestYPos.y = highestY;
        HighestY.transform.position = highestYPos;
    }

    private float GetShakeRange()
    {
        // Uniform within plus or minus ShakeRotationAmount degrees, the unit Quaternion.Euler
        // takes.
        return UnityEngine.Random.Range(-ShakeRotationAmount, ShakeRotationAmount);
    }

    private void OnMixFinished(FoodGameObject fgo = null, bool animate = true)
    {
        // The lid reopens at normal speed when the mix ended by itself and at four times speed
        // when a new piece interrupted it.
        var openState = LidAnimator[LID_OPEN_ANIMATION];
        openState.speed = (fgo == null) ? 1 : 4;

        if (animate)
        {
            //OPEN LID
            LidAnimator.CrossFade(LID_OPEN_ANIMATION);
        }

        state = State.Default;
        touchLocked = false;
        playBlendFoodLoop = false;

        ToolRootController.Instance.AllowFoodDrag = true;

        MixLimit.position = originalMixLimitPosition;

        //REMOVE ALL TOOL FOOD INSIDE JUICER
        for (int i = toolFood.Count - 1; i >= 0; i--)
        {
            // Every piece in the last Update's snapshot is destroyed except the interrupting
            // piece, if any.
            if (toolFood[i].Object != fgo)
            {
                FoodController.Instance.DestroyFoodGameObject(toolFood[i].Object);
            }
        }

        //RESET XZ BOX2D BOTTOM COLLIDER VALUE
        B2D.SetTransform(groundIntPtr, originalGroundPosition, originalGroundAngle);
        for (int i = 0; i < originalJuiceColliderAngle.Length; i++)
        {
            B2D.SetTransform(juicerCollidersB2DBodies[i].body, originalJuiceColliderPosition[i], originalJuiceColliderAngle[i]);
        }

        //RESET BOX2D DROP SPEED VALUE
        fallSpeed = Vector2.zero;

        //STOP LIQ ROTATION ANIMATION
        LiquidStream.Instance.StopRotation();

        //MOVE THE BUTTON BACK TO THE START POSITION
        buttonTargetZ = BUTTON_START_Z;
    }

    private void ShakeTransform(Quaternion originalRotation, ref Quaternion targetShakeRotation, bool calculateShakeTime = false)
    {
        // Until lastShakeTime passes, the target stays as it is.
        if (Time.time < lastShakeTime) return;

        // The new target is a random turn on all three axes applied to the rest rotation, not the
        // current one, so the shake stays bounded around rest.
        targetShakeRotation = originalRotation * Quaternion.Euler(GetShakeRange(), GetShakeRange(), GetShakeRange());

        if (calculateShakeTime)
            lastShakeTime = Time.time + ShakeFrequency;
    }

    /// <summary>
    /// Returns the object's world centre with y replaced by the highest of the four transformed
    /// bounding-box corners.
    /// </summary>
    private static Vector3 GetHighestPoint(FoodInstance foodInstance)
    {
        //COMPUTE THE HIGHEST POINT IN THE FOOD BOUNDS
        var foodBounds = foodInstance.rootAABB;
        var foodMin = foodBounds.min;
        var foodMax = foodBounds.max;

        var topL = new Vector3(foodMin.x, foodMax.y);
        var topR = new Vector3(foodMax.x, foodMax.y);
        var bottomL = new Vector3(foodMin.x, foodMin.y);
        var bottomR = new Vector3(foodMax.x, foodMin.y);

        topL = ConvertToWorldSpace(foodInstance, topL);
        topR = ConvertToWorldSpace(foodInstance, topR);
        bottomL = ConvertToWorldSpace(foodInstance, bottomL);
        bottomR = ConvertToWorldSpace(foodInstance, bottomR);

        // The largest of the four corner heights is the top of the rotated box.
        float maxY = Mathf.Max(topL.y, topR.y, bottomL.y, bottomR.y);

        Vector3 center = foodInstance.Object.GetCenter();
        center = ConvertToWorldSpace(foodInstance, center);
        center.y = maxY;

        return center;
    }

    private static Vector3 ConvertToWorldSpace(FoodInstance foodInstance, Vector3 point)
    {
        // objectTransform is applied first, then the object's local-to-world matrix.
        var matrix = foodInstance.Object.trans.localToWorldMatrix * foodInstance.objectTransform;
        return matrix.MultiplyPoint(point);
    }

    /// <summary>
    /// Default is idle, PreMixing rocks pieces down, ClosingLid waits on the lid clip, Mixing sinks
    /// and liquefies food, and EmptyMixing only shakes.
    /// </summary>
    public enum State
    {
        Default,
        PreMixing,
        Mixing,
        EmptyMixing,
        ClosingLid
    }
}
