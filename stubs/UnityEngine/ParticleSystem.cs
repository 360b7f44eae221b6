// Stand-in for UnityEngine.ParticleSystem (Unity 4 shape): a plain particle simulation with no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
	// Particles are born at the system's position moving along its forward axis (emissionRate a
	// second while playing, or by Emit), age with the scaled game time and die at the end of their
	// lifetime; a system that does not loop stops emitting after its duration. The system catches
	// up whenever it is asked.
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float size { get; set; }
			public float rotation { get; set; }
			public float angularVelocity { get; set; }
			public Vector3 axisOfRotation { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public Color32 color { get; set; }
			public uint randomSeed { get; set; }
		}

		private List<Particle> m_lstParticles = new List<Particle>();
		private bool m_bPlaying;
		private bool m_bPaused;
		private bool m_bAwoken;
		private float m_fTime;
		private float m_fLastTime = -1f;
		private float m_fEmitDebt;
		/// <summary>
		/// The duration and start size are fixed at 5 seconds and 1 here, with no properties.
		/// Unity's ParticleSystem exposes duration read-only and startSize for reading and writing.
		/// </summary>
		private float m_fDuration = 5f;
		private float m_fStartSize = 1f;
		private uint m_nNextSeed = 1;

		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public int maxParticles { get; set; } = 1000;
		public float playbackSpeed { get; set; } = 1f;
		public float gravityModifier { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;

		public float time
		{
			get { Simulate(); return m_fTime; }
			set { Simulate(); m_fTime = value; }
		}

		public bool isPlaying { get { Simulate(); return m_bPlaying && !m_bPaused; } }
		public bool isPaused { get { Simulate(); return m_bPaused; } }
		public bool isStopped { get { Simulate(); return !m_bPlaying && !m_bPaused; } }
		public int particleCount { get { Simulate(); return m_lstParticles.Count; } }

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem cSystem in Systems(withChildren))
			{
				cSystem.Simulate();
				if (!cSystem.m_bPlaying)
				{
					cSystem.m_fTime = 0f;
					cSystem.m_fEmitDebt = 0f;
				}
				cSystem.m_bPlaying = true;
				cSystem.m_bPaused = false;
			}
		}

		// Emission stops; the living particles live on.
		public void Stop()
		{
			foreach (ParticleSystem cSystem in Systems(true))
			{
				cSystem.Simulate();
				cSystem.m_bPlaying = false;
				cSystem.m_bPaused = false;
				cSystem.m_fTime = 0f;
			}
		}

		public void Pause()
		{
			foreach (ParticleSystem cSystem in Systems(true))
			{
				cSystem.Simulate();
				if (cSystem.m_bPlaying)
				{
					cSystem.m_bPaused = true;
				}
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem cSystem in Systems(withChildren))
			{
				cSystem.Simulate();
				cSystem.m_lstParticles.Clear();
			}
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		// Still emitting, or particles still living.
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem cSystem in Systems(withChildren))
			{
				cSystem.Simulate();
				if (cSystem.m_bPlaying || cSystem.m_lstParticles.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		public void Emit(int count)
		{
			Simulate();
			for (int i = 0; i < count; i++)
			{
				EmitOne(0f);
			}
		}

		public int GetParticles(Particle[] particles)
		{
			Simulate();
			int nCount = Mathf.Min(particles.Length, m_lstParticles.Count);
			m_lstParticles.CopyTo(0, particles, 0, nCount);
			return nCount;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			Simulate();
			m_lstParticles.Clear();
			int nCount = Mathf.Min(Mathf.Min(size, particles.Length), maxParticles);
			for (int i = 0; i < nCount; i++)
			{
				m_lstParticles.Add(particles[i]);
			}
		}

		private List<ParticleSystem> Systems(bool withChildren)
		{
			List<ParticleSystem> lstSystems = new List<ParticleSystem>();
			lstSystems.Add(this);
			if (withChildren)
			{
				foreach (ParticleSystem cChild in GetComponentsInChildren<ParticleSystem>())
				{
					if (cChild != this)
					{
						lstSystems.Add(cChild);
					}
				}
			}
			return lstSystems;
		}

		private void EmitOne(float fAge)
		{
			if (m_lstParticles.Count >= maxParticles || fAge >= startLifetime)
			{
				return;
			}
			Particle p = new Particle();
			p.velocity = transform.forward * startSpeed;
			p.position = transform.position + p.velocity * fAge;
			p.size = m_fStartSize;
			p.lifetime = startLifetime - fAge;
			p.startLifetime = startLifetime;
			p.color = startColor;
			p.randomSeed = m_nNextSeed++;
			m_lstParticles.Add(p);
		}

		// Brings the system up to the current game time.
		private void Simulate()
		{
			if (!m_bAwoken && gameObject.activeInHierarchy && !gameObject.IsAsset)
			{
				// play on awake, the first time the system is seen in the scene
				m_bAwoken = true;
				if (playOnAwake)
				{
					m_bPlaying = true;
				}
			}
			float fNow = Time.time;
			// Time that passes before the system is first asked about is never simulated, so
			// play-on-awake emission starts only from that first query. Unity's system runs every
			// frame from the moment it starts playing.
			if (m_fLastTime < 0f || fNow < m_fLastTime)
			{
				m_fLastTime = fNow;
				return;
			}
			float dt = (fNow - m_fLastTime) * playbackSpeed;
			m_fLastTime = fNow;
			if (dt <= 0f || m_bPaused)
			{
				return;
			}
			Vector3 vecGravity = Physics.gravity * gravityModifier * dt;
			for (int i = m_lstParticles.Count - 1; i >= 0; i--)
			{
				Particle p = m_lstParticles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f)
				{
					m_lstParticles.RemoveAt(i);
					continue;
				}
				p.velocity += vecGravity;
				p.position += p.velocity * dt;
				p.rotation += p.angularVelocity * dt;
				m_lstParticles[i] = p;
			}
			if (!m_bPlaying)
			{
				return;
			}
			float fEmitTime = loop ? dt : Mathf.Max(0f, Mathf.Min(dt, m_fDuration - m_fTime));
			if (enableEmission && emissionRate > 0f)
			{
				// each particle is born when it falls due within the step and has aged since
				float fInterval = 1f / emissionRate;
				float fDue = (1f - m_fEmitDebt) * fInterval;
				m_fEmitDebt += emissionRate * fEmitTime;
				while (m_fEmitDebt >= 1f)
				{
					m_fEmitDebt -= 1f;
					EmitOne(dt - fDue);
					fDue += fInterval;
				}
			}
			m_fTime += dt;
			if (loop)
			{
				m_fTime = Mathf.Repeat(m_fTime, m_fDuration);
			}
			else if (m_fTime >= m_fDuration)
			{
				m_fTime = m_fDuration;
				if (m_lstParticles.Count == 0)
				{
					m_bPlaying = false;
				}
			}
		}
	}
}
