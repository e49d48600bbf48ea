// Stand-in for Unity's AudioSource: holds clip, volume, pitch, mute and loop, and whether it is playing; nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private AudioClip m_Clip;
		[SerializeField] private float m_Volume = 1f;
		[SerializeField] private float m_Pitch = 1f;
		[SerializeField] private bool m_Mute;
		[SerializeField] private bool m_Loop;
		private bool playing;
		private float playStart;

		public AudioClip clip
		{
			get { return this.m_Clip; }
			set { this.m_Clip = value; }
		}

		public float volume
		{
			get { return this.m_Volume; }
			set { this.m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return this.m_Pitch; }
			set { this.m_Pitch = value; }
		}

		public bool mute
		{
			get { return this.m_Mute; }
			set { this.m_Mute = value; }
		}

		public bool loop
		{
			get { return this.m_Loop; }
			set { this.m_Loop = value; }
		}

		/// True from Play until Stop while there is a clip; a clip that does not loop ends once its length has passed.
		public bool isPlaying
		{
			get
			{
				if (!this.playing || this.m_Clip == null)
				{
					return false;
				}
				return this.m_Loop || Time.unscaledTime - this.playStart < this.m_Clip.length;
			}
		}

		/// Seconds into the clip: 0 when stopped, wrapping round while looping.
		public float time
		{
			get
			{
				if (!this.isPlaying)
				{
					return 0f;
				}
				float elapsed = Time.unscaledTime - this.playStart;
				return this.m_Loop && this.m_Clip.length > 0f ? elapsed % this.m_Clip.length : elapsed;
			}
		}

		public void Play()
		{
			this.playing = true;
			this.playStart = Time.unscaledTime;
		}

		public void Stop()
		{
			this.playing = false;
		}

		/// A one-shot plays over the source's own clip and does not change what the source is playing.
		public void PlayOneShot(AudioClip clip)
		{
		}
	}
}
