/*
 * Turns an alarm on and off, with a camera exposure effect on layer 4 and optional start and stop
 * sounds. AlarmActivate turns it on and starts the duration timer. If the alarm is not continuous,
 * Update turns it off when that timer expires. A continuous alarm stays on until AlarmDeActivate
 * is called. The on flag and the timer are saved and restored.
 */
using System;
using UnityEngine;
using static SaveLoad;

public class FlashingAlarm : ScriptedObject
{
	public class AlarmObjectState : ScriptedObjectState
	{
		private const int		nVersion = 0;

		public bool				m_savedOn = false;
		public TimerState		m_cSavedAlarmTimerState = null;
		// Serialisation version 0
	
		public AlarmObjectState() {}

		private AlarmObjectState(AlarmObjectState state) : base(state)
		{
			m_savedOn = state.m_savedOn;
			m_cSavedAlarmTimerState	= state.m_cSavedAlarmTimerState;
		}

		public override ScriptedObjectState Clone()
		{
			return new AlarmObjectState(this);
		}

		public override void IO()
		{
			// The version number goes first and the fields follow in a fixed order, which is the
			// saved layout.
			int version = nVersion;

			IOStream.IO(ref version);
			
			IOStream.IO(ref m_savedOn);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedAlarmTimerState);
		
			// Serialise to base because ObjectStateSystem is not polymorphic
			base.IO();
		}
		
		public override ClassID GetClassID()
		{
			return ClassID.AlarmObjectState;
		}
	}

	public bool		m_on = false;
	
	public float	m_fAlarmDuration = 3.0f;
	
	public string	m_AlarmSoundStart;
	public string	m_AlarmSoundStop;

	public bool		m_bContinuous = false;
	
	public float m_fFadeOutDuration;

	private Timer m_cAlarmTimer = TimerManager.GetTimer(false);

	void Start ()
	{
		if (m_on)
		{
            App.camera.TriggerExposureEffect(4, "Exposure Layer 4.Alarm", false);
        }
		
		base.Start();
	}

	void Update ()
	{
		// A continuous alarm never times out here. Only a call to AlarmDeActivate turns it off.
		if (!m_bContinuous)
		{
			if (m_on && m_cAlarmTimer.State == Timer.TimerState.Expired)
			{
				AlarmDeActivate();
			}
		}
    }

	public void AlarmActivate()
	{
		// Runs on every call, even when the alarm is already on.
		App.getInstance().UpdateStillLifeTrophy();
		
		// Does nothing while the alarm is on. The timer is not started again, so the alarm ends
		// m_fAlarmDuration after the first call.
		if (!m_on)
		{	
			m_on = true;
		    m_cAlarmTimer.Stop(true);
            m_cAlarmTimer.Start(m_fAlarmDuration);

            App.camera.TriggerExposureEffect(4, "Exposure Layer 4.Alarm", false);

			// An empty event name means no start sound.
			if (m_AlarmSoundStart.Length > 0)
			{
				uint akRes = AkSoundEngine.PostEvent(m_AlarmSoundStart, gameObject);				
			}
		}
	}

	public void AlarmDeActivate()
	{
		if (m_on)
		{
			// Fades the exposure effect out over m_fFadeOutDuration.
			App.camera.StopExposureEffect(4, "Exposure Layer 4.Alarm", m_fFadeOutDuration);

		    m_on = false;

			if (m_AlarmSoundStop.Length > 0)
			{
				uint akRes = AkSoundEngine.PostEvent(m_AlarmSoundStop, gameObject);
			}
		}
	}
	
	void OnDestroy()
	{
		base.OnDestroy();
	}

	// Object state
	public override bool StoreState()
	{
		ObjectState = new AlarmObjectState();

		AlarmObjectState state = ObjectState as AlarmObjectState;

		state.m_savedOn = m_on;
		state.m_cSavedAlarmTimerState = Savable.SaveTimerState(m_cAlarmTimer);

		base.StoreState();
		
		return true;
	}

	public override void RestoreState(bool bForceRestore = false)
	{
		if(!bForceRestore)
		{
			if(WillResetOnLevelLoad())
			{
				return;
			}
		}

		AlarmObjectState state = ObjectState as AlarmObjectState;

		// If the alarm is on now but the save says off, the stop sound is posted so that the start
		// sound does not keep going after the restore.
		if (m_on && !state.m_savedOn && m_AlarmSoundStop.Length > 0)
		{
			uint akRes = AkSoundEngine.PostEvent(m_AlarmSoundStop, gameObject);
		}

		m_on = state.m_savedOn;
		Savable.RestoreTimerState(state.m_cSavedAlarmTimerState, ref m_cAlarmTimer);
		
		base.RestoreState(false);
	}

	public override bool UpdateState()
	{
		return StoreState();
	}
}
