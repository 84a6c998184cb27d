/*
 * Slides a shelf along world X between its starting (closed) position and a point MaxDist away,
 * either following a finger drag or easing toward whichever end IsClosed selects. OnTouch,
 * registered with SimplyTouch, claims a touch pressed on the shelf collider or takes over a held
 * food touch, and on release decides whether the shelf ends open or closed. Update then moves the
 * shelf, carries any held food, and pans the game camera and plays sounds from the resulting
 * progress. Both paths share IsClosed, touch, foodTouch and CurrentFoodGameObject, and OnShelfOpen
 * and OnShelfClose tell listeners about state changes. Opening the fridge or the tray closes the
 * shelf at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShelfController : SingleBehaviour<ShelfController>
{
    public delegate void ShelfDL();
    public event ShelfDL OnShelfOpen;
    public event ShelfDL OnShelfClose;

    public Collider ShelfArea;
    public Camera ShelfCamera;

    // camera scroll
    public float MaxDist = -18f;
    /// <summary>
    /// Camera X offset at full open: progress 1 gives MoveX(12), progress 0.5 gives MoveX(6).
    /// </summary>
    public float CameraScroll = 12f;

    [HideInInspector]
    public bool IsClosed = true;
    // touching
    STTouch touch;

    Collider col;
    float closedX;
    Transform trans;
    Vector3 touchOrgPos;
    Vector3 prevPos;
    /// <summary>
    /// Set in Start: with closedX 0 and MaxDist -18, minX is -18, so opening moves the shelf toward
    /// negative X.
    /// </summary>
    float minX;
    /// <summary>
    /// Seconds the main touch has been held; a release under 0.2 counts as a tap.
    /// </summary>
    float tapTimer;

    /// <summary>
    /// Static, so it is shared by every instance and survives scene loads; once true, the idle
    /// auto-open stops counting.
    /// </summary>
    private static bool HasBeenOpened = false;
    /// <summary>
    /// Set and cleared together with foodTouch, so a non-null food here implies foodTouch is
    /// non-null.
    /// </summary>
    private FoodGameObject CurrentFoodGameObject = null;
    private STTouch foodTouch = null;

    public int ShelfLayer;

    float orgX;
    /// <summary>
    /// 0 at closedX and 1 at minX; recomputed from the actual position every frame.
    /// </summary>
    float progress;
    int dragDir;

    public AnimationCurve TouchDownToolCurve;

    [HideInInspector]
    public bool locked;

    // find a depth that is applicable on the touch on the plane.
    float DepthToCamera;
    float autoOpenTimer;
    /// <summary>
    /// Previous frame's progress, kept so sounds play only when the 0.1 threshold is crossed.
    /// </summary>
    float lastProg;
    void Start()
    {
        col = collider;
        trans = transform;
        closedX = trans.position.x;
        minX = closedX + MaxDist;

        SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.SHELVES);
        TrayController.Instance.OnTrayOpen += OnTrayOpen;
        FridgeController.Instance.OnFridgeOpen += OnFridgeOpen;

        // Touches are projected onto a plane at this distance, so finger deltas come out in world
        // units at the shelf's depth.
        DepthToCamera = (trans.position - GameCamera.Instance.transform.position).magnitude;
    }

    void OnDestroy()
    {
        // The other singletons may already be gone during teardown, hence the checks before
        // unsubscribing.
        if (SimplyTouch.Instance != null)
        {
            SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
        }

        if (TrayController.Instance != null)
        {
            TrayController.Instance.OnTrayOpen -= OnTrayOpen;
        }
        if (FridgeController.Instance != null)
        {
            FridgeController.Instance.OnFridgeOpen -= OnFridgeOpen;
        }
    }

    public bool Animating()
    {
        // Also true when fully closed, since progress is then near 0.
        return progress < 0.95f;
    }

    void OnFridgeOpen()
    {
        QuickClose();
    }

    void OnTrayOpen()
    {
        QuickClose();
    }

    /// <summary>
    /// Fires OnShelfClose only on an open-to-closed change while unlocked. The last line forces
    /// closed whatever the toggle inside ReleaseFoodTouch left.
    /// </summary>
    void QuickClose()
    {
        if (!IsClosed && !locked && OnShelfClose != null)
        {
            OnShelfClose();
        }
        touch = null;
        ReleaseFoodTouch();
        IsClosed = true;
    }
    public void QuickOpen()
    {
        // Sound and event fire only on a real closed-to-open change; calling this while already
        // open changes nothing.
        if (IsClosed)
        {
            SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.ShelfOpen);
            if (OnShelfOpen != null)
            {
                OnShelfOpen();
            }
        }
        IsClosed = false;
    }


    public bool IsCurrentFood(FoodGameObject food)
    {
        return CurrentFoodGameObject != null && food == CurrentFoodGameObject;
    }

    public void OnTouch(List<STTouch> touches)
    {
        // early checks:
        if (!IsClosed && foodTouch == null)
        {

            // CloseFilter rejects only release touches that miss the shelf collider.
            STTouch closeTouch = SimplyTouch.FilterTouch(touches, CloseFilter, true);
            if (closeTouch == null)
            {
                // close the shelf if touch of shelf happened outside this.
                QuickClose();
            }
        }
        // main touch control
        if (touch == null)
        {
            touch = FindTouch(touches, TouchFilter);
            if (touch != null)
            {
                touch.Used = true;
                // Finger and shelf start points; Update adds the finger's X offset to orgX to drag
                // the shelf.
                touchOrgPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
                orgX = trans.position.x;
                tapTimer = 0;
                if (IsClosed)
                {
                    dragDir = -1;
                }
                else
                {
                    dragDir = 1;
                }
                // Fired when a drag starts, even from closed, so listeners react while the shelf
                // is moving.
                if (OnShelfOpen != null)
                {
                    OnShelfOpen();
                }
            }
        }
        else
        { // if main touch control
            Vector3 currentTouch = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
            if (foodTouch == null)
            {

                // The return value is ignored; the call is made so FindTouch can pick up a held
                // food touch over the shelf.
                FindTouch(touches, FoodTouchFilter);
            }

            // release
            if (touch.State == STTouchState.Release)
            {
                touch = null;
                if (tapTimer < 0.2f)
                {
                    IsClosed = !IsClosed;
                    if (!IsClosed)
                    {
                        SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.ShelfOpen);
                    }
                    if (!IsClosed)
                    {
                        HasBeenOpened = true;
                    }
                }
                else
                {
                    // Decided by drag direction: a finger moving 3 units left gives -3, so the
                    // shelf opens; any rightward net movement closes it.
                    IsClosed = (currentTouch - touchOrgPos).x > 0;
                    if (!IsClosed)
                    {
                        HasBeenOpened = true;
                    }
                }
                if (!IsClosed && OnShelfOpen != null)
                {
                    OnShelfOpen();
                }
                if (IsClosed && OnShelfClose != null)
                {
                    OnShelfClose();
                }
            }
        }
        // food touch control
        if (foodTouch != null)
        {
            if (foodTouch.State == STTouchState.Release)
            {
                // Releasing the food touch here keeps foodTouch from pointing at a finished touch.
                ReleaseFoodTouch();

            }
        }
    }
    void ReleaseFoodTouch()
    {
        if (CurrentFoodGameObject != null)
        {
            CurrentFoodGameObject.StopFloat();
            // Grabbing food forced the shelf open, so this toggle normally closes it again after
            // the drop.
            IsClosed = !IsClosed;
            if (!IsClosed && OnShelfOpen != null)
            {
                OnShelfOpen();
            }
            if (!locked && IsClosed && OnShelfClose != null)
            {
                OnShelfClose();
            }
        }

        CurrentFoodGameObject = null;
        foodTouch = null;
    }

    /// <summary>
    /// Returns the first matching touch in Press state. A matching touch already used by another
    /// handler that carries a held FoodGameObject is grabbed as the food touch instead, and the
    /// method then returns null.
    /// </summary>
    public STTouch FindTouch(List<STTouch> touches, SimplyTouch.TouchCondition condition)
    {
        foreach (STTouch t in touches)
        {
            if (condition(t))
            {
                // Only one food can float at a time; while foodTouch is set, used touches are
                // skipped.
                if (t.Used && foodTouch == null)
                {
                    FoodGameObject f = t.UserData as FoodGameObject;
                    if (f == null || t.State != STTouchState.Hold)
                    {
                        continue;
                    }

                    // release any active food
                    if (CurrentFoodGameObject != null)
                    {
                        CurrentFoodGameObject.StopFloat();
                        foodTouch = null;
                    }

                    CurrentFoodGameObject = f;
                    IsClosed = false;
                    CurrentFoodGameObject.StartFloat(ShelfLayer);
                    foodTouch = t;

                    if (OnShelfOpen != null)
                    {
                        OnShelfOpen();
                    }
                    break;
                }
                if (t.State == STTouchState.Press)
                {
                    return t;
                }
            }
        }

        return null;
    }
    bool CloseFilter(STTouch touch)
    {
        RaycastHit fake;
        // Every touch passes except a release that misses the collider, which is the signal to
        // close.
        if (!col.Raycast(touch.ToRay(), out fake, 1000f) && touch.State == STTouchState.Release)
        {
            return false;
        }
        return true;
    }
    public bool TouchFilter(STTouch touch)
    {
        RaycastHit fake;
        return col.Raycast(touch.ToRay(), out fake, 1000f);
    }
    bool FoodTouchFilter(STTouch touch)
    {
        // Food dragged by another handler counts only while its ray still hits the shelf.
        return TouchFilter(touch) && touch.Used && touch.UserData is FoodGameObject;
    }


    public STTouch GetFoodTouch()
    {
        return foodTouch;
    }

    public FoodGameObject GetFoodTouchFood()
    {
        if (foodTouch == null)
        {
            return null;
        }

        return foodTouch.UserData as FoodGameObject;
    }

    void Update()
    {
        if (IsClosed)
        {
            // Counts only while food is active and the shelf has never been opened; after 5
            // seconds it opens by itself, but only if the tray is closed.
            if (!HasBeenOpened && FoodController.Instance.activeFood.Count > 0)
            {
                autoOpenTimer += Time.deltaTime;
            }

            if (autoOpenTimer >= 5f && TrayController.Instance.IsClosed)
            {
                IsClosed = false;
                HasBeenOpened = true;

                if (OnShelfOpen != null)
                {
                    OnShelfOpen();
                }
            }
        }
        else
        {
            HasBeenOpened = true;
            autoOpenTimer = 0;
        }

        if (!locked)
        {
            Vector3 currentPos = trans.position;
            if (touch != null)
            {
                tapTimer += Time.deltaTime;

                Vector3 touchPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);

                // Clamped to [minX, closedX]: with orgX 0 and minX -18, a finger offset of -5
                // gives -5, and +4 clamps to 0.
                currentPos.x = Mathf.Clamp((orgX + (touchPos.x - touchOrgPos.x)), minX, closedX);
                Vector3 delta = touchPos - prevPos;
                if (delta.magnitude > 0.1f)
                {
                    dragDir = delta.x > 0 ? 1 : -1;
                }

                // Eases toward the finger at factor 20 per second, twice the rate of the free
                // return below.
                trans.position = Vector3.Lerp(trans.position, currentPos, Time.deltaTime * 20f);

                prevPos = touchPos;
            }
            else
            {
                // With no finger, the shelf settles at the end that IsClosed selects.
                currentPos.x = IsClosed ? closedX : minX;
                trans.position = Vector3.Lerp(trans.position, currentPos, Time.deltaTime * 10f);
            }
            // move food
            if (CurrentFoodGameObject != null)
            {
                // Dragging the food off the shelf collider drops it, just as lifting the finger
                // does.
                if (!TouchFilter(foodTouch))
                {
                    ReleaseFoodTouch();
                }
                else
                {
                    // The food follows the finger on a fixed plane instead of at the shelf depth.
                    Vector3 targetPos = foodTouch.ScreenPositionAtDepthOnPlane(-2f);
                    CurrentFoodGameObject.FloatTo(targetPos);
                }
            }
        }

        // camera seness
        progress = (trans.position.x - closedX) / MaxDist;
        // Panning is skipped while the fridge is open or the shelf is within 1% of closed.
        if (FridgeController.Instance.IsClosed && progress > 0.01f && GameCamera.Instance != null)
        {
            GameCamera.Instance.MoveX(progress * CameraScroll);
        }

        // Plays the open sound when progress rises past 0.1 and the close sound when it falls back
        // below it.
        if (lastProg <= 0.1f && progress > 0.1f)
        {
            SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.ShelfOpen);
        }
        else if (lastProg > 0.1f && progress <= 0.1f)
        {
            SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.ShelfClose);
        }

        lastProg = progress;
    }


    public void DropedFood()
    {
        QuickClose();
    }

    internal void Lock()
    {
        locked = true;
    }

    internal bool HasFood()
    {
        // True while a food item taken over from another touch handler is being carried by this
        // shelf.
        return foodTouch != null;
    }
}
