/*
 * Lets the player drag a drinking glass along the table by touch and, once released, lets it fall,
 * bounce and slide back to rest. OnTouch claims a press that hits the glass collider and lets go
 * of it on Release. Update then does one of two things: it follows the touch with smoothing, tilt
 * and spill particles, or it runs a simple fall and friction step. The static lastX carries the
 * horizontal position from one glass instance to the next, and the static WasUpdated makes the
 * next Start drop the glass in from above.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrinkingGlass : SingleBehaviour<DrinkingGlass>
{
    /// <summary>
    /// Added to gravity each second while released; gravity itself is a per-frame y step, so this
    /// is in units per frame per second.
    /// </summary>
    private const float GravityVelocity = -1.8f;
    /// <summary>
    /// Lower clamp for gravity; its negation, 2, is the upper clamp.
    /// </summary>
    private const float MaxGravity = -2f;
    private Transform trans;
    private Collider col;
    public Liquid liquid;
    public Collider StrawCollider;
    public ParticleSystem slipLeft;
    public ParticleSystem slipRight;
    public Transform limitLeft;
    public Transform limitRight;
    private STTouch touch;
    private Vector3 orgPos;
    /// <summary>
    /// Vertical step added to the position each frame while released; copied from the drag velocity
    /// so a glass let go while moving up is tossed.
    /// </summary>
    private float gravity;
    /// <summary>
    /// Horizontal bounds in world space, computed in Start from the two limit transforms.
    /// </summary>
    private float minX;
    private float maxX;
    /// <summary>
    /// Offset from the touch point to the glass, so grabbing off-centre doesn't snap the pivot to
    /// the finger.
    /// </summary>
    private Vector3 touchOffset;
    private Vector3 lastPos;
    /// <summary>
    /// Per-frame displacement while dragged; after release its x keeps sliding and decays to zero.
    /// </summary>
    private Vector3 velocity;
    public static bool WasUpdated;
    private SASource draggingOnTable;

    /// <summary>
    /// -999 means no glass has been destroyed yet; otherwise Start restores this local x.
    /// </summary>
    private static float lastX = -999f;

    void Start()
    {
        trans = transform;
        col = collider;

        if (lastX != -999f)
        {
            trans.localPosition = new Vector3(lastX, trans.localPosition.y, trans.localPosition.z);
        }

        orgPos = trans.position;
        // Limits sit 2 units inside the projected limit points, e.g. a left limit at x = -10 gives
        // minX = -8.
        minX = GetPoint(limitLeft) + 2f;
        maxX = GetPoint(limitRight) - 2f;

        SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.GLASS);

        // An empty glass is hidden, but orgPos, limits and the touch delegate are already set up.
        if (FoodController.Instance.LiquidState.filledPercent == 0f)
        {
            gameObject.SetActive(false);
        }
        else if (WasUpdated)
        {
            WasUpdated = false;

            // Easing in from the top
            var TempPos = trans.position;
            // With gravity already at -1 per frame, the glass drops about a unit per frame and is
            // stopped at orgPos.y by the fall branch.
            TempPos.y += 2f;
            trans.position = TempPos;

            gravity = -1f;
            CharacterController.Instance.ReactToSpawnLiquid(transform);
        }
    }

    /// <summary>
    /// Returns the x where the camera ray through t meets the plane z = glass z, so limit markers
    /// at another depth still line up on screen.
    /// </summary>
    private float GetPoint(Transform t)
    {
        var vp = GameCamera.Instance.camera.WorldToViewportPoint(t.position);
        var ray = GameCamera.Instance.camera.ViewportPointToRay(vp);
        var p = new Plane(Vector3.forward, new Vector3(0f, 0f, trans.position.z));
        float dist;
        p.Raycast(ray, out dist);
        return ray.GetPoint(dist).x;
    }

    void OnDestroy()
    {
        if (trans != null)
        {
            // Saved for the next glass instance's Start.
            lastX = trans.localPosition.x;
        }

        if (SimplyTouch.Instance != null)
        {
            SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    public void OnTouch(List<STTouch> touches)
    {
        if (touch == null)
        {
            // Only a press whose ray hits the glass collider is taken; Used and UserData mark it
            // as owned by the glass.
            touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, TouchFilter);
            if (touch != null)
            {
                touch.Used = true;
                touch.UserData = this;
                var pos = touch.ScreenPositionAtDepthOnPlane(orgPos.z);
                touchOffset = trans.position - pos;
                // Lift glass higher if player is touching closer to the top, to avoid it hiding underneath their finger.
                float upTouchT = Mathf.Clamp01((pos.y - (collider.bounds.center.y - 2f)) / 4f);
                float liftAmmount = upTouchT * FoodController.Instance.liftOffset;
                touchOffset.y += liftAmmount;
                // Seeds lastPos so the first drag frame measures velocity against the grab target.
                lastPos = pos + touchOffset;
            }
        }
        else
        {
            // The touch is dropped only on Release; on the next frame Update switches to the fall
            // branch.
            if (touch.State == STTouchState.Release)
            {
                touch = null;
            }
        }
    }

    private bool TouchFilter(STTouch touch)
    {
        RaycastHit hit;
        return col.Raycast(touch.ToRay(), out hit, 1000f);
    }

    void Update()
    {
        if (touch != null)
        {
            var pos = touch.ScreenPositionAtDepthOnPlane(orgPos.z) + touchOffset;
            var tp = trans.position;

            pos.x = Mathf.Clamp(pos.x, minX, maxX);

            // Vector2.Lerp moves only x and y, so z is restored from orgPos next; at 60 fps the
            // factor is about 0.17 of the remaining distance.
            tp = Vector2.Lerp(tp, pos, 10f * Time.deltaTime);
            // The glass can't be dragged below its rest height.
            tp.y = Mathf.Max(tp.y, orgPos.y);
            tp.z = orgPos.z;
            velocity = tp - lastPos;

            // Clunks when this frame brings the glass down onto rest height from above; volume
            // scales with the step size.
            if (lastPos.y > orgPos.y && tp.y <= orgPos.y)
            {
                // Clunk on table/end of screen
                SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.GlassHitTable, velocity.magnitude * 2f, -1f);
            }

            lastPos = tp;
            trans.position = tp;

            if (velocity.magnitude > 0.1f)
            {
                liquid.MoveSurface();
                // Spills only when moving sideways faster than 0.1 per frame while at least 98%
                // full, emitting on the side of motion.
                if (Mathf.Abs(velocity.x) > 0.1f && liquid.state.filledPercent >= 0.98f)
                {
                    if (velocity.x < 0f)
                    {
                        slipLeft.startColor = liquid.GetColor();
                        slipLeft.Emit(1);
                    }
                    else
                    {
                        slipRight.startColor = liquid.GetColor();
                        slipRight.Emit(1);
                    }
                }
            }

            // Up to 25 degrees of tilt: an x step of 0.4 gives 10 degrees, and steps beyond ±1 are
            // clamped; resting on the table keeps it upright.
            var targetAngle = Mathf.Clamp(velocity.x, -1f, 1f) * 25f;

            if (tp.y == orgPos.y)
            {
                targetAngle = 0f;
            }

            var r = trans.eulerAngles;
            r.z = Mathf.LerpAngle(r.z, targetAngle, 20f * Time.deltaTime);
            trans.eulerAngles = r;

            // Hands the last vertical motion to the fall branch for when the touch ends.
            gravity = velocity.y;
        }
        else
        {
            // gravity
            gravity = Mathf.Clamp(gravity + GravityVelocity * Time.deltaTime, MaxGravity, -MaxGravity);
            var pos = trans.position;
            pos.y += gravity;

            var movingLeft = velocity.x < 0f;
            // Moves velocity.x toward zero by deltaTime and stops at zero instead of crossing
            // sign; a zero velocity stays zero.
            velocity.x -= 1f * Time.deltaTime * (movingLeft ? -1f : 1f);
            if (movingLeft ? velocity.x > 0f : velocity.x < 0f)
            {
                velocity.x = 0f;
            }

            pos.x += velocity.x;
            pos.x = Mathf.Clamp(pos.x, minX, maxX);

            if (pos.y < orgPos.y)
            {
                pos.y = orgPos.y;
                // Bounce: reverses and keeps 20%, e.g. -0.5 becomes 0.1, so repeated landings fade
                // out.
                gravity *= -0.2f;

                // Clunks only for bounces of at least 0.025 and not on frames of 0.09 s or longer.
                if (gravity >= 0.025f && Time.deltaTime < 0.09f)
                {
                    // Clunk on table/end of screen
                    SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.GlassHitTable, gravity * 2f, -1f);
                }
            }

            trans.position = pos;

            var r = trans.eulerAngles;
            r.z = Mathf.LerpAngle(r.z, 0f, 20f * Time.deltaTime);
            trans.eulerAngles = r;
        }
    }

    /// <summary>
    /// True while held and not empty; GotDrinkOnly drops the touch condition.
    /// </summary>
    public bool GotDrink()
    {
        return (touch != null) && (liquid.state.filledPercent != 0f);
    }

    public bool GotDrinkOnly()
    {
        return liquid.state.filledPercent != 0f;
    }

    internal void EmptyLiquid()
    {
        liquid.EmptyContents();
    }

    internal bool GotTouch()
    {
        return touch != null;
    }
}
