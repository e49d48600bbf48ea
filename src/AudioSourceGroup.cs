/*
 * Plays one clip with a cap on simultaneous starts, borrowing AudioSources from AudioManager's
 * pool and keeping them for reuse until Dispose returns them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioSourceGroup
{
	private string path;
	private int maxConcurrentSources;
	private List<AudioSource> sourcePool = new List<AudioSource>();

	public AudioSourceGroup(string path, int maxConcurrentSources = 1)
	{
		this.path = path;
		// Values below 1 are raised to 1, so 0 allows one source.
		this.maxConcurrentSources = Mathf.Max(maxConcurrentSources, 1);
	}

	public void Dispose()
	{
		foreach (var source in sourcePool)
		{
			source.Stop();
			AudioManager.Instance.ReturnAudioSourceInstance(source);
		}
	}

	public bool Play()
	{
		// Counts only sources that are playing with time still at zero, so a source past its start
		// no longer counts toward the limit.
		var activeCount = sourcePool.Count(a => a.isPlaying && a.time <= 0);

		if (activeCount < maxConcurrentSources)
		{
			AudioSource source;
			var availableSources = sourcePool.Where(a => !a.isPlaying).ToList();
			if (availableSources.Count > 0)
			{
				source = availableSources[0];
			}
			else
			{
				// Only new sources get the clip; reused ones keep it.
				source = AudioManager.Instance.GetAudioSourceInstance();
				source.clip = AudioManager.Instance.GetOrLoadClip(path);
				sourcePool.Add(source);
			}

			source.Play();
			return true;
		}

		return false;
	}
}
