using UnityEngine;

/// <summary>
/// A sound: one of its clips is picked at random each time it plays.
/// </summary>
[System.Serializable]
public class SAEffect
{
	public AudioClip[] Clips;
}
