/*
 * Animates the liquid material in the glass by scrolling shader offsets. StartRotation ramps a
 * speed up along LiquidUpSpeedCurve, and StopRotation switches it to ramp down along
 * LiquidDownSpeedCurve. Once a curve is set, Update pushes the colour and both offsets to the
 * material every frame.
 */
using UnityEngine;

public class JuicerSplash : MonoBehaviour
{
    public Renderer GlassLiquid;

    private Material glassLiquidMat;

    private float glassLiquidUpMaxSpeed = 2f;
    private float glassLiquidY;
    private float glassLiquidInitialY;
    private float glassLiquidX;
    private float glassLiquidSpeed;

    public float UpDuration;
    private float liquidDurationMultiplier;

    public AnimationCurve LiquidUpSpeedCurve;
    public AnimationCurve LiquidDownSpeedCurve;

    private float liquidGlassAnimationTime;
    private AnimationCurve currentHorizontalCurve;

    public float DownDuration;

    private int liquidOnJuicerX;
    private int liquidOnJuicerY;
    private int liquidOnJuicerColor;

    private Color currentColor;

    void Start()
    {
        glassLiquidMat = GlassLiquid.material;

        // Vertical offset at rest; it falls toward 0 as the speed nears its maximum.
        glassLiquidInitialY = 0.25f;
        glassLiquidY = glassLiquidInitialY;

        liquidOnJuicerX = Shader.PropertyToID("_Offset_X");
        liquidOnJuicerY = Shader.PropertyToID("_Offset_Y");
        liquidOnJuicerColor = Shader.PropertyToID("_TintColor");
    }

    void Update()
    {
        if (currentHorizontalCurve != null)
        {
            // Time is normalised by the duration: a multiplier of 1/UpDuration makes it reach 1
            // after UpDuration seconds.
            liquidGlassAnimationTime += Time.deltaTime * liquidDurationMultiplier;
            glassLiquidSpeed = Mathf.Lerp(glassLiquidSpeed, currentHorizontalCurve == LiquidUpSpeedCurve ? glassLiquidUpMaxSpeed : 0f, currentHorizontalCurve.Evaluate(liquidGlassAnimationTime));
            // A speed of 1 out of a maximum of 2 gives y 0.125, and a speed of 0 gives the full
            // 0.25.
            glassLiquidY = (1 - glassLiquidSpeed / glassLiquidUpMaxSpeed) * glassLiquidInitialY;
            glassLiquidX += glassLiquidSpeed * Time.deltaTime;

            glassLiquidMat.SetColor(liquidOnJuicerColor, currentColor);
            glassLiquidMat.SetFloat(liquidOnJuicerY, glassLiquidY);
            glassLiquidMat.SetFloat(liquidOnJuicerX, glassLiquidX);
        }
    }

    public void UpdateColor(Color currentColor)
    {
        this.currentColor = currentColor;
    }

    public void StartRotation()
    {
        liquidGlassAnimationTime = 0f;
        currentHorizontalCurve = LiquidUpSpeedCurve;
        liquidDurationMultiplier = 1f / UpDuration;
    }

    public void StopRotation()
    {
        // Only the up phase can switch to down, so repeated calls do nothing.
        if (currentHorizontalCurve == LiquidUpSpeedCurve)
        {
            liquidGlassAnimationTime = 0f;
            currentHorizontalCurve = LiquidDownSpeedCurve;
            liquidDurationMultiplier = 1f / DownDuration;
        }
    }
}
