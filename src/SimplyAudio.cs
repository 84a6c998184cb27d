using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays SAEffects on a pool of AudioSources on this object, grown as needed. Each play gets a
/// fresh PlayID (from 1, so an unset id of 0 names nothing).
/// </summary>
public class SimplyAudio : SingleBehaviour<SimplyAudio>
{
	private List<AudioSource> sources = new List<AudioSource>();
	private List<SASource> playing = new List<SASource>();
	private int lastPlayID;

	/// <summary>
	/// Starts one of the effect's clips. A pitch of -1 plays at the normal pitch.
	/// </summary>
	public SASource PlayEffect(SAEffect effect, float volume = 1f, float pitch = -1f)
	{
		Forget();
		AudioSource source = null;
		foreach (AudioSource s in sources)
		{
			if (!s.isPlaying)
			{
				source = s;
				break;
			}
		}
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			sources.Add(source);
		}

		source.clip = effect.Clips[Random.Range(0, effect.Clips.Length)];
		source.volume = volume;
		source.pitch = pitch == -1f ? 1f : pitch;
		source.loop = false;
		source.Play();

		SASource sa = new SASource();
		sa.PlayID = ++lastPlayID;
		sa.Effect = effect;
		sa.Source = source;
		playing.Add(sa);
		return sa;
	}

	/// <summary>
	/// Keeps a loop of the effect playing while it is called each frame: the first call starts it,
	/// later calls with the returned source keep it alive. It stops a frame after the calls stop.
	/// </summary>
	public SASource PlayLoop(SAEffect effect, SASource source)
	{
		if (source == null || source.Effect != effect || !playing.Contains(source) || !source.Source.isPlaying)
		{
			source = PlayEffect(effect);
			source.Source.loop = true;
			source.Loop = true;
		}
		source.LastLoopFrame = Time.frameCount;
		return source;
	}

	public void FadeOutEffectByPlayId(int playID, float time)
	{
		SASource sa = Find(playID);
		if (sa != null)
		{
			StopSource(sa, time);
		}
	}

	public void StopEffectByPlayId(int playID)
	{
		SASource sa = Find(playID);
		if (sa != null)
		{
			StopSource(sa, 0f);
		}
	}

	/// <summary>
	/// Stops the source at once, or fades it out over fade seconds.
	/// </summary>
	public void StopSource(SASource source, float fade)
	{
		if (!playing.Contains(source))
		{
			return;
		}
		if (fade > 0f)
		{
			if (source.FadeTime == 0f)
			{
				source.FadeFromVolume = source.Source.volume;
			}
			source.FadeTime = fade;
		}
		else
		{
			source.Source.Stop();
			playing.Remove(source);
		}
	}

	void Update()
	{
		Forget();
		for (int i = playing.Count - 1; i >= 0; i--)
		{
			SASource sa = playing[i];
			// A loop not called in the last frame has lost its callers.
			if (sa.Loop && sa.LastLoopFrame < Time.frameCount - 1)
			{
				sa.Source.Stop();
				playing.RemoveAt(i);
			}
			else if (sa.FadeTime > 0f)
			{
				sa.Source.volume -= sa.FadeFromVolume * Time.deltaTime / sa.FadeTime;
				if (sa.Source.volume <= 0f)
				{
					sa.Source.Stop();
					playing.RemoveAt(i);
				}
			}
		}
	}

	// Drops the plays whose clip has ended, so that their ids name nothing when the source is reused.
	void Forget()
	{
		playing.RemoveAll(sa => !sa.Source.isPlaying);
	}

	SASource Find(int playID)
	{
		Forget();
		foreach (SASource sa in playing)
		{
			if (sa.PlayID == playID)
			{
				return sa;
			}
		}
		return null;
	}
}
