using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
	public enum EnabledAudioLevel
	{
		ALL,
		MUSIC,
		EFFECTS,
		NO_AUDIO
	}

	private const string MUTED_PLAYER_PREF_KEY = "muted";
	
	private const float INIT_DELAY = 0.1f;

#pragma warning disable 0649
	public AudioMixer mainMixer;
	public List<AudioChannelInfo> channelInfos;
	public string masterVolumeId;
	public AudioSource sfxInstance;
#pragma warning restore 0649
	
	private static AudioManager instance;
	public static AudioManager Instance
	{
		get { return instance; }
	}

	private readonly Dictionary<AudioChannel, AudioChannelInfo> channels = new Dictionary<AudioChannel, AudioChannelInfo>();
	private readonly List<AudioSource> audioSources = new List<AudioSource>();
	private readonly Dictionary<string, AudioClip> audioClipCache = new Dictionary<string,AudioClip>();
	private readonly Stack<AudioSource> audioSourcePool = new Stack<AudioSource>();

	public bool IsMuted { get; private set; }
	

	#pragma warning disable 0414
	private bool iL2CPPMode = false;
	#pragma warning restore 0414


	public Action OnInitialised;

	public void Awake()
	{
		#if ENABLE_IL2CPP || UNITY_IPHONE || UNITY_ANDROID || UNITY_EDITOR_64 || UNITY_WEBGL
		iL2CPPMode = true;
		#else
		iL2CPPMode = false;
		#endif
		
		if (instance == null) 
		{
			instance = this;
		}

		foreach (var channelInfo in channelInfos)
		{
			RegisterChannel(channelInfo.channel, channelInfo);
		}
		AudioLevel = EnabledAudioLevel.ALL;

		StartCoroutine(DelayedInit(INIT_DELAY));
	}
	
	private void RegisterChannel(AudioChannel channel, AudioChannelInfo channelInfo)
	{
		if (channels.ContainsKey(channel))
		{
			LogUtils.LogWarning(string.Format("Already registered channel {0}", channel), LogUtils.Categories.GENERAL);
		}
		channels.Add(channel, channelInfo);
	}

	public EnabledAudioLevel AudioLevel { get; set; }

	/// <summary>Determine if audio is enabled for the the passed in audio level.</summary>
	/// <param name="level">The audio level to check if we are in.</param>
	public bool IsAudioEnabledForLevel(EnabledAudioLevel level)
	{
		return (AudioLevel == EnabledAudioLevel.ALL) || (level == AudioLevel);
	}

	private IEnumerator DelayedInit(float delay)
	{
		yield return new WaitForSeconds(delay);

		if (PlayerPrefs.HasKey(MUTED_PLAYER_PREF_KEY))
		{
			IsMuted = PlayerPrefs.GetInt(MUTED_PLAYER_PREF_KEY) == 1;
		}
		else
		{
			IsMuted = false;
		}
		Mute(IsMuted);

		foreach (var channel in channels.Keys)
		{
			SetVolumePreference(channel, GetVolumePreference(channel));
		}

		if (OnInitialised != null)
		{
			OnInitialised();
		}
	}

	public AudioChannelInfo GetChannelInfo(AudioChannel channel)
	{
		if (channels.ContainsKey(channel))
		{
			return channels[channel];
		}

		return null;
	}

	public void AddPlayingSource(AudioSource source)
	{
		audioSources.Add(source);
	}

	public AudioSource GetPlayingSource(string name)
	{
		foreach (var source in audioSources)
		{
			if (source.name == name)
			{
				return source;
			}
		}

		return null;
	}

	public void Mute(bool isMuted)
	{
		IsMuted = isMuted;
		
		GetChannelInfo(AudioChannel.Music).source.mute = isMuted;
		GetChannelInfo(AudioChannel.Effects).source.mute = isMuted;
		
		if (!iL2CPPMode)
		{
			mainMixer.SetFloat(masterVolumeId, AudioUtils.LinearToDecibel(isMuted ? 0f : 1f));
		}

		PlayerPrefs.SetInt(MUTED_PLAYER_PREF_KEY, isMuted ? 1 : 0);	
	}

	public void Execute(AudioAction action)
	{
		action.Execute(Instance);
	}

	public void PlayEffect(string path, bool createAudioInstance = false)
	{ 
		Play(AudioChannel.Effects, path, createAudioInstance);
	}

	public void PlayMusic(string path)
	{
		Play(AudioChannel.Music, path);
	}

	public void Play(AudioChannel channel, string path, bool createAudioInstance = false)
	{
		var clip = GetOrLoadClip(path);
		
		if (clip != null)
		{
			Play(channel, clip, createAudioInstance);
		}
	}

	public void Play(AudioChannel channel, AudioClip clip, bool createAudioInstance = false)
	{ 
		if (createAudioInstance)
		{
			var sfxAudioSource = GetAudioSourceInstance();
			sfxAudioSource.clip = clip;
			sfxAudioSource.name = clip.name;
			
			audioSources.Add(sfxAudioSource);
			sfxAudioSource.Play();
		}
		else
		{
			var channelInfo = GetChannelInfo(channel);
			if (channelInfo != null && channelInfo.source != null)
			{
				if (channelInfo.source.loop)
				{
					if (Instance.IsAudioEnabledForLevel(EnabledAudioLevel.MUSIC))
					{
						PlayLoopClip(channelInfo.source, clip);
					}
				}
				else
				{
					PlayOneShotClip(channelInfo.source, clip);
				}
			}
		}
	}
	
	public void StopChannel(AudioChannel channel)
	{
		var channelInfo = GetChannelInfo(channel);
		if ((channelInfo != null) && (channelInfo.source != null))
		{
			channelInfo.source.Stop();
		}		
	}

	public void RestartChannel(AudioChannel channel)
	{
		var channelInfo = GetChannelInfo(channel);
		if ((channelInfo != null) && (channelInfo.source != null))
		{
			channelInfo.source.Play();
		}
	}

	private void PlayOneShotClip(AudioSource source, AudioClip clip)
	{
		if (clip != null)
		{
			source.PlayOneShot(clip);
		}
	}
	
	private void PlayLoopClip(AudioSource source, AudioClip clip)
	{
		if (Instance.IsAudioEnabledForLevel(EnabledAudioLevel.MUSIC))
		{
			source.Stop();

			source.clip = clip;
			source.Play();
		}
	}

	public void Stop(string name)
	{
		var source = GetPlayingSource(name);
		if (source != null)
		{
			source.Stop();
		}
	}

	public void Stop(AudioChannel channel)
	{
		var channelInfo = GetChannelInfo(channel);
		if (channelInfo != null)
		{
			channelInfo.source.Stop();
			channelInfo.source.clip = null;
		}
	}

	public AudioClip GetOrLoadClip(string path)
	{
		AudioClip clip;
		if (audioClipCache.ContainsKey(path))
		{
			clip = audioClipCache[path];
		}
		else
		{
			clip = Resources.Load<AudioClip>(path) ?? TokenAssetManager.LoadAsset<AudioClip>(path);

			if (clip != null)
			{
				audioClipCache.Add(path, clip);
			}
		}
		return clip;
	}

	public AudioSource GetAudioSourceInstance()
	{
		AudioSource sfxAudioSource = null;
		
		if (audioSourcePool.Count > 0)
		{
			sfxAudioSource = audioSourcePool.Pop();
		}
		else
		{
			sfxAudioSource = Instantiate(sfxInstance);
			sfxAudioSource.volume = GetChannelInfo(AudioChannel.Effects).source.volume;
			sfxAudioSource.transform.SetParent(transform);
		}

		return sfxAudioSource;
	}

	public void ReturnAudioSourceInstance(AudioSource audioSource)
	{
		audioSource.Stop();
		audioSource.loop = false;
		audioSourcePool.Push(audioSource);
	}
	
	public float GetVolumeForChannel(AudioChannel channel, float volume)
	{
		var preferenceVolume = Instance.GetPlayerPreferenceVolume(channel);
		return Mathf.Min(preferenceVolume, volume);
	}

	public void SetVolumeForChannel(AudioChannel channel, float volume)
	{
		var preferenceVolume = Mathf.Min(Instance.GetPlayerPreferenceVolume(channel), volume);
		var channelInfo = GetChannelInfo(channel);
		channelInfo.source.volume = preferenceVolume;
	}

	public float GetVolumePreference(AudioChannel channel)
	{
		var channelInfo = GetChannelInfo(channel);
		float volume;

		if (iL2CPPMode)
		{
			if (PlayerPrefs.HasKey(channelInfo.id))
			{
				volume = PlayerPrefs.GetFloat(channelInfo.id);
			}
			else
			{
				volume = channelInfo.source.volume;
			}
		}
		else
		{
			if (PlayerPrefs.HasKey(channelInfo.id))
			{
				volume = PlayerPrefs.GetFloat(channelInfo.id);
			}
			else
			{
				float preferenceVolume;
				mainMixer.GetFloat(channelInfo.id, out preferenceVolume);
				volume = AudioUtils.DecibelToLinear(preferenceVolume);
			}
		}

		if (float.IsNaN(volume))
		{
			volume = 0f;
		}

		return volume;
	}
	
	public void SetVolumePreference(AudioChannel channel, float volume)
	{
		var channelInfo = GetChannelInfo(channel);

		if (iL2CPPMode)
		{
			channelInfo.source.volume = volume;
		}
		else
		{
			var preferenceVolume = AudioUtils.LinearToDecibel(volume);
			mainMixer.SetFloat(channelInfo.id, preferenceVolume);
		}
		PlayerPrefs.SetFloat(channelInfo.id, volume);
	}

	public float GetPlayerPreferenceVolume(AudioChannel channel)
	{
		var channelInfo = GetChannelInfo(channel);
		return PlayerPrefs.HasKey(channelInfo.id) ? PlayerPrefs.GetFloat(channelInfo.id) : 1f;
	}

	private void Update()
	{
		// Iterate over the sources in reverse order so removal is easy.
		for (var i = audioSources.Count - 1; i >= 0; i--)
		{
			var source = audioSources[i];
			
			if (!source.isPlaying)
			{
				audioSources.Remove(source);
				ReturnAudioSourceInstance(source);
			}
		}
	}
}
