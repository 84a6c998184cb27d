/*
 * Drags one food piece by pulling its Box2D body toward a touch through a mouse joint, and joins
 * or splits pieces while they are held. OnTouchPress records a press, and Update starts a timer
 * from it. When the timer passes the controller's lifting delay, CreateJoint builds the joint,
 * turns off gravity and fires OnFoodPickup. From then on, each frame moves the joint target, damps
 * spin, lets a second pinch touch detach an attachment, and checks fixture overlaps collected by
 * OnCollidingWithFood. On release, OnTouch may attach this piece to the one it overlaps, then
 * ReleaseTouch destroys the joint and restores gravity; TakeTouch and OnCut pass a touch from one
 * piece to another, such as to the new piece after a slice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NativeBox2D;

public class FoodDrag : MonoBehaviour {
    /// <summary>
    /// Capacity of the two fixture-pair buffers filled by OnCollidingWithFood; reaching it empties
    /// them.
    /// </summary>
    private const int MAX_FIXTURE_COUNT = 100;
    private B2DBody body;
    private Transform trans;
    private FoodGameObject foodGo;
    private Collider col;

    /// <summary>
    /// touch is the dragging touch; prevTouch is the value touch had at the end of the last Update,
    /// which OnCut reads.
    /// </summary>
    private STTouch touch, prevTouch;
    private FoodInstance firstTouchFoodInstance;
    /// <summary>
    /// Fired by CreateJoint once the joint exists.
    /// </summary>
    public event FoodDragDL OnFoodPickup;	
    /// <summary>
    /// Fired by every ReleaseTouch that gets past its foodGo check, even when no joint was ever
    /// made.
    /// </summary>
    public event FoodDragDL OnFoodDroped;

    // Pinch
    private float touchToPinchBaseDistance;
    /// <summary>
    /// Second touch placed on this food while dragging; how far its distance to the drag touch
    /// drifts from the base distance drives detaching in Update.
    /// </summary>
    private STTouch pinchTouch;
    private Vector2 previousPinchTouchPos;

    /// <summary>
    /// Zero means no mouse joint exists; Update creates one only while this stays zero.
    /// </summary>
    private IntPtr jointPtr = IntPtr.Zero;
    /// <summary>
    /// Set by TakeTouch so that Start builds the joint at once for a touch handed over before Start
    /// ran.
    /// </summary>
    private bool waitingTouch = false;
    private bool attachToCenter = true;
    /// <summary>
    /// When set, the joint target follows the touch with no vertical lift; set for uncentered
    /// handovers and cleared in ReleaseTouch.
    /// </summary>
    private bool ignoreLifting;
	/// <summary>
	/// Set by a pinch on the food game object and cleared on release; while set, no attach is
	/// started or made.
	/// </summary>
	[HideInInspector]
    public bool ignoreAttaching;

    // Mouse
    private IntPtr mouseBody;
    private Vector3 prevMouseTouch;
    /// <summary>
    /// World distance the touch moved during the last dragged frame; a release attaches only when
    /// it is below 1.
    /// </summary>
    private float prevMouseMovement;

    private FoodController foodController;
   
    // Attaching Food
    private int attachFrames;
    /// <summary>
    /// Seconds since this touch was taken; crossing LiftingDelay creates the joint, and all
    /// per-frame dragging waits for it.
    /// </summary>
    private float timeSinceTouch;
    /// <summary>
    /// Fixture pair picked by CheckOverLaps; both being nonzero is one condition for attaching on
    /// release.
    /// </summary>
    private IntPtr thisAttachingFixture = IntPtr.Zero;
    private IntPtr otherAttachingFixture = IntPtr.Zero;
    private int attachingFixturesCount = 0;
    private IntPtr[] thisAttachingFixtures;
    private IntPtr[] otherAttachingFixtures;
    private float lastAttachTime;
    /// <summary>
    /// Frame at which the pair buffers were last emptied; pairs are kept for at most 5 frames from
    /// there.
    /// </summary>
    private int lastAttachingFrameCount;
    /// <summary>
    /// Overlap points written by CheckOverLaps through its out parameters and hit-tested again on
    /// release.
    /// </summary>
    private Vector2 otherAttachPoint;
    private Vector2 thisAttachPoint;

    /// <summary>
    /// Upward shift added to the joint target while lifting is allowed.
    /// </summary>
    private float currentLiftOffset;
	/// <summary>
	/// Offset from the body position to the joint target, recorded at joint creation; zero when
	/// attached to the center.
	/// </summary>
	[HideInInspector]
    public Vector2 currentOffset;
	[HideInInspector]
    public float currentOffsetRot;
	/// <summary>
	/// Runs from the first touch point to where a ray toward the collider center meets the piece's
	/// fixtures, and is zero when the ray reports no hit. For a touch at (0,0), center (3,0) and
	/// edge hit (1,0), it is (1,0), so the joint grabs the edge instead of the point under the
	/// finger.
	/// </summary>
	private Vector3 touchToColliderInitialVector;
	 private Vector3 firstTouchPos;


    private float startTime;

    private CharacterController characterController;
    /// <summary>
    /// Time the character first began anticipating eating this piece; zero means it is not
    /// anticipating.
    /// </summary>
    private float firstAnticipateTime;


    /// <summary>
    /// Subscribed in Awake so a pinch is caught even before Start.
    /// </summary>
    void Awake() {
        this.GetComponent<FoodGameObject>().OnPinch += OnPinch;
    }

	void Start () {
        body = this.GetComponent<B2DBody>();
        // Started explicitly because CreateJoint, which may run later in this Start, reads
        // body.body.
        body.Start();
        trans = this.transform;
        col = this.collider;
        foodGo = this.GetComponent<FoodGameObject>();
        foodController = FoodController.Instance;

        startTime = Time.time;

        // The buffers are allocated here, so OnCollidingWithFood must not run before Start.
        this.thisAttachingFixtures = new IntPtr[MAX_FIXTURE_COUNT];
        this.otherAttachingFixtures = new IntPtr[MAX_FIXTURE_COUNT];


		mouseBody = B2DWorld.Instance.MouseBody();
        // Registers OnTouch for touch updates at FOOD priority; OnDestroy removes it.
        SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.FOOD);
        foodGo.OnCut += OnCut;

        characterController = CharacterController.Instance;

        // A touch handed over by TakeTouch before Start gets its joint now, centered unless
        // TakeTouch said otherwise. Lift is fixed at one sixth of the controller's lift offset,
        // not the position-based value Update uses.
        if (waitingTouch) {
            Vector3 touchWorldPos = touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
            CreateJoint(attachToCenter);
            currentLiftOffset = ToolRootController.Instance.AllowLiftOffset ? Mathf.Abs((1.0f / 6f) * foodController.liftOffset) : 0f;
            waitingTouch = false;
        }
	}

    /// <summary>
    /// Frees the touch for other handlers by clearing its UserData and Used flag.
    /// </summary>
    void OnDestroy() {
        if (SimplyTouch.Instance != null) {
            SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
        }
        if (this.touch != null) {
            this.touch.UserData = null;
            this.touch.Used = false;
        }
    }

    private void OnPinch() {
        ignoreAttaching = true;
    }

    /// <summary>
    /// Keeps a drag on the correct half after a slice. The last frame's touch point is moved into
    /// the space where the slice plane is defined, and its side of the plane is compared with which
    /// root this piece became. When they disagree, the touch belongs to the new piece, so it is
    /// handed over uncentered and released here without clearing Used.
    /// </summary>
    public void OnCut(Plane cut, FoodSlicerOutput output) {
        if(prevTouch != null) {
            Vector3 touchWorldPos = prevTouch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
            // Takes world space to the slice plane's space: world to root local, then through the
            // inverse of the instance's transform within the root.
            Matrix4x4 metaToLocalMatrix = output.oldFoodInstance.objectTransform.inverse * output.oldFoodInstance.rootFoodInstance.Object.trans.worldToLocalMatrix;
            bool sliceBelow = output.localSlicePlane.GetSide(metaToLocalMatrix.MultiplyPoint(touchWorldPos));
            bool touchInRootObjA = (output.rootFoodA == output.oldFoodInstance.rootFoodInstance);
            if(touchInRootObjA != sliceBelow) {
                output.newFoodInstance.rootFoodInstance.Object.GetComponent<FoodDrag>().TakeTouch(prevTouch, false);
                ReleaseTouch(false);
            }
        }
    }

    /// <summary>
    /// Called for a press on a collider of this food. The first press becomes the drag touch. A
    /// later press becomes the pinch touch only if it is unused, lands on this food, no pinch
    /// exists yet and attaching is enabled.
    /// </summary>
    public void OnTouchPress(STTouch touch, Collider collider) {
        // foodGo is only set in Start or TakeTouch, so presses before either are ignored.
        if (foodGo == null) {
            return;
        }
        if (this.touch == null) {
            FoodInstance foodInstance = foodGo.FindFoodInstanceForCollider(collider);

            if(foodInstance == null || !foodInstance.HasValidCollider())
            {
                return;
            }

            this.touch = touch;
            timeSinceTouch = 0;
            // Marked used so other handlers and the pinch branch skip it.
            touch.Used = true;
            touch.UserData = this.GetComponent<FoodGameObject>();

            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
            Vector3 colliderPoint = foodInstance.GetColliderPos();
            Vector3 firstTouchPos3 = Vec3.New(firstTouchPos, colliderPoint.z);
          
            // The ray runs from the touch to the collider center against this instance's fixtures;
            // on a miss the touch point itself is used.
            Vector2 raycastPosition = Vector2.one;
            if (!B2D.RayCastFixtureList(foodInstance.FixtureList, foodInstance.FixtureCount, (Vector2)firstTouchPos3, (Vector2)colliderPoint, ref raycastPosition)) {
                raycastPosition = firstTouchPos3;
            }
                touchToColliderInitialVector = Vec3.New(raycastPosition, colliderPoint.z) - firstTouchPos3;
        } else if(pinchTouch == null && 
            ToolRootController.Instance.AttachingFoodEnabled) {
            Vector3 touchWorldPos = touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
            if (!touch.Used && foodController.HitTestPointInstance(touchWorldPos, foodGo) != null) {
                pinchTouch = touch;
                pinchTouch.Used = true;
                // Update compares the current distance between the two touches with this base
                // distance.
                touchToPinchBaseDistance = Vector2.Distance(touchWorldPos, this.touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth));
            }
        }
    }

	/// <summary>
	/// Acts only when the drag touch is released. An attach needs a recorded overlapping fixture
	/// pair, the attaching state, no pinch, and less than 1 unit of movement in the last frame.
	/// </summary>
	public void OnTouch (List<STTouch> touches) {
	    if (this.touch != null && this.touch.State == STTouchState.Release) {
           
            if(thisAttachingFixture != IntPtr.Zero && otherAttachingFixture != IntPtr.Zero 
            && foodGo.attaching && !ignoreAttaching && prevMouseMovement < 1) {
                Vector3 thisAttachPos = thisAttachPoint;
                FoodInstance thisAttachInstance = foodController.HitTestPointInstance(thisAttachPos, foodGo);
                
                Vector3 otherAttachPos = otherAttachPoint;
                FoodGameObject overlappedFoodGO = foodController.GetFoodGoByFixture(otherAttachingFixture);
                FoodInstance otherAttachInstance = foodController.HitTestPointInstance(otherAttachPos,overlappedFoodGO);

                // Both points must hit an instance and neither piece may be floating; otherwise
                // the attach is cancelled with argument true.
                if (otherAttachInstance != null && thisAttachInstance != null && !otherAttachInstance.rootFoodInstance.Object.floating && !foodGo.floating) {
                    // A shared root means the pieces are already one object, so the attach is
                    // cancelled with the default argument instead.
                    if(thisAttachInstance.rootFoodInstance != otherAttachInstance.rootFoodInstance) {
                        // The join sits halfway between the two overlap points; for example, (0,0)
                        // and (2,4) give (1,2).
                        Vector2 midAttachPos = (Vector2)(thisAttachPos + otherAttachPos) * 0.5f;
                        foodController.AttachFoodToFood(otherAttachInstance, thisAttachInstance, midAttachPos, foodGo.body.b2dAngle);
						ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.CombineEffect, midAttachPos);
                        foodGo.ConfirmAttach();
                    } else {
                        foodGo.CancelAttach();
                    }
                } else {
                    foodGo.CancelAttach(true);
                }
            }
            ignoreAttaching = false;
            StopAttaching();
            
            // forget is false, so the touch keeps Used and its UserData after release.
            ReleaseTouch();
        } 
	}

    /// <summary>
    /// Builds the mouse joint between the world's mouse body and this body. When centered, the
    /// target is the body position and the offset is zero. Otherwise the target is the first touch
    /// point plus touchToColliderInitialVector. Needs a non-null touch, since it writes the touch's
    /// UserData.
    /// </summary>
    private void CreateJoint(bool connectToCenter = false) {
	    MouseJointDef mouseDef = new MouseJointDef ();;

        mouseDef.bodyB = body.body;
        mouseDef.bodyA = mouseBody;

        mouseDef.collideConnected = false;
        if (connectToCenter) {
            B2D.GetPosition(body.body, out mouseDef.target);
            currentOffset = Vector2.zero;
            currentOffsetRot = trans.eulerAngles.z;
        } else {
            mouseDef.target = firstTouchPos + touchToColliderInitialVector;
            Vector2 bodyPos;
            B2D.GetPosition(body.body, out bodyPos);
            currentOffset = mouseDef.target - bodyPos;
            currentOffsetRot = trans.eulerAngles.z;
        }
        this.GetComponent<B2DShape>().Start();


        float mass = B2D.GetMass(body.body);

        // Force, frequency and damping all scale with mass; mass 2 gives max force 200, 200 Hz and
        // damping ratio 100.
        mouseDef.maxForce = 100 * mass;
        mouseDef.frequencyHz = 100 * mass;
        B2D.SetAwake(body.body, true);
        
        mouseDef.dampingRatio = 50*mass;

        // Gravity stays off while the piece is held; ReleaseTouch restores scale 1 unless the food
        // is being destroyed.
        B2D.SetGravityScale(body.body, 0);


        {
        jointPtr = B2D.CreateMouseJoint(B2DWorld.Instance.World, mouseDef);

        }		


        if (OnFoodPickup != null) {
			OnFoodPickup();
		}


        FoodController.Instance.SelectFood(this.GetComponent<FoodGameObject>().Instance);
        touch.UserData = this.GetComponent<FoodGameObject>();



    }

    /// <summary>
    /// Nothing happens before LiftingDelay. The frame that crosses it creates the joint, and
    /// afterwards the pinch, attach, spin, target and eating steps run each frame in that order.
    /// </summary>
    void Update() {
        // A piece eaten this frame has left Box2D and lets go of its touch when destroyed.
        if (touch != null && !foodGo.destroying) {
            float previusTime = timeSinceTouch;
            timeSinceTouch += Time.deltaTime;

            // True on the frame the timer reaches the delay; the jointPtr check keeps it from
            // rebuilding a joint already made by Start.
            if (previusTime <= foodController.LiftingDelay && timeSinceTouch >= foodController.LiftingDelay && jointPtr == System.IntPtr.Zero) {
                CreateJoint();
                Vector3 touchWorldPos = touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
                // Lift grows with the touch's height relative to the collider: Clamp01((y -
                // (centerY - 2)) / 4). A touch 2 below center gives 0, at center half of
                // liftOffset, and 2 or more above gives all of it.
                currentLiftOffset = ToolRootController.Instance.AllowLiftOffset ? Mathf.Clamp01((touchWorldPos.y - (collider.bounds.center.y - 2f)) / 4.0f) * foodController.liftOffset : 0f;
                firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(touchWorldPos);
                foodGo.SelectPop();
            }
            if (timeSinceTouch >= foodController.LiftingDelay) {
                Vector3 touchWorldPos = touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
                if (foodGo.IsInteractable) {
                    if (pinchTouch != null) {
                        Vector2 currentPinchTouchPos = (Vector2)pinchTouch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);

                        float currentPinchDistance = Vector2.Distance(currentPinchTouchPos, (Vector2)touchWorldPos);
                        // Detaches when the touches move apart or together by more than
                        // MinDistanceToSeparate and the first-touched instance has attachment
                        // points.
                        if (Mathf.Abs(currentPinchDistance - touchToPinchBaseDistance) > foodController.MinDistanceToSeparate && firstTouchFoodInstance.AttachmentPoints.Count > 0) {

                            FoodAttachmentPoint closestAttachPoint = null;
                            float closestAttachDistance = Mathf.Infinity;
                            Vector2 colliderCenter = (Vector2)(firstTouchFoodInstance.Object != null ?
                                firstTouchFoodInstance.Object.colBox : firstTouchFoodInstance.attachmentCollider).bounds.center;

                            Vector2 touchPinchDir = currentPinchTouchPos - colliderCenter;
                            // Unity's Ray normalizes its direction, so the cross product length
                            // below is each point's perpendicular distance from the line through
                            // the center toward the pinch touch.
                            Ray pinchRay = new Ray((Vector3)colliderCenter, (Vector3)touchPinchDir);

                            foreach (FoodAttachmentPoint attachPoint in firstTouchFoodInstance.AttachmentPoints) {
                                // Only connected points can be detached.
                                if(attachPoint.connectedPoint != null) {
                                    Vector3 pointA = attachPoint.position;
                                    pointA.z = 0;
                                    float distanceToPoint = Vector3.Cross(pinchRay.direction, pointA - pinchRay.origin).magnitude;
                                    if(distanceToPoint < closestAttachDistance) {
                                        closestAttachPoint = attachPoint;
                                        closestAttachDistance = distanceToPoint;
                                    }
                                }
                            }
                            
                            if (closestAttachPoint != null) {
                                FoodInstance connectedInstance = closestAttachPoint.connectedPoint.ownerInstance;
                                FoodInstance firstTouchInstance = closestAttachPoint.ownerInstance;

                                FoodInstance resultingInstance = firstTouchFoodInstance.DettachAttachment(closestAttachPoint, this.touch, pinchTouch);

                                // If the first-touched instance survives the split, the pinch
                                // touch becomes this piece's drag touch, centered.
                                if (resultingInstance == firstTouchFoodInstance) {
                                    TakeTouch(pinchTouch);
                                }

                                connectedInstance.rootFoodInstance.Object.CheckValidObject();
                                firstTouchInstance.rootFoodInstance.Object.CheckValidObject();

                                // Cleared so a later press can start a new pinch.
                                pinchTouch = null;
                            }




                        }
                        previousPinchTouchPos = currentPinchTouchPos;
                    }
                    // When overlap pairs were reported and the piece is not floating or pinched:
                    // during an attach, losing the overlap cancels it. Otherwise the overlap must
                    // last SnapingDelayFrames frames before StartAttach, and only if the food is
                    // attachable.
                    if (attachingFixturesCount > 0 && !ignoreAttaching && !foodGo.floating) {
                        if (foodGo.attaching) {
                            if(!CheckOverLaps()) {
                                foodGo.CancelAttach(true);
                                StopAttaching();
                            }
                        } else {
                            if (CheckOverLaps()) {
                                attachFrames++;
                                if (attachFrames >= foodController.SnapingDelayFrames && !foodGo.attaching && foodGo.IsAttachable) {
                                    foodGo.StartAttach();
                                }
                            } else {
                                // Not swollen yet: nothing to cancel aloud (this runs every
                                // frame the pieces no longer overlap).
                                foodGo.CancelAttach(false);
                                StopAttaching();
                            }
                        }
                    } else {
                        // Without recent pairs, a running attach is cancelled and the frame count
                        // resets.
                        if(foodGo.attaching) {
                            foodGo.CancelAttach(true);
                            attachFrames = 0;
                        }
                    }
                }

                float angularVelocity = B2D.GetAngularVelocity(body.body);

                // DeltaAngle(spin in degrees, 0) is the negative spin wrapped into plus or minus
                // 180 degrees, so the lerp pulls toward it. For 1 rad/s and fixedDeltaTime 0.02, t
                // is 0.2 and the result is 1 + (-2)(0.2) = 0.6.
                float targetAngularVelocity = Mathf.DeltaAngle(angularVelocity * Mathf.Rad2Deg, 0) * Mathf.Deg2Rad;

                angularVelocity = Mathf.Lerp(angularVelocity, targetAngularVelocity, Time.fixedDeltaTime * 10.0f);

                B2D.SetAngularVelocity(body.body, angularVelocity);

                Vector3 currentWorldMouse = touchWorldPos;
                if (!ignoreLifting) {
                    currentWorldMouse.y += currentLiftOffset;
                }
                

                // Until the joint exists, nothing moves the body.
                if (jointPtr != IntPtr.Zero) {
						B2D.MouseJointSetTarget(jointPtr, (Vector2)currentWorldMouse);

					} 
                if (foodGo.physicsFactor < 0.95f && Time.time - startTime > 1.0f && ToolRootController.Instance == null) {
                    B2D.SetTransform(foodGo.body.body, (Vector2)trans.position, trans.eulerAngles.z * Mathf.Deg2Rad);
                }

                Debug.DrawLine(currentWorldMouse, foodGo.Instance.GetColliderPos());
                Debug.DrawRay(currentWorldMouse, Vector3.right * 10, Color.cyan);
                Debug.DrawRay(currentWorldMouse - touchToColliderInitialVector, Vector3.right * 10, Color.magenta);


                // Measured before prevMouseTouch updates, which gives the per-frame distance used
                // by OnTouch.
                prevMouseMovement = Vector3.Distance(prevMouseTouch, touchWorldPos);
                prevMouseTouch = touchWorldPos;

                // Eat stuff
                if (characterController != null && characterController.AnticipateEating(foodGo, touchWorldPos)) {
                    if(firstAnticipateTime == 0) {
                        firstAnticipateTime = Time.time;
                    } else if(Time.time - firstAnticipateTime > 3.0f) {
                        characterController.Eat(foodGo, touchWorldPos);
                    }
                } else {
                    firstAnticipateTime = 0;
                }
            }
        }
        // Stored even when touch is null, so OnCut sees the touch of the latest frame.
        prevTouch = touch;
    }
	
	/// <summary>
	/// Scans the buffered pairs in collection order and stops at the first that overlaps now,
	/// storing that pair; false when none do.
	/// </summary>
	private bool CheckOverLaps() {
        for (int i = 0; i < attachingFixturesCount; i++) {
            if (B2D.TestOverLapFixtures(thisAttachingFixtures[i], otherAttachingFixtures[i], out thisAttachPoint, out otherAttachPoint)) {
                thisAttachingFixture = thisAttachingFixtures[i];
                otherAttachingFixture = otherAttachingFixtures[i];
                return true;
            }
        }
        return false;
    }

    public bool Dragging() {
        return touch != null;
    }

    /// <summary>
    /// Both methods need a current touch.
    /// </summary>
    public Vector3 Position() {
        return touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
    }

    public float DistanceToTouch(Vector3 position) {
        return (touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth) - position).magnitude;
    }

    /// <summary>
    /// Hands an existing touch to this piece: resets the timer, picks the instance under the touch
    /// and sets waitingTouch so Start builds the joint at once. If Start already ran, Update builds
    /// it after LiftingDelay when no joint exists. Uncentered handovers record the touch point and
    /// turn off lifting.
    /// </summary>
    public void TakeTouch(STTouch touch, bool connectToCenter = true) {
        if (touch == null) {
            return;
        }
        this.touch = touch;
        timeSinceTouch = 0;

        if (foodGo ==null) {
            foodGo = this.GetComponent<FoodGameObject>();
        }
        if (foodGo == null) {
            return;
        }
        firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth));
        waitingTouch = true;
        attachToCenter = connectToCenter;
        touch.UserData = foodGo;
        if (!connectToCenter) {
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
            ignoreLifting = true;
        }
    }

    /// <summary>
    /// With forget true the touch is also freed for other handlers; with false it stays marked as
    /// used.
    /// </summary>
    public void ReleaseTouch(bool forget = false) {
        if (foodGo == null) {
            return;
        }
        if (touch != null && forget) {
            touch.UserData = null;
            touch.Used = false;
        }
        touch = null;
        pinchTouch = null;
        firstTouchFoodInstance = null;
        // The joint is destroyed only when one exists.
        if (jointPtr != System.IntPtr.Zero) {
            B2D.DestroyJoint(B2DWorld.Instance.World, jointPtr);
        }
        jointPtr = System.IntPtr.Zero;
        if(!foodGo.destroying) {
            B2D.SetGravityScale(body.body, 1);
        }
        ignoreLifting = false;

        if (OnFoodDroped != null) {
            OnFoodDroped();
        }



    }

    /// <summary>
    /// Stops dragging and turns the component off without firing OnFoodDroped or restoring gravity.
    /// </summary>
    internal void Disable() {
        touch = null;
        pinchTouch = null;
        ignoreLifting = false;
        B2D.DestroyJoint(B2DWorld.Instance.World, jointPtr);
        jointPtr = System.IntPtr.Zero;
        this.enabled = false;
    }

	public bool HasTouch() {
		return touch != null;
	}

    public bool HasAllTouches() {
        return touch != null && pinchTouch != null;
    }

    /// <summary>
    /// True while one finger drags and no pinch touch exists.
    /// </summary>
    public bool LookingForAttachment() {
        return touch != null && pinchTouch == null;
    }

    private void StopAttaching() {
        attachFrames = 0;
        thisAttachingFixture = IntPtr.Zero;
        otherAttachingFixture = IntPtr.Zero;
    }

    /// <summary>
    /// Called with each contact pair against another food. Pairs pile up in the buffers and are
    /// dropped together when the buffers are full or 5 frames have passed since the last emptying.
    /// If emptied at frame 100, pairs from frames 100 to 104 are kept and frame 105 starts over.
    /// </summary>
    public void OnCollidingWithFood(IntPtr thisAttachingFixture, IntPtr otherAttachingFixture) {
        if (!ToolRootController.Instance.AttachingFoodEnabled) {
            return;
        }
        //Last time attachFixtures was override
        if (attachingFixturesCount >= MAX_FIXTURE_COUNT || Time.frameCount >= (lastAttachingFrameCount + 5/*criptic magic number*/)) { 
            attachingFixturesCount = 0;
            lastAttachingFrameCount = Time.frameCount;
        }
        thisAttachingFixtures[attachingFixturesCount] = thisAttachingFixture;
        otherAttachingFixtures[attachingFixturesCount] = otherAttachingFixture;
        attachingFixturesCount++;
        lastAttachTime = Time.time;
    }

    /// <summary>
    /// Returns Vector2.one instead of a velocity when Start has not yet set body.
    /// </summary>
    public Vector2 GetLinearVelocity() {
        if (body == null) {
            return Vector2.one;
        }
        Vector2 linearVelocity;
        B2D.GetLinearVelocity(body.body, out linearVelocity);
        return linearVelocity;
    }

    public delegate void FoodDragDL ();
}
