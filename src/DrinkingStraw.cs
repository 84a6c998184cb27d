/*
 * Moves a straw toward the character's mouth and drives sipping from the glass. Update first
 * measures how close the straw's mid joint is to the mouth centre. After DrinkDelay in range and
 * an accepted cc.Drink(), it empties the glass each frame from DrinkForRealDelay until 1.2 s of
 * sipping, then forces a get-out phase. The rest of Update places the tip, bends the mid joint
 * sideways and stretches the straw to the mouth only while really drinking; CanDrink reports
 * whether the get-out phase is over.
 */
using UnityEngine;
using System.Collections;

public class DrinkingStraw : SingleBehaviour<DrinkingStraw>
{
    /// <summary>
    /// Distance from the mid joint to the mouth that starts the drink timer; once drinking, 4.5 is
    /// used so small movements keep contact.
    /// </summary>
    private const float DrinkingRange = 2.5f;
    private Transform trans;
    private CharacterController cc;
    private DrinkingGlass dg;
    /// <summary>
    /// Seconds spent in range; sipTime counts only seconds of accepted drinking.
    /// </summary>
    private float drinkTime;
    private float sipTime;

    public float DrinkDelay = 0.25f;
    public float DrinkForRealDelay = 0.25f;

    public Transform bottomJoint;
    public Transform midJoint;
    private Vector3 midOrg;
    private Vector3 targetPos;
    private Vector3 targetPosTarget;
    private bool isDrinkingForReal;
    /// <summary>
    /// Current tip distance from the mid joint; it eases back to 2 when not drinking.
    /// </summary>
    private float StrawLength = 2f;
    private float StrawLengthTarget;

    private CharacterEyesController cec;

    void Start()
    {
        cec = CharacterEyesController.Instance;
        cc = CharacterController.Instance;
        dg = DrinkingGlass.Instance;
        trans = transform;
        midOrg = midJoint.localPosition;
        StartCoroutine(UpdateTarget());
    }

    /// <summary>
    /// Sets both targets at once so the tip starts at the mouth rather than easing in from the
    /// origin.
    /// </summary>
    private IEnumerator UpdateTarget()
    {
        // yes, yield twice, we havn't spawned or initialised yet.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        targetPosTarget = cec.MouthCenter;
        targetPos = targetPosTarget;
    }

    /// <summary>
    /// Set when a sip ends or is cut off; blocks drinking until the glass is released or one second
    /// passes.
    /// </summary>
    private bool needsToGetOut;
    private float getOutTimer;
    /// <summary>
    /// Mouth position captured when drinking starts; range is then measured against it, so mouth
    /// movement doesn't end the sip.
    /// </summary>
    private Vector2 storedCP;

    public void Update()
    {
        var mp = (Vector2)cec.MouthCenter;

        if (needsToGetOut)
        {
            getOutTimer += Time.deltaTime;

            if (dg.GotTouch() == false || getOutTimer > 1f)
            {
                needsToGetOut = false;
            }

            isDrinkingForReal = false;
        }
        else
        {
            var dif = Vec2.New(midJoint.position) - mp;

            if (isDrinkingForReal)
            {
                dif = Vec2.New(midJoint.position) - storedCP;
            }

            if (dif.magnitude < (isDrinkingForReal ? 4.5f : DrinkingRange))
            {
                drinkTime += Time.deltaTime;
                // cc.Drink() is called only once DrinkDelay has passed, because && short-circuits.
                if (drinkTime > DrinkDelay && cc.Drink())
                {
                    // WE're drinking!
                    if (isDrinkingForReal == false)
                    {
                        storedCP = mp;
                    }

                    isDrinkingForReal = true;

                    sipTime += Time.deltaTime;
                    // With the default 0.25 s delay the glass empties every frame from 0.25 s to
                    // 1.2 s of sipTime; past 1.2 s the sip ends and every timer resets.
                    if (sipTime > DrinkForRealDelay)
                    {
                        if (sipTime < 1.2f)
                        {
                            dg.EmptyLiquid();
                        }
                        else
                        {
                            // Finished, the straw has to get out of the mouth.
                            needsToGetOut = true;
                            getOutTimer = 0f;

                            drinkTime = 0f;
                            sipTime = 0f;
                            isDrinkingForReal = false;
                        }
                    }
                }
                else
                {
                    // Drink refused: the sip resets, but drinkTime keeps counting so the next
                    // frame tries again.
                    sipTime = 0f;
                    isDrinkingForReal = false;
                }
            }
            else
            {
                // Out of range while holding a filled glass, the character stops drinking, and a
                // sip already started forces the get-out phase.
                if (dg.GotDrink())
                {
                    if (isDrinkingForReal == false || cc.CanDrink())
                    {
                        cc.QuitDrinking();
                    }
                    if (sipTime > 0f)
                    {
                        needsToGetOut = true;
                        getOutTimer = 0f;
                    }
                }

                drinkTime = 0f;
                sipTime = 0f;
                isDrinkingForReal = false;
            }
        }
        var glassEmpty = dg.liquid.state.filledPercent == 0f;

        // The mouth is tracked only during real drinking with liquid left; otherwise the tip keeps
        // its last target.
        if (dg.GotTouch() && isDrinkingForReal && glassEmpty == false)
        {
            targetPosTarget = cec.MouthCenter;
        }

        targetPos = Vector3.Lerp(targetPos, targetPosTarget, 30f * Time.deltaTime);

        var sp = midJoint.position;

        var diff = targetPos - sp;

        var lp = midOrg;

        // Pushes the mid joint opposite the target's x offset by a fifth of it; e.g. a target 5
        // units to the right shifts the joint 1 unit left of rest.
        var sideShift = diff.x / 10f;

        lp.x += sideShift * -2f;

        midJoint.localPosition = lp;



        StrawLengthTarget = (midJoint.position - targetPos).magnitude;

        // Reaches all the way to the mouth only when held, drinking, not getting out and not
        // empty; otherwise it eases back to length 2.
        StrawLength = Mathf.Lerp(StrawLength, (dg.GotTouch() && isDrinkingForReal && needsToGetOut == false && glassEmpty == false) ? StrawLengthTarget : 2f, 20f * Time.deltaTime);

        sp = midJoint.position;
        trans.position = sp + diff.normalized * StrawLength;

        // The mid joint faces the tip, the bottom joint faces the mid joint, and the tip copies
        // the mid joint's rotation.
        midJoint.rotation = Quaternion.LookRotation(trans.position - midJoint.position, Vector3.up);

        bottomJoint.rotation = Quaternion.LookRotation(midJoint.position - bottomJoint.position, Vector3.up);
        trans.rotation = midJoint.rotation;
    }

    internal bool CanDrink()
    {
        return !needsToGetOut;
    }
}
