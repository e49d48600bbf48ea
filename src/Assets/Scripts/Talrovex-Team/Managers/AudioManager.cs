using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Represents an action to be performed on an audio source
/// </summary>
public abstract class AudioAction
{
	protected AudioChannel channel;
	
	public AudioAction(AudioChannel channel)
	{
		this.channel = channel;
	}
	
	/// <summary>
	/// Executes the audio action
	/// </summary>
	/// <param name="manager">Audio manager instance</param>
	public abstract void Execute(AudioManager manager);
}

/// <summary>
/// Represents a volume fade action
/// </summary>
public class FadeVolume : AudioAction
{
	private const float EPSILON = 0.0001f;
	
	private float duration;
	private float volume;

	public FadeVolume(AudioChannel channel, float duration, float volume) : base(channel)
	{
		this.duration = duration;
		this.volume = volume;
	}
	
	public override void Execute(AudioManager manager)
	{
		// The target goes through the manager, so the value applied may differ from the volume
		// passed in.
		float toVolume = manager.GetVolumeForChannel(channel, volume);
		AudioChannelInfo channelInfo = manager.GetChannelInfo(channel);
		
		// Durations within EPSILON of zero set the volume at once rather than starting a tween.
		// The float compare needs the tolerance because an exact test against zero would miss
		// values like 0.00001.
		if (Math.Abs(this.duration) < EPSILON)
		{
			manager.SetVolumeForChannel(channel, toVolume);
		}
		else
		{
			// Move volume to target in the specified duration
			Go.to(channelInfo.source, duration, new GoTweenConfig().floatProp("volume", toVolume));
		}
	}
}

/// <summary>
/// Represents a looped audio effect with start/stop control, like an emmiter tone
/// </summary>
public class LoopedEffect : AudioAction
{
	public AudioSource source;
	private string track;
	private AudioManager manager;
	
	public LoopedEffect(AudioChannel channel, string track) : base(channel)
	{
		this.track = track;
	}
	
	public override void Execute(AudioManager manager)
	{
		// The manager is kept so Dispose can return the source to the same pool it came from.
		this.manager = manager;
		this.source = manager.GetAudioSourceInstance();
		source.clip = manager.GetOrLoadClip(track);
		
		// Loop and start playback
		source.loop = true;
		source.Play();

		manager.AddPlayingSource(source);
	}
	
	/// <summary>
	/// Stop playback
	/// </summary>
	public void Stop()
	{
		// Stop, Play and Dispose do nothing until Execute has assigned a source.
		if (source != null)
		{
			source.Stop();
		}
	}
	
	/// <summary>
	/// Start playback
	/// </summary>
	public void Play()
	{
		if (source != null)
		{
			source.loop = true;
			source.Play();
		}
	}
	
	/// <summary>
	/// Stop playback and return the source instance back to the pool
	/// </summary>
	public void Dispose()
	{
		if (source != null)
		{
			// Stop playback and return instance to the manager
			source.Stop();
			manager.ReturnAudioSourceInstance(source);
		}
	}
}

/// <summary>
/// Represents a pitched sound action, usually just for dynamic sounds - clicking, etc.
/// </summary>
public class PlayPitchedSound : AudioAction
{
	private string track;
	private float pitch;
	
	public PlayPitchedSound(AudioChannel channel, string track, float pitch) : base(channel)
	{
		this.track = track;
		this.pitch = pitch;
	}

	public override void Execute(AudioManager manager)
	{
		AudioSource source = manager.GetAudioSourceInstance();
		source.pitch = this.pitch;
		source.clip = manager.GetOrLoadClip(track);
		source.Play();

		manager.AddPlayingSource(source);
	}
}

/// <summary>
/// Represents a play from list action
/// </summary>
public class PlayRandomFromList : AudioAction
{
	private string[] tracks;
	private bool cancellable;

	public PlayRandomFromList(AudioChannel channel, string[] tracks, bool cancellable = false) : base(channel)
	{
		this.tracks = tracks;
		this.cancellable = cancellable;
	}

	public override void Execute(AudioManager manager)
	{
		// The integer Range excludes its upper bound, so the index runs 0 to Length-1. An empty
		// array throws here.
		string randomTrack = tracks[UnityEngine.Random.Range(0, tracks.Length)];
		manager.Play(channel, randomTrack, cancellable);
	}
}

/// <summary>
/// Represents a delayed play action
/// </summary>
public class PlayDelayed : AudioAction
{
	private string track;
	private float delay;

	public PlayDelayed(AudioChannel channel, string track, float delay) : base(channel)
	{
		this.track = track;
		this.delay = delay;
	}
	
	public override void Execute(AudioManager manager)
	{
		// Start delay coroutine
		CoroutineManager.Instance.StartCoroutine(DelayedExecute(manager, this.delay));
	}

	/// <summary>
	/// Delay coroutine
	/// </summary>
	private IEnumerator DelayedExecute(AudioManager manager, float delay)
	{
		// WaitForSeconds counts scaled time, so a time scale of zero holds the play indefinitely.
		yield return new WaitForSeconds(delay);
		manager.Play(channel, track, false);
	}
}

/// <summary>
/// Manages cross-fading between a new track and an already playing
/// </summary>
public class CrossFade : AudioAction
{
	private string track;
	private float fadeInDuration;
	private float fadeOutDuration;
	private float delay;

	public CrossFade(AudioChannel channel, string track, float fadeInDuration, float fadeOutDuration, float delay = 0) : base(channel)
	{
		this.track = track;
		this.fadeInDuration = fadeInDuration;
		this.fadeOutDuration = fadeOutDuration;
		this.delay = delay;
	}
	
	public override void Execute(AudioManager manager)
	{
		AudioChannelInfo channelInfo = manager.GetChannelInfo(channel);
		// The completion handler only receives the tween, so the manager travels on customData.
		GoTween tween = Go.to(channelInfo.source, fadeOutDuration, new GoTweenConfig().floatProp("volume", 0f));
		tween.customData = manager;
		tween.setOnCompleteHandler(OnFadeOutComplete);
	}

	private void OnFadeOutComplete(AbstractGoTween tween)
	{
		AudioManager manager = tween.customData as AudioManager;
		// Stop currently playing track
		manager.Stop(channel);
		
		// Delay and play
		CoroutineManager.Instance.StartCoroutine(DelayedPlay(manager, delay));
	}

	private IEnumerator DelayedPlay(AudioManager manager, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		// Set volume + play new track
		manager.SetVolumeForChannel(channel, 0f);
		manager.Play(channel, track);
		
		// Fade in new track
		manager.Execute(new FadeVolume(channel, fadeInDuration, 1f));
	}
}

/// <summary>
/// Play
/// </summary>
public class AudioCallback : MonoBehaviour
{
	public AudioChannel channel = AudioChannel.Effects;

	public void Play(string path)
	{
		AudioManager.Instance.Play(channel, path);
	}
	
	public void Play(AudioClip clip)
	{
		AudioManager.Instance.Play(channel, clip);
	}
}
