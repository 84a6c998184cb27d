using UnityEngine;
using System.Collections;

/// <summary>
/// A particle effect that ParticleHub places, colours and fires.
/// </summary>
public class ParticleEffect : MonoBehaviour
{
	[HideInInspector]
	public Transform trans;

	// Set on Awake, so an effect can fire in the frame it is made, before its Start.
	protected void Awake()
	{
		trans = transform;
	}

	// SliceSplashEffect's Start runs this first; nothing is left to set up.
	public void Start()
	{
	}

	public virtual IEnumerator Fire(Vector3 pos, Color color, Quaternion rot)
	{
		trans.position = pos;
		trans.rotation = rot;
		ParticleSystem ps = particleSystem;
		if (ps != null)
		{
			ps.startColor = color;
			ps.Play();
		}
		yield break;
	}
}
