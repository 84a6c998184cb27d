/*
 * Animates a hose jet as a chain of joints from the nozzle root to the tip. Hose touch and release
 * events set the target width and start or stop the particles. Each LateUpdate moves the root to
 * the nozzle root, scrolls the texture and snaps this object to WaterTip. It then eases the middle
 * joints along the straight root-to-tip line and eases every joint's width toward the target.
 * While the water is on, the bubbles follow half a unit down this object's up axis.
 */
using UnityEngine;

public class WaterEndPoint : MonoBehaviour
{

	public float MaxBottomXOffset;
	public Transform WaterTip;
	public Transform[] LerpingWaterJoints;
	public Transform[] AllJoints;
	public Transform WaterRoot;
	private Transform tran;

	public Transform Nozzle;
	public Transform NozzleRoot;

	public Material WaterMaterial;
	public ParticleSystem ParticleEffect;
    public ParticleSystem ParticleBubblesInsideGlassEffect;

	private Vector3 originalLocalPosition;
	private Vector3 originalPosition;
	public int LerpX;
	private int _TilingAndOffset;
	public float TextureScrollSpeed;
	public Renderer WaterTextureRenderer;

	// Use this for initialization
	void Start() {
		tran = this.transform;
		this.originalLocalPosition = tran.localPosition;
		this.originalPosition = tran.position;

		// Replaces the assigned material with a copy, so scrolling stays per instance. OnDestroy
		// destroys the copy.
		this.WaterMaterial = new Material(WaterMaterial);
		WaterTextureRenderer.material = WaterMaterial;

		this._TilingAndOffset = Shader.PropertyToID("_TilingAndOffset");

		Hose hose = Nozzle.GetComponent<Hose>();
		hose.OnHoseReleased += OnHoseReleased;
		hose.OnHoseTouched += OnHoseTouched;
	}

    void OnDestroy()
    {
        Hose hose = Nozzle.GetComponent<Hose>();
        hose.OnHoseReleased -= OnHoseReleased;
        hose.OnHoseTouched -= OnHoseTouched;
        Destroy(WaterMaterial);
    }

	void OnHoseTouched()
	{
		targetScale = 1.0f;
		ParticleEffect.Play();
		ParticleBubblesInsideGlassEffect.Play();
	}

	void OnHoseReleased()
	{
		targetScale = 0f;
		ParticleEffect.Stop();
        ParticleBubblesInsideGlassEffect.Stop();
	}

	/// <summary>
	/// Falls from 1. Once below −1 it gains 1, so −1.02 becomes −0.02.
	/// </summary>
	private float textureScrollValue = 1.0f;
	private float targetScale;

	void LateUpdate()
	{
		WaterRoot.position = NozzleRoot.position;

		textureScrollValue -= TextureScrollSpeed * Time.deltaTime;

		if (textureScrollValue < -1f)
		{
			textureScrollValue += 1f;
		}
		WaterMaterial.SetVector(_TilingAndOffset, new Vector4(1f, 1f, textureScrollValue, 0f));

		// The object is snapped to the tip but keeps its last local z, which eases toward 0, so
		// the end of the jet settles in the glass plane.
		float lastLocalZ = tran.localPosition.z;
		tran.position = WaterTip.position;

		Vector3 goalLocalPos = tran.localPosition;
		goalLocalPos.z = 0;

		tran.localPosition = Vector3.Lerp(new Vector3(goalLocalPos.x, goalLocalPos.y, lastLocalZ), goalLocalPos, Time.deltaTime * 15f);

		Vector3 rootToTip = tran.position - WaterRoot.position;
		Vector3 normalizedRootToTip = rootToTip.normalized;
		float rootToTipMagnitude = rootToTip.magnitude;

		for (int i = 0; i < LerpingWaterJoints.Length; i++)
		{
			// Even spacing between root and tip. With three joints the fractions are 0.25, 0.5 and
			// 0.75.
			float lerpAmount = (i + 1f) / (LerpingWaterJoints.Length + 1);
			Vector3 goalPos = WaterRoot.position + normalizedRootToTip * (lerpAmount * rootToTipMagnitude);
			// Joints nearer the root ease faster. With three joints the rates are 45, 30 and 15 ×
			// dt.
			LerpingWaterJoints[i].position = Vector3.Lerp(LerpingWaterJoints[i].position, goalPos, Time.deltaTime * (LerpingWaterJoints.Length - i) * 15f);
		}

		foreach (var joint in AllJoints)
		{
			Vector3 scale = joint.localScale;
			// Only width and depth change; y is left alone.
			scale.x = targetScale;
			scale.z = targetScale;
			joint.localScale = Vector3.Lerp(joint.localScale, scale, Time.deltaTime * 15f);
		}

        if (targetScale > 0f)
        {
            Vector3 bubblesPos = this.transform.position - this.transform.up * 0.5f;
            // Keeps the bubbles' own z.
            bubblesPos.z = ParticleBubblesInsideGlassEffect.transform.position.z;
            ParticleBubblesInsideGlassEffect.transform.position = bubblesPos;
            // Applies this object's world rotation, tilted 90° about x, as local angles.
            ParticleBubblesInsideGlassEffect.transform.localEulerAngles = this.transform.eulerAngles + Vector3.right * 90;
        }
	}
}
