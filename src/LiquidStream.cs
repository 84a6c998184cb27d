/*
 * Drives the juicer's pour stream. Pouring code calls StreamFood each frame, which records the
 * time and color. Update treats the stream as running while the last recorded call is under 0.5 s
 * old. While running it starts the particles and animation, blends the color, fills the liquid and
 * pins the impact and stream end to the liquid's height. When the stream goes stale it stops;
 * after 0.8 s it hides the mesh and arms a new run.
 */
using UnityEngine;



public class LiquidStream : SingleBehaviour<LiquidStream>
{
    public ParticleSystem ImpactPS;
    public ParticleSystem StreamPS;
    public ParticleSystem MixPS;
    public ParticleSystem PuffPS;
    public SkinnedMeshRenderer render;


    public Transform StreamEnd;

    public Liquid liquid;
    public JuicerSplash juicerLiquid;
    Animation anim;

    Color colorTarget;
    /// <summary>
    /// Starts in the past, so the stream begins stopped.
    /// </summary>
    float lastStreamTime = -1f;
    bool running;
    bool firstRun;

    Material mat;
    int _Color;
    void Start()
    {
        anim = animation;

        running = false;
        firstRun = true;

        juicerController = JuicerController.Instance;
        render.material = mat = new Material(render.sharedMaterial);
        _Color = Shader.PropertyToID("_Color");
    }

    void OnDestroy()
    {
        Destroy(mat);
    }

    Color currentColor;

    SASource waterStreamLoopSource;
    private bool smallStream;
    private float firstRunTime;

    private JuicerController juicerController;

    void Update()
    {

        float dt = Time.time - lastStreamTime;
        if (dt < 0.5f)
        {
            if (!running)
            {
                running = true;

                ImpactPS.Play();
                StreamPS.Play();
                MixPS.Play();

                // The start clip plays at once, and idle is queued to follow it.
                anim.CrossFadeQueued("StreamStart", 0.12f, QueueMode.PlayNow);
                anim.CrossFadeQueued("StreamIdle", 0.12f, QueueMode.CompleteOthers);
            }

            currentColor = Color.Lerp(currentColor, colorTarget, 20f * Time.deltaTime);
            
            mat.SetColor(_Color, currentColor);
            // Particles use the stream color blended halfway to white.
            Color lerped = Color.Lerp(currentColor, Color.white,0.5f);

            ImpactPS.startColor = lerped;
            StreamPS.startColor = lerped;
            MixPS.startColor = lerped;

            liquid.Fill(currentColor);

            float yVal = liquid.transform.position.y;

            Vector3 topPos = ImpactPS.transform.position;
            topPos.y = yVal;
            ImpactPS.transform.position = topPos;

            topPos = StreamEnd.transform.position;
            topPos.y = yVal;
            StreamEnd.transform.position = topPos;
            
        }
        else
        {
            if (running)
            {
                running = false;
                ImpactPS.Stop();
                StreamPS.Stop();
                MixPS.Stop();
                anim.CrossFadeQueued("StreamEnd", 0.12f, QueueMode.CompleteOthers);
            }
        }

        // Runs every frame, so the juicer keeps the last stream color after stopping.
        juicerLiquid.UpdateColor(currentColor);

        if (running)
        {
            waterStreamLoopSource = SimplyAudio.Instance.PlayLoop(GameAudioHub.Instance.JuicerPourLoop, waterStreamLoopSource);
        }

        // Arms a new run, so the next StreamFood captures the color and size again.
        if (dt > 0.8f)
        {
            firstRun = true;
            render.enabled = false;
        }
    }

    public void Puff()
    {
        PuffPS.Emit(1);
    }

    public void StopRotation()
    {
        juicerLiquid.StopRotation();
    }

    /// <summary>
    /// The first call of a run fixes the starting color, the stream size and the start time.
    /// </summary>
    public void StreamFood(Color color, float totalArea = 0f)
    {
        if (firstRun)
        {
            firstRun = false;
            currentColor = color;
            smallStream = totalArea < juicerController.SmallStreamArea;
            render.enabled = true;
            firstRunTime = Time.time;
            juicerLiquid.StartRotation();
        }

        // A small stream refreshes lastStreamTime only in the frame its run starts, so it runs
        // about 0.5 s and then restarts after 0.8 s of quiet.
        if (!smallStream || Time.time - firstRunTime==0f)
        {
            lastStreamTime = Time.time;
        }
        colorTarget = color;
    }
}
