using UnityEngine;

/// <summary>
/// One play of an SAEffect on one of SimplyAudio's AudioSources, known by its PlayID.
/// </summary>
public class SASource
{
	public int PlayID;
	public SAEffect Effect;
	public AudioSource Source;

	// A loop keeps playing while PlayLoop is called for it each frame.
	public bool Loop;
	public int LastLoopFrame;

	// A fade lowers the volume to 0 over FadeTime seconds, then stops.
	public float FadeTime;
	public float FadeFromVolume;
}
