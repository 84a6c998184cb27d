/*
 * Runs a fridge that slides out sideways by drag or tap, scrolls vertically with a rubber-band
 * overshoot, and opens itself after a wait when nothing else is going on. OnTouch claims presses
 * on the fridge collider and decides open or closed on release. Update turns a held touch into a
 * slide or a scroll, or eases toward the target, then maps slide progress to door angle, sounds,
 * events and camera shift. Opening the tray or a shelf closes it. The scroll offset is saved to
 * GameController on destroy and restored in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class FridgeController : SingleBehaviour<FridgeController>
{
    public GameObject FridgeFoodPrefab;
    public Collider FridgeArea;

    public Transform DoorTransform;

    public GameObject FoodSpawnerRoot;
    public GameObject VegFoodSpawnerRoot;

    public Renderer FridgeDoor;

    /// <summary>
    /// World distance between the closed and fully open x.
    /// </summary>
    public float SlideOutDist = 17f;

    private STTouch touch;
    private Vector3 prevTouchPos;
    private Collider col;
    private float closedX;
    private Transform trans;
    private Vector3 touchOrgPos;
    private float maxX;
    /// <summary>
    /// Seconds the touch has been held; under 0.2 s at release counts as a tap.
    /// </summary>
    private float tapTimer;
    public float MaxScrollY;
    private bool wasOpen;
    /// <summary>
    /// Door yaw in degrees, eased toward 90 times the door progress.
    /// </summary>
    private float doorRot;
    [HideInInspector]
    public bool IsClosed = true;
    /// <summary>
    /// Door progress from the last Update, 0 closed to 1 open; Animating() stays true below 0.9.
    /// </summary>
    private float lastProg;
    private SASource loopSource;
    private Vector3 orgPos;
    private float touchDirectionX;
    /// <summary>
    /// Reset in LateUpdate to the door's render queue; FoodDragRenderQueue hands out the next value
    /// above it on each call.
    /// </summary>
    private int foodDragRenderQueue;
    /// <summary>
    /// -1 until the drag axis is known, 1 for a horizontal slide, and any other value scrolls
    /// vertically, including the 0 set by TakeDrag.
    /// </summary>
    private int dragDir;
    private float maxY;
    private float minY;
    private Vector3 scrollLastPos;
    private float fridgeTargetY;
    private float rubber;
    private float str;
    private Direction direction;
    private Direction prevDirection;

    private float autoOpenTimer;
    private static bool UserHasClosed;

    /// <summary>
    /// Camera distance used to project touches onto a camera-facing plane at the fridge's depth.
    /// </summary>
    private float DepthToCamera;

    public AnimationCurve RubberCurve;
    private float lastScrollTargetY;

    private bool _vegetarian_mode;

    public float ScrollRubberStrength = 0.2f;
    public float CameraScroll = 3f;

    public float AutoOpenDelay = 3f;
    public float FirstAutoOpenDelay = 1f;

    public float StartYOffset = 0.0f;

    public delegate void FridgeDelegate();
    public event FridgeDelegate OnFridgeOpen;
    public event FridgeDelegate OnFridgeClosed;

    void Awake()
    {
		// A missing key counts as off; exactly one of the two spawner roots is activated.
		_vegetarian_mode = PlayerPrefs.HasKey("vegetarian_mode") && PlayerPrefs.GetInt("vegetarian_mode") != 0;
		
		if (_vegetarian_mode == true) {
			VegFoodSpawnerRoot.SetActive(true);
		} else {
        	FoodSpawnerRoot.SetActive(true);
		}
    }

    void Start()
    {
        col = collider;
        trans = transform;
        closedX = trans.position.x;
        maxX = closedX + SlideOutDist;

        // -1 means no saved scroll; otherwise resume the offset stored in OnDestroy.
        if (GameController.Instance.StoredYOffset == -1f)
        {
            fridgeTargetY = trans.position.y + StartYOffset;
        }
        else
        {
            fridgeTargetY = GameController.Instance.StoredYOffset;
        }

        // Scroll bounds come from the scene position before the restored offset is applied, so
        // restored offsets stay inside the original range.
        minY = trans.position.y;
        maxY = minY + MaxScrollY;

        doorRot = 0f;

        SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.SHELVES);

        TrayController.Instance.OnTrayOpen += OnTrayOpen;
        ShelfController.Instance.OnShelfOpen += OnShelfOpen;

        DepthToCamera = (trans.position - GameCamera.Instance.transform.position).magnitude;

        var p = trans.position;
        p.y = fridgeTargetY;
        trans.position = p;
    }

    void OnDestroy()
    {
        if (GameController.Instance != null)
        {
            GameController.Instance.StoredYOffset = fridgeTargetY;
        }

        if (SimplyTouch.Instance != null)
        {
            SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
        }

        if (TrayController.Instance != null)
        {
            TrayController.Instance.OnTrayOpen -= OnTrayOpen;
        }

        if (ShelfController.Instance != null)
        {
            ShelfController.Instance.OnShelfOpen -= OnShelfOpen;
        }
    }

    public bool Animating()
    {
        return lastProg < 0.9f;
    }

    private void OnShelfOpen()
    {
        QuickClose();
    }

    private void OnTrayOpen()
    {
        QuickClose();
    }

    public int FoodDragRenderQueue()
    {
        // Pre-increment, so after LateUpdate resets the counter to the door queue q, the first
        // call returns q + 1.
        return ++foodDragRenderQueue;
    }


    /// <summary>
    /// Drops the fridge's touch, marks it closed so Update eases it back to closedX, and makes
    /// every child FridgeFoodSpawner release its touch.
    /// </summary>
    private void QuickClose()
    {
        touch = null;
        IsClosed = true;
        var a = GetComponentsInChildren<FridgeFoodSpawner>();
        foreach (var f in a)
        {
            f.ReleaseTouch();
        }
    }

    public void OnTouch(List<STTouch> touches)
    {
        // While open, closes when FilterTouch finds no touch accepted by CloseFridgeFilter, which
        // rejects only Hold touches that miss the collider.
        if (IsClosed == false)
        {
            if (SimplyTouch.FilterTouch(touches, CloseFridgeFilter, true) == null)
            {
                QuickClose();
            }
        }

        if (touch == null)
        {
            touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, TouchFilter);
            if (touch != null)
            {
                touch.Used = true;
                touchOrgPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);

                orgPos = trans.position;

                tapTimer = 0f;

                prevTouchPos = touchOrgPos;

                // A press on a closed fridge is a slide; on an open one Update waits for the first
                // movement to choose slide or scroll.
                if (IsClosed)
                {
                    dragDir = 1;
                }
                else
                {
                    dragDir = -1;
                }

                scrollLastPos = Vector3.zero;

                if (OnFridgeOpen != null)
                {
                    OnFridgeOpen();
                }
            }
        }
        else
        {
            if (touch.State == STTouchState.Release)
            {
                var pos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
                touch = null;

                // A quick tap toggles the state; a slide decides by the net x motion, e.g. a
                // release 3 units left of the press closes it, and a scroll changes nothing.
                if (tapTimer < 0.2f)
                {
                    IsClosed = !IsClosed;
                    if (IsClosed == true)
                    {
                        QuickClose();
                        UserHasClosed = true;
                    }
                }
                else
                {
                    if (dragDir == 1)
                    {
                        IsClosed = (pos - touchOrgPos).x < 0f;
                    }
                    if (IsClosed)
                    {
                        UserHasClosed = true;
                        QuickClose();
                    }
                }

                if (IsClosed == false && OnFridgeOpen != null)
                {
                    OnFridgeOpen();
                }
            }
        }

        if (IsClosed == false)
        {
            foreach (var t in touches)
            {
                // Closes when a held touch carrying food reaches the rightmost 10% of the
                // viewport.
                if (t.State == STTouchState.Hold && t.UserData is FoodGameObject)
                {
                    if (t.ViewPortPosition().x > 0.9f)
                    {
                        QuickClose();
                        break;
                    }
                }
            }
        }
    }

    private bool CloseFridgeFilter(STTouch touch)
    {
        RaycastHit hit;
        if (col.Raycast(touch.ToRay(), out hit, 1000f) == false)
        {
            if (touch.State == STTouchState.Hold)
            {

                return false;
            }
        }

        return true;
    }

    private bool TouchFilter(STTouch touch)
    {
        RaycastHit hit;
        return col.Raycast(touch.ToRay(), out hit, 1000f);
    }

    void Update()
    {
        var anyTrayOpen = false;

        if (TrayController.Instance != null)
        {
            anyTrayOpen = !TrayController.Instance.IsClosed;
        }


        bool anyShelfOpen = false;

        if (ShelfController.Instance != null)
        {
            anyShelfOpen = !ShelfController.Instance.IsClosed;
        }


        var anyGlassDrinking = false;

        if (DrinkingGlass.Instance != null)
        {
            anyGlassDrinking = DrinkingGlass.Instance.GotDrinkOnly();
        }


        var isIdle = false;

        if (CharacterController.Instance != null)
        {
            isIdle = CharacterController.Instance.state == CharacterState.IDLE;
        }

        var isFading = false;

        if (GUIController.Instance != null)
        {
            isFading = GUIController.Instance.IsFadeing();
        }

        // Auto-open waits while the fridge and shelf are closed, no tray or shelf is open, no fade
        // runs, the glass has no liquid and the character is idle.
        if (IsClosed && ShelfController.Instance.IsClosed && isFading == false && anyShelfOpen == false && anyTrayOpen == false && anyGlassDrinking == false && isIdle)
        {
            // The timer advances only with no active food and none on the tray, but it is reset
            // only when the outer conditions fail.
            if (FoodController.Instance.activeFood.Count == 0 && TrayController.Instance.GotFood() == false)
            {
                autoOpenTimer += Time.deltaTime;
            }

            // Uses FirstAutoOpenDelay until GameController.FridgeHasAutoOpen is set, then
            // AutoOpenDelay; once open, the else branch resets the timer.
            if (autoOpenTimer >= (GameController.Instance.FridgeHasAutoOpen ? AutoOpenDelay : FirstAutoOpenDelay))
            {
                IsClosed = false;
                GameController.Instance.FridgeHasAutoOpen = true;

                if (OnFridgeOpen != null)
                {
                    OnFridgeOpen();
                }
            }
        }
        else
        {
            autoOpenTimer = 0f;
        }

        var targetPos = trans.position;

        if (touch != null)
        {
            tapTimer += Time.deltaTime;
            var pos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);

            if (dragDir == -1)
            {
                var dif = touchOrgPos - pos;
                // Picks the dominant axis once the touch has moved more than 0.1 units.
                if (dif.magnitude > 0.1f)
                {
                    dragDir = Mathf.Abs(dif.x) > Mathf.Abs(dif.y) ? 1 : 2;
                }
            }
            else if (dragDir == 1)
            {
                // The slide follows the finger offset from the grab point within [closedX, maxX];
                // touchDirectionX keeps the last step's sign for the release.
                targetPos.x = Mathf.Clamp(orgPos.x + (pos.x - touchOrgPos.x), closedX, maxX);

                touchDirectionX = targetPos.x - trans.position.x;

                trans.position = Vector3.Lerp(trans.position, targetPos, Time.deltaTime * 20f);
            }
            else
            {
                fridgeTargetY = orgPos.y + (pos.y - touchOrgPos.y);

                if (fridgeTargetY < minY)
                {
                    var dist = minY - fridgeTargetY;
                    // Rubber band: the overshoot is mapped through RubberCurve over 50 units and
                    // scaled by 5, e.g. 25 units below minY gives minY - 5 * RubberCurve(0.5).
                    fridgeTargetY = minY - RubberCurve.Evaluate(Mathf.Clamp01(dist / 50f)) * 5f;
                }

                if (fridgeTargetY > maxY)
                {
                    var dist = fridgeTargetY - maxY;
                    fridgeTargetY = maxY + RubberCurve.Evaluate(Mathf.Clamp01(dist / 50f)) * 5f;
                }

                targetPos.y = fridgeTargetY;

                lastScrollTargetY = fridgeTargetY;

                trans.position = targetPos;

                // Makes the eventual release of this touch count as a drag, never a tap.
                tapTimer += float.MaxValue;
            }

            prevTouchPos = pos;
        }
        else
        {
            // Progress stays 0 until the slide is past halfway, so a stale leftward direction is
            // cleared and a tap or auto-open slides fully out.
            if (lastProg == 0f)
            {
                touchDirectionX = 1f;
            }

            // When released, the fridge goes to closedX if closed or last slid left, otherwise to
            // maxX; the scroll snaps back inside [minY, maxY].
            targetPos.x = (IsClosed || touchDirectionX < 0f) ? closedX : maxX;

            fridgeTargetY = Mathf.Clamp(fridgeTargetY, minY, maxY);

            targetPos.y = fridgeTargetY;

            trans.position = Vector3.Lerp(trans.position, targetPos, Time.deltaTime * 10f);
        }

        // Progress is 0 for the first half of the slide and reaches 1 at full open; e.g.
        // three-quarters out gives (0.75 - 0.5) * 2 = 0.5.
        float p = Mathf.Clamp01(((trans.position.x - closedX) / SlideOutDist - 0.5f) * 2f);

        // Open and close sounds fire when progress crosses 0.1 in either direction.
        if (lastProg <= 0.1f && p > 0.1f)
        {
            SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.FridgeOpen, 1f, -1f);
        }
        else if (lastProg > 0.1f && p <= 0.1f)
        {
            SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.FridgeClose, 1f, -1f);
        }

        if (p > 0.1f)
        {
            loopSource = SimplyAudio.Instance.PlayLoop(GameAudioHub.Instance.FridgeAmbiace, loopSource);
        }

        // The door eases at rate 5 when it is opening wider with no touch held, and at rate 20
        // otherwise.
        doorRot = Mathf.Lerp(doorRot, p * 90f, Time.deltaTime * (touch == null && ((p - lastProg) > 0.01f) ? 5f : 20f));
        DoorTransform.localRotation = Quaternion.Euler(0f, doorRot, 0f);

        lastProg = p;

        // Plain slide fraction without the halfway offset, used for the closed event and the
        // camera.
        p = (trans.position.x - closedX) / (SlideOutDist);

        // OnFridgeClosed fires once per close, when the slide drops under 10% after having reached
        // it.
        if (p < 0.1f && wasOpen)
        {
            wasOpen = false;
            if (OnFridgeClosed != null)
            {
                OnFridgeClosed();
            }
        }
        else if (p >= 0.1f)
        {
            wasOpen = true;

        }

        if (ShelfController.Instance.IsClosed && p > 0.01f && GameCamera.Instance != null)
        {
            // Shifts the camera left by up to CameraScroll as the fridge slides open.
            GameCamera.Instance.MoveX(p * -CameraScroll);
        }
    }

    private enum Direction
    {
        Down,
        Up
    }

    public void LateUpdate()
    {
        foodDragRenderQueue = FridgeDoor.material.renderQueue;

        // Spawners render only while the door has some progress; i and m are running counters
        // shared across all children.
        if (lastProg > 0f)
        {
            var i = FoodController.RenderBase;
            var m = FoodController.MaxRenderQueue;

            var a = GetComponentsInChildren<FridgeFoodSpawner>();
            foreach (var f in a)
            {
                f.Render(ref i, ref m);
            }
        }
    }

    public void DropedFood()
    {
        IsClosed = true;
    }

    /// <summary>
    /// Takes over a touch from elsewhere as a vertical scroll, ignored if a touch is already held;
    /// unlike OnTouch it raises no open event.
    /// </summary>
    internal void TakeDrag(STTouch touch)
    {
        if (this.touch != null)
        {
            return;
        }

        this.touch = touch;
        touch.Used = true;
        touchOrgPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);

        orgPos = trans.position;

        tapTimer = 0f;

        prevTouchPos = touchOrgPos;
        scrollLastPos = Vector3.zero;

        dragDir = 0;
    }

    /// <summary>
    /// Drops the touch without OnTouch's release handling, so the open state is left as it is.
    /// </summary>
    internal void LoseScrollTouch()
    {
        touch = null;
    }
}
