using UnityEngine;

/// <summary>
/// Represents data for a script-defined entry in the audio map
/// </summary>
[System.Serializable]
public class AudioChannelInfo
{
	public AudioChannel channel;
	public string id;

	/// <summary>
	/// FadeVolume and CrossFade tween the volume of this source.
	/// </summary>
	public AudioSource source;
}
