// Stand-in for Unity's ParticleSystem: playing state, start size and colour, and the particles a script hands it; nothing is emitted or drawn.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 velocity { get; set; }
		}

		[SerializeField] private float m_StartSize = 1f;
		[SerializeField] private Color m_StartColor = Color.white;
		private bool playing;
		private Particle[] particles = new Particle[0];

		public float startSize
		{
			get { return this.m_StartSize; }
			set { this.m_StartSize = value; }
		}

		public Color startColor
		{
			get { return this.m_StartColor; }
			set { this.m_StartColor = value; }
		}

		/// True from Play until Stop (systems loop, as Unity's default).
		public bool isPlaying
		{
			get { return this.playing; }
		}

		public int particleCount
		{
			get { return this.particles.Length; }
		}

		public void Play()
		{
			this.Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in this.Systems(withChildren))
			{
				system.playing = true;
			}
		}

		public void Stop()
		{
			this.Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in this.Systems(withChildren))
			{
				system.playing = false;
			}
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in this.Systems(withChildren))
			{
				system.particles = new Particle[0];
			}
		}

		/// Playing, or still holding particles (here or, with children, in a child system).
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem system in this.Systems(withChildren))
			{
				// Particles never age here, so a stopped system still holding some stays alive
				// until cleared; in Unity they die as their lifetimes end.
				if (system.playing || system.particles.Length > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// Copies the live particles into the array; returns how many were copied.
		public int GetParticles(Particle[] particles)
		{
			int count = Math.Min(particles.Length, this.particles.Length);
			Array.Copy(this.particles, particles, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			this.particles = new Particle[Math.Min(size, particles.Length)];
			Array.Copy(particles, this.particles, this.particles.Length);
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? this.GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
