/*
 * Simulates the liquid in a glass. A surface transform rises toward state.filledPercent, and a
 * per-instance material gets wave phase, wave height, color, water fraction and mask scroll every
 * frame. Fill, FillWater, FillWaterTo and AddSpiceTaste change the LiquidState struct, and most of
 * them refresh lastFill, which briefly raises wave intensity. The state is copied from
 * FoodController.Instance in Start and written back in OnDestroy and after spicing, so it outlives
 * this component. Any nonzero level under MinimumFillPercent drains through EmptyContents until
 * the state resets. LiquidState also rates the contents for a character reaction.
 */
using UnityEngine;
using System.Collections.Generic;

public class Liquid : MonoBehaviour
{
    const float TimeSpeed = 8f;       // Speed of the waves
    /// <summary>
    /// Local height the surface rises above orgPos.y when full.
    /// </summary>
    const float MaxY = 7.624663f;      
    const float MaxWaveHeight = 0.4f;   // Max height of the waves
    /// <summary>
    /// The empty surface sits this far below orgPos.y. Update hides the renderer within 0.025 of
    /// that point.
    /// </summary>
    const float padding = 0.48f;
    /// <summary>
    /// Seconds after the last fill over which the curve input falls from 1 to 0.
    /// </summary>
    const float AfterMath = 2.5f;
    /// <summary>
    /// Water fraction added per FillWater call.
    /// </summary>
    const float waterFillAmount = 0.004f;
    /// <summary>
    /// The first pour into an empty glass jumps to this level. Update drains any nonzero level
    /// below it.
    /// </summary>
    const float MinimumFillPercent = 0.16f;
    /// <summary>
    /// EmptyContents snaps the level to zero at or below this value, and OnDestroy raises smaller
    /// nonzero levels up to it.
    /// </summary>
    const float MinimumEmptyPercent = 0.06f;
     
    Renderer rend;                              // The attatched mesh renderer
    Material mat;                               // The material attached to the renderer
    int _WaveHeight;                            // Shader ID for WaveHeight
    int _Color;                                 // Shader ID for Color
    int _TimeStep;                              // Shader ID for TimeStep
    int _P;                                     // Shader ID for Water level percent
    int _UvTimeStep;                            // Shader ID for Mask sliding

    /// <summary>
    /// Wave phase in radians, wrapped to [0, 2π).
    /// </summary>
    float t;

    int _Height;                                // Shader ID for the containter height

    private Transform trans;
    private Vector3 orgPos;
    /// <summary>
    /// Time of the last pour or surface nudge. It feeds the after-pour wave surge in Update.
    /// </summary>
    private float lastFill;
    private float intencity;
    public AnimationCurve IntencityCurve;

    public ParticleSystem OverfillParticleSystem;

    public Color WaterColor;
    private Color currentColor;

    [HideInInspector]
    public LiquidState state;

    private FoodController fc;

    /// <summary>
    /// Set while draining, which makes the surface follow its target eight times faster.
    /// </summary>
    private bool emptyingFlag;

    private SASource waterPouringLoopSource;
    /// <summary>
    /// For 0.5 s after pouring onto pure water, the color chases this value quickly instead of
    /// hue-blending slowly.
    /// </summary>
    private Color forceColor;
    private bool forceColorActive;
    private float forceColorTimer;
       
    void Start()
    {
        trans = transform;
        orgPos = trans.localPosition;

        rend = renderer;
        // A private copy of the shared material, so per-glass SetFloat/SetColor calls leave the
        // asset untouched. OnDestroy destroys it.
        rend.material = mat = new Material(rend.sharedMaterial);

        _WaveHeight = Shader.PropertyToID("_WaveHeight");
        _Color = Shader.PropertyToID("_Color");
        _TimeStep = Shader.PropertyToID("_TimeStep");
        _Height = Shader.PropertyToID("_Height");
        _P = Shader.PropertyToID("_P");
        _UvTimeStep = Shader.PropertyToID("_UvTimeStep");

        t = 0;
        uvT = 0;

        fc = FoodController.Instance;
        if (FoodController.Instance != null)
        {
            state = FoodController.Instance.LiquidState;
        }
        currentColor = state.colorTarget;

        Vector3 p = trans.localPosition;
        // filledPercent 0 puts the surface at orgPos.y - padding and 1 at orgPos.y + MaxY; for
        // example, 0.5 gives orgPos.y + 3.572.
        p.y = orgPos.y - padding + state.filledPercent * (MaxY + padding);
        trans.localPosition = p;

        // A far-past value, so tn in Update starts at 0 and no pour surge shows on load.
        lastFill = -1000;
    }

    void OnDestroy()
    {

        if (FoodController.Instance != null)
        {
            // A stored level of 0.03 is saved as 0.06.
            if (state.filledPercent > 0 && state.filledPercent < MinimumEmptyPercent)
            {
                state.filledPercent = MinimumEmptyPercent;
            }
            FoodController.Instance.LiquidState = state;
        }
        Destroy(mat);
    }

    void Update()
    {
        // move liquid surface up and down
        Vector3 pos = trans.localPosition;
        // Eases a fraction of the remaining gap each frame. At 60 fps that is about 8% normally
        // and about 67% while emptying.
        pos.y = Mathf.Lerp(pos.y, orgPos.y - padding + (state.filledPercent * (MaxY + padding)), emptyingFlag ? (40f * Time.deltaTime) : (5f * Time.deltaTime));

        trans.localPosition = pos;

        rend.enabled = pos.y - (orgPos.y - padding) > 0.025f;

        float dt = Time.time - lastFill;
        // tn is 1 at the moment of a fill, 0.5 after 1.25 s and 0 from 2.5 s on.
        float tn = Mathf.Clamp01((AfterMath - dt) / AfterMath);

        // A base that grows with level plus the curve's surge. For example, a half-full glass
        // gives 0.1 + curve(tn). This intensity drives both wave speed and height.
        intencity = (0.2f * state.filledPercent) + IntencityCurve.Evaluate(tn);
        t += Time.deltaTime * TimeSpeed * intencity;
        // Advances at 2% of the wave phase rate and is wrapped to [0, 1) below for the mask slide.
        uvT += Time.deltaTime * TimeSpeed * intencity * 0.02f;

        float uvDt = Mathf.Repeat(uvT, 1f);
        t = Mathf.Repeat(t, 2 * Mathf.PI);

        if (forceColorActive)
        {
            forceColorTimer += Time.deltaTime;
            if (forceColorTimer >= 0.5f)
            {
                forceColorActive = false;
            }
            // Also overwrites colorTarget, so the forced color is kept when the state is saved.
            state.colorTarget = currentColor = Color.Lerp(currentColor, forceColor, 10 * Time.deltaTime);
        }

        Color c = currentColor;
        // Alpha moves toward the water alpha in proportion to the water fraction. At waterPercent
        // 1 it is exactly WaterColor.a.
        c.a = Mathf.Lerp(currentColor.a, WaterColor.a, state.waterPercent);
        
        mat.SetFloat(_TimeStep, t);
        mat.SetFloat(_WaveHeight, MaxWaveHeight * intencity);
        mat.SetColor(_Color, c);
        mat.SetFloat(_P, state.waterPercent);
        mat.SetFloat(_UvTimeStep, uvDt);

        // Runs every frame while the level sits between 0 and MinimumFillPercent, so a pour that
        // stops early drains away.
        if (state.filledPercent != 0f && state.filledPercent < MinimumFillPercent)
        {
            EmptyContents();
        }
    }

    /// <summary>
    /// Called once per frame of a juicer pour. An empty glass starts at MinimumFillPercent in the
    /// given color with no water. Each call adds 0.005 level and removes 0.04 water fraction. From
    /// 0.16, it takes 168 calls to reach 1.
    /// </summary>
    public void Fill(Color color)
    {
        if (state.filledPercent <= 0f)
        {
            state.waterPercent = 0;
            state.filledPercent = MinimumFillPercent;
            state.colorTarget = currentColor = color;
            state.empty = false;
        }
        else
        {
            // waterPercent stays at 1 only until a Fill call subtracts 0.04, so this usually arms
            // the forced color on the first pour onto pure water.
            if(state.waterPercent >= 1f)
            {
                forceColorTimer = 0f;
                forceColorActive = true;
                forceColor = color;
            }
        }
        DrinkingGlass.WasUpdated = true;
        lastFill = Time.time;
        emptyingFlag = false;
        state.filledPercent = Mathf.Clamp01(state.filledPercent + 0.005f);
        state.waterPercent = Mathf.Clamp01(state.waterPercent - 0.04f);

        HSBColor hsb1 = HSBColor.FromColor(currentColor);
        HSBColor hsb2 = HSBColor.FromColor(color);
        // A slow hue blend: 0.2 × dt, about 0.33% per frame at 60 fps.
        HSBColor hsbMix = HSBColor.Lerp(hsb1, hsb2, 0.2f * Time.deltaTime);
        state.colorTarget = currentColor = hsbMix.ToColor();
        // Clamp01 returns exactly 1 at the top, so the exact comparison holds, and every call at
        // full overflows again.
        if (state.filledPercent == 1f)
        {
            OverFlow();
        }
    }

    /// <summary>
    /// Tap counterpart of Fill. An empty glass starts as pure water. Each call adds 0.005 level and
    /// 0.004 water fraction and keeps the tap loop sound going.
    /// </summary>
    public void FillWater()
    {
        waterPouringLoopSource = SimplyAudio.Instance.PlayLoop(GameAudioHub.Instance.WaterTapLoop, waterPouringLoopSource);
        if (state.filledPercent == 0f)
        {
            state.waterPercent = 1f;
            state.filledPercent = MinimumFillPercent;
            state.colorTarget = currentColor = WaterColor;
            state.empty = false;
        }
        DrinkingGlass.WasUpdated = true;
        lastFill = Time.time;
        emptyingFlag = false;
        state.filledPercent = Mathf.Clamp01(state.filledPercent + 0.005f);
        state.waterPercent = Mathf.Clamp01(state.waterPercent + waterFillAmount);

        // Once the glass is more than half water, the food list held by FoodController is emptied.
        if (state.waterPercent > 0.5f)
        {
            fc.ClearLiquidFood();
        }

        if (state.filledPercent == 1f)
        {
            OverFlow();
        }
    }

    /// <summary>
    /// Sets the level directly to p as pure water, with no gradual fill.
    /// </summary>
    internal void FillWaterTo(float p)
    {
        state.colorTarget = currentColor = WaterColor;
        state.waterPercent = 1f;
        state.filledPercent = p;
        state.waterPercent = Mathf.Clamp01(state.waterPercent + waterFillAmount);
        lastFill = Time.time;
    }

    public Color GetColor()
    {
        return currentColor;
    }

    /// <summary>
    /// Tints the root system and every child system with the current color, then emits one
    /// particle. Fill and FillWater call this on each frame the glass is full.
    /// </summary>
    void OverFlow()
    {
        if (OverfillParticleSystem != null)
        {
            ParticleSystem[] systems = OverfillParticleSystem.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < systems.Length; i++)
            {
                systems[i].startColor = currentColor;
            }

            OverfillParticleSystem.startColor = currentColor;
            OverfillParticleSystem.Emit(1);
        }
    }

    /// <summary>
    /// Only restarts the after-pour wave surge.
    /// </summary>
    public void MoveSurface()
    {
        lastFill = Time.time;
    }

    /// <summary>
    /// Ignored on an empty glass. Otherwise the spice is passed to every liquid food and added to
    /// the matching level: salt at 0.01 × multiplier, the others at 0.05 × multiplier, each clamped
    /// to [0, 1].
    /// </summary>
    public void AddSpiceTaste(SpiceTaste taste, float multiplier)
    {
        if (state.filledPercent == 0)
        {
            return;
        }
        foreach (FoodInstance f in fc.liquidFood)
        {
            f.RootAddSpiceTaste(taste, multiplier);
        }

        bool overSpice = false;
        float old;
        switch (taste)
        {
            case SpiceTaste.SALT:
                old = state.Salty;
                state.Salty = Mathf.Clamp01(state.Salty + multiplier * (0.01f));
                // The reaction fires only on the call that crosses 1. For example, pepper at 0.98
                // plus 0.05 clamps to 1 and triggers it, and later calls do not, until Reset.
                if (old < 1 && state.Salty >= 1)
                {
                    overSpice = true;
                }
                break;
            case SpiceTaste.PEPPER:
                old = state.Peppery;
                state.Peppery = Mathf.Clamp01(state.Peppery + multiplier * (0.05f));
                if (old < 1 && state.Peppery >= 1)
                {
                    overSpice = true;
                }
                break;
            case SpiceTaste.HOT_SAUCE:
                old = state.Hot;
                state.Hot = Mathf.Clamp01(state.Hot + multiplier * (0.05f));
                if (old < 1 && state.Hot >= 1)
                {
                    overSpice = true;
                }
                break;
            case SpiceTaste.LEMON:
                old = state.Sour;
                state.Sour = Mathf.Clamp01(state.Sour + multiplier * (0.05f));
                if (old < 1 && state.Sour >= 1)
                {
                    overSpice = true;
                }
                break;
            case SpiceTaste.KETCHUP:
                old = state.Ketchup;
                state.Ketchup = Mathf.Clamp01(state.Ketchup + multiplier * (0.05f));
                if (old < 1 && state.Ketchup >= 1)
                {
                    overSpice = true;
                }
                break;
            case SpiceTaste.DRESSING:
                old = state.Dressing;
                state.Dressing = Mathf.Clamp01(state.Dressing + multiplier * (0.05f));
                if (old < 1 && state.Dressing >= 1)
                {
                    overSpice = true;
                }
                break;
            case SpiceTaste.SOY:
                old = state.Soy;
                state.Soy = Mathf.Clamp01(state.Soy + multiplier * (0.05f));
                if (old < 1 && state.Soy >= 1)
                {
                    overSpice = true;
                }
                break;
        }

        if (CharacterController.Instance != null && overSpice)
        {
            CharacterController.Instance.ReactToOverSpice(taste, null, this.transform, true);
        }

        // state is a struct copy, so it must be written back to keep the change.
        FoodController.Instance.LiquidState = state;
    }

    /// <summary>
    /// Moves the color 2% toward the splat color and keeps the current alpha.
    /// </summary>
    internal void AddSplatColor(Color color)
    {
        Color next = Color.Lerp(currentColor, color, 0.02f);
        next.a = currentColor.a;
        state.colorTarget = currentColor = next;
    }

    /// <summary>
    /// Drains 0.5 of the level per second. Called every frame from Update, it takes about 0.2 s to
    /// go from 0.16 to the 0.06 snap, then resets the state and clears the liquid food.
    /// </summary>
    internal void EmptyContents()
    {
        lastFill = Time.time;
        emptyingFlag = true;

        state.filledPercent -= 0.5f * Time.deltaTime;

        if(state.filledPercent <= MinimumEmptyPercent)
        {
            state.filledPercent = 0f;
        }
        if (state.filledPercent <= 0)
        {
            state.Reset();
            fc.ClearLiquidFood();
        }
    }
    float uvT;

    [System.Serializable]
    public struct LiquidState
    {
        public bool empty;
        public Color colorTarget;
        public float filledPercent;
        public float waterPercent;
        public float Salty;
        public float Peppery;
        public float Hot;
        public float Sour;
        public float Soy;
        public float Ketchup;
        public float Dressing;
        /// <summary>
        /// Back to an empty glass with a white target color and no spices.
        /// </summary>
        public void Reset()
        {
            empty = true;
            colorTarget = Color.white;
            filledPercent = 0f;
            waterPercent = 0f;
            Salty = 0f;
            Peppery = 0f;
            Hot = 0f;
            Sour = 0f;
            Soy = 0f;
            Ketchup = 0f;
            Dressing = 0f;
        }

        /// <summary>
        /// Content variety is checked first: 6 or more distinct blueprints gives FAINT, 4–5 gives
        /// SPIT_OUT and 3 gives CONFUSED. After that come spices. All seven present gives FAINT.
        /// Three or more full, or any full Soy, Ketchup or Dressing, gives CONFUSED. Otherwise the
        /// first full one among Salty, Peppery, Hot and Sour decides. For example, Salty 1 and Hot
        /// 1 gives SALTY.
        /// </summary>
        public FoodValue EvaluateOverSpice()
        {
            int contentCount = 0;
            if (FoodController.Instance != null && FoodController.Instance.liquidFood != null)
            {
                List<FoodBlueprint> blueprints = new List<FoodBlueprint>();
                foreach (FoodInstance item in FoodController.Instance.liquidFood)
                {
                    // Counts each blueprint once, however many foods came from it.
                    if (!blueprints.Contains(item.OriginBlueprint))
                    {
                        blueprints.Add(item.OriginBlueprint);
                    }
                }
                contentCount = blueprints.Count;
            }

            if(contentCount>=6)
            {
                return FoodValue.FAINT;
            }
            else if(contentCount >= 4)
            {
                return FoodValue.SPIT_OUT;
            }
            else if(contentCount >= 3)
            {
                return FoodValue.CONFUSED;
            }

            int spiceCount = GetSpiceCount();
            bool newSpiceOveride = GetNewSpiceOveride();
            int spiceFullCount = GetSpiceFullCount();

            if (spiceCount == 7)
            {
                return FoodValue.FAINT;
            }
            else if (spiceCount >= 3 && spiceFullCount >= 3)
            {
                return FoodValue.CONFUSED;
            }
            else if (newSpiceOveride)
            {
                return FoodValue.CONFUSED;
            }
            else
            {
                if (Salty >= 1)
                {
                    return FoodValue.SALTY;
                }
                else if (Peppery >= 1)
                {
                    return FoodValue.PEPPERY;
                }
                else if (Hot >= 1)
                {
                    return FoodValue.HOT;
                }
                else if (Sour >= 1)
                {
                    return FoodValue.SOUR;
                }
                else
                {
                    return FoodValue.IGNORE;
                }
            }
        }

        /// <summary>
        /// True when any of Soy, Ketchup or Dressing is at 1.
        /// </summary>
        private bool GetNewSpiceOveride()
        {
            if (Soy >= 1)
            {
                return true;
            }
            if (Ketchup >= 1)
            {
                return true;
            }
            if (Dressing >= 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Number of the seven spices above zero, 0 to 7.
        /// </summary>
        public int GetSpiceCount()
        {
            int count = 0;
            if (Salty > 0)
            {
                count++;
            }
            if (Peppery > 0)
            {
                count++;
            }
            if (Hot > 0)
            {
                count++;
            }
            if (Sour > 0)
            {
                count++;
            }
            if (Soy > 0)
            {
                count++;
            }
            if (Ketchup > 0)
            {
                count++;
            }
            if (Dressing > 0)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Number of the seven spices at 1.
        /// </summary>
        private int GetSpiceFullCount()
        {
            int count = 0;
            if (Salty >= 1)
            {
                count++;
            }
            if (Peppery >= 1)
            {
                count++;
            }
            if (Hot >= 1)
            {
                count++;
            }
            if (Sour >= 1)
            {
                count++;
            }
            if (Soy >= 1)
            {
                count++;
            }
            if (Ketchup >= 1)
            {
                count++;
            }
            if (Dressing >= 1)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Number of spices at or above the evaluation's matching threshold.
        /// </summary>
        public int GetSpicesPassedCount(CharacterFoodEvaluation foodEvaluation)
        {
            int count = 0;
            if (Salty >= foodEvaluation.SaltThreshold)
            {
                count++;
            }
            if (Peppery >= foodEvaluation.PepperThreshold)
            {
                count++;
            }
            if (Hot >= foodEvaluation.HotThreshold)
            {
                count++;
            }
            if (Sour >= foodEvaluation.SourThreshold)
            {
                count++;
            }
            if (Soy >= foodEvaluation.SoyThreshold)
            {
                count++;
            }
            if (Ketchup >= foodEvaluation.KetchupThreshold)
            {
                count++;
            }
            if (Dressing >= foodEvaluation.DressingThreshold)
            {
                count++;
            }
            return count;
        }
    }
}
