/*
 * Snapshots a death plane event's timers, spawned particle state, spawn location and progress
 * flags, and streams them. On save, the timers and the particle go through Savable helpers, and on
 * IO they go through App.SaveLoadSystem's matching methods. Plain bools and the spawn location use
 * IOStream directly.
 */
using UnityEngine;
public class DeathPlaneEventState
{
	public int nVersion;
	public TimerState m_savedCameraShakeDelayTimerState;
	public bool m_savedShakeHappened;
	public TimerState m_savedDeathParticleEffectTimerState;
	public ParticleSystemState m_savedSpawnedDeathParticleState;
	public Vector3 m_savedParticleSpawnLocation;
	public bool m_savedWillSpawnParticles;
	public bool m_savedParticlesSpawned;
	public TimerState m_savedResetGameTimerState;
	public bool m_savedDeathPlaneEventStarted;
	public DeathPlaneEventState()
	{
	}
	public DeathPlaneEventState(DeathPlaneEvent deathPlaneEvent)
	{
		m_savedCameraShakeDelayTimerState = Savable.SaveTimerState(deathPlaneEvent.m_cCameraShakeDelayTimer);
		m_savedShakeHappened = deathPlaneEvent.m_bShakeHappened;
		m_savedDeathParticleEffectTimerState = Savable.SaveTimerState(deathPlaneEvent.m_cDeathParticleEffectTimer);
		// The spawned particle may not exist yet, and then the saved particle state stays null, so
		// code reading m_savedSpawnedDeathParticleState must handle null.
		if (deathPlaneEvent.m_cSpawnedDeathParticle != null)
		{
			m_savedSpawnedDeathParticleState = Savable.SaveParticleSystemState(deathPlaneEvent.m_cSpawnedDeathParticle.GetComponent<ParticleSystem>());
		}
		else
		{
			m_savedSpawnedDeathParticleState = null;
		}
		m_savedParticleSpawnLocation = deathPlaneEvent.m_vecParticleSpawnLocation;
		m_savedWillSpawnParticles = deathPlaneEvent.m_bWillSpawnParticles;
		m_savedParticlesSpawned = deathPlaneEvent.m_bParticlesSpawned;
		m_savedResetGameTimerState = Savable.SaveTimerState(deathPlaneEvent.m_cResetGameTimer);
		m_savedDeathPlaneEventStarted = deathPlaneEvent.m_bDeathPlaneEventStarted;
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		App.SaveLoadSystem.IOTimerState(ref m_savedCameraShakeDelayTimerState);
		IOStream.IO(ref m_savedShakeHappened);
		App.SaveLoadSystem.IOTimerState(ref m_savedDeathParticleEffectTimerState);
		// Nested states, including this possibly null particle state, are streamed through the
		// save-load system helpers rather than IOStream, in the same position each time.
		App.SaveLoadSystem.IOParticleSystemState(ref m_savedSpawnedDeathParticleState);
		IOStream.IO(ref m_savedParticleSpawnLocation);
		IOStream.IO(ref m_savedWillSpawnParticles);
		IOStream.IO(ref m_savedParticlesSpawned);
		App.SaveLoadSystem.IOTimerState(ref m_savedResetGameTimerState);
		IOStream.IO(ref m_savedDeathPlaneEventStarted);
	}
}
