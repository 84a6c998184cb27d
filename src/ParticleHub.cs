using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's particle effects, one per field. A field starts as the prefab; its first FireEffect
/// puts a live instance in its place.
/// </summary>
public class ParticleHub : SingleBehaviour<ParticleHub>
{
	public ParticleEffect CombineEffect;
	public ParticleEffect FoodSmoke;

	public ParticleEffect CharacterSneeze;
	public ParticleEffect CharacterCameraSneeze;
	public ParticleEffect CharacterChew;
	public ParticleEffect CharacterChewSaliva;
	public ParticleEffect CharacterSpit1;
	public ParticleEffect CharacterSpit2;
	public ParticleEffect CharacterHotFoodSmoke;
	public ParticleEffect CharacterThirsty;
	public ParticleEffect CharacterHotSpicy;
	public ParticleEffect CharacterSour;
	public ParticleEffect CharacterSweat;
	public ParticleEffect CharacterBurp;

	private HashSet<ParticleEffect> liveEffects = new HashSet<ParticleEffect>();

	public void FireEffect(ref ParticleEffect effect, Vector3 pos)
	{
		ParticleEffect live = Live(ref effect);
		Fire(live, pos, OwnColor(live), 0, live.trans.rotation);
	}

	public void FireEffect(ref ParticleEffect effect, Vector3 pos, int burst)
	{
		ParticleEffect live = Live(ref effect);
		Fire(live, pos, OwnColor(live), burst, live.trans.rotation);
	}

	public void FireEffect(ref ParticleEffect effect, Vector3 pos, Quaternion rot, Color color)
	{
		Fire(Live(ref effect), pos, color, 0, rot);
	}

	public void FireEffect(ref ParticleEffect effect, Vector3 pos, Color color, int burst, Quaternion rot)
	{
		Fire(Live(ref effect), pos, color, burst, rot);
	}

	// The first use of a field brings its prefab into the scene and stores the instance in the field.
	ParticleEffect Live(ref ParticleEffect effect)
	{
		if (!liveEffects.Contains(effect))
		{
			effect = (ParticleEffect)Instantiate(effect);
			liveEffects.Add(effect);
		}
		return effect;
	}

	// Without a colour the effect keeps its own.
	Color OwnColor(ParticleEffect effect)
	{
		return effect.particleSystem != null ? effect.particleSystem.startColor : Color.white;
	}

	void Fire(ParticleEffect effect, Vector3 pos, Color color, int burst, Quaternion rot)
	{
		StartCoroutine(effect.Fire(pos, color, rot));
		if (burst > 0 && effect.particleSystem != null)
		{
			effect.particleSystem.Emit(burst);
		}
	}
}
