/*
 * Runs a timed death sequence that StartDeathPlaneEffect sets off. It always starts a camera-shake
 * timer, and it starts a particle timer only if a prefab is assigned and a respawn timer only if
 * m_bResetGame is set. Update polls each timer and acts once when it expires: it shakes the camera
 * and plays a sound, spawns the death particle, or destroys that particle and respawns. When
 * m_bDeactivate is set, the character is switched off only after the shake, and also after the
 * particles if they were scheduled.
 */
using UnityEngine;
public class DeathPlaneEvent : MonoBehaviour
{
	#region Public Variables
	public Character m_cCharacter = null;
	[HideInInspector] public bool m_bShakeHappened = false;
	
	public GameObject m_cDeathParticleEffectPrefab = null;
	[HideInInspector] public GameObject m_cSpawnedDeathParticle = null;
	[HideInInspector] public Vector3 m_vecParticleSpawnLocation;
	[HideInInspector] public bool m_bWillSpawnParticles = false;
	[HideInInspector] public bool m_bParticlesSpawned = false;
	public bool m_bResetGame = false;
	public bool m_bDeactivate = false;
	[HideInInspector] public bool m_bDeathPlaneEventStarted = false;

	/// <summary>
	/// The timers are created idle, and only StartDeathPlaneEffect starts them.
	/// </summary>
	[HideInInspector] public Timer m_cCameraShakeDelayTimer = TimerManager.GetTimer(false);
	public float m_fCameraShakeDelay	= 2.0f;
	public float m_fCameraShakeMagnitude	= 1.0f;
	public float m_fCameraShakeFrequency	= 1.0f;
	public float m_fCameraShakeDuration		= 1.0f;

	[HideInInspector] public Timer m_cDeathParticleEffectTimer = TimerManager.GetTimer(false);
	public float m_fDeathParticleEffectDelay = 4.0f;
	
	[HideInInspector] public Timer m_cResetGameTimer = TimerManager.GetTimer(false);
	public float m_fResetGameDelay = 6.0f;
	#endregion

	#region Private Variables
	#endregion

	#region Private Methods
	void Awake()
	{
		// A character assigned in the inspector is kept; otherwise the one on this same object is
		// used.
		if(m_cCharacter == null)
		{
			m_cCharacter = GetComponent<Character>();
		}
	}

	// Update is called once per frame
	void Update()
	{
		if(m_bDeathPlaneEventStarted)
		{
			if(m_cCameraShakeDelayTimer.State == Timer.TimerState.Expired)
			{
				// The expired timer is stopped before its action runs, so the action happens once
				// for each start rather than on every frame.
				m_cCameraShakeDelayTimer.Stop(true);
				CameraShake cCameraShake = App.camera.GetComponent<CameraShake>();
				if(cCameraShake)
				{
					cCameraShake.Shake(m_fCameraShakeMagnitude, m_fCameraShakeFrequency, m_fCameraShakeDuration);
				}
				m_cCharacter.DoCharacterFallDeathVibration();
				m_bShakeHappened = true;
				AkSoundEngine.PostEvent("Play_Fall_Impact_1", gameObject);

				// Shouldn't trigger when falling to death as Smeech.
				if(m_cCharacter is Abe || m_cCharacter is AbeElum)
					App.musicsystem.PostMusicTrigger("trigger_death");
			}
			if(m_cDeathParticleEffectTimer.State == Timer.TimerState.Expired)
			{
				m_cDeathParticleEffectTimer.Stop(true);
				// The particle spawns at the location captured in StartDeathPlaneEffect, and the
				// handle is kept so the respawn branch can destroy it.
				m_cSpawnedDeathParticle = (GameObject)Instantiate(m_cDeathParticleEffectPrefab, m_vecParticleSpawnLocation, Quaternion.identity);
				if(m_cCharacter != null)
				{
					// The spawned object goes to App.abe's m_cDeathOrbs whenever a character is
					// set, whichever character this component belongs to.
					App.abe.m_cDeathOrbs = m_cSpawnedDeathParticle;
				}
				m_bParticlesSpawned = true;
			}
			if(m_cResetGameTimer.State == Timer.TimerState.Expired)
			{
				m_cResetGameTimer.Stop(true);
				Destroy(m_cSpawnedDeathParticle);
				App.getInstance().Respawn(0.0f);
			}

			// With the defaults (shake 2 s, particles 4 s, reset 6 s) and a prefab assigned,
			// deactivation waits for the particles at about 4 s. Without a prefab it happens right
			// after the shake at about 2 s.
			if(m_bDeactivate)
			{
				if(m_cCharacter.Active && m_bShakeHappened)
				{
					if(m_bWillSpawnParticles)
					{
						if(m_bParticlesSpawned)
						{
							m_cCharacter.Active = false;
						}
					}
					else
					{
						m_cCharacter.Active = false;
					}
				}
			}
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// vecParticleSpawn is used only when a particle prefab is assigned. Calling this again
	/// restarts the timers from their full delays.
	/// </summary>
	public void StartDeathPlaneEffect(Vector3 vecParticleSpawn)
	{
		m_bDeathPlaneEventStarted = true;
		m_cCameraShakeDelayTimer.Start(m_fCameraShakeDelay);
		if(m_cDeathParticleEffectPrefab != null)
		{
			m_bWillSpawnParticles = true;
			m_cDeathParticleEffectTimer.Start(m_fDeathParticleEffectDelay);
			m_vecParticleSpawnLocation = vecParticleSpawn;
		}
		if(m_bResetGame)
		{
			m_cResetGameTimer.Start(m_fResetGameDelay);
		}
	}
	#endregion
}
