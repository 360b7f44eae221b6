/*
 * Runs the boardroom gas countdown, shows it on every child BoardroomGas screen, then releases gas
 * and deals damage. Update polls four timers and acts when one expires. The one-second countdown
 * lowers the seconds left and redraws the screens. At zero it starts the blink timer and the gas
 * delay timer. When the delay ends, gas starts, the vapor density ramps up, and the death timer
 * starts. When that timer expires, a gas damage message is sent. StoreState and RestoreState save
 * and reload all of this: the countdown, the timers, the blink phase, the shown text and the
 * density.
 */
using UnityEngine;
using System.Collections.Generic;

using static SaveLoad;

public class BoardroomGasController : ScriptedObject
{
	/// <summary>
	/// Holds a snapshot of the controller. Clone copies each field, so the clone shares the same
	/// TimerState objects as the original.
	/// </summary>
	public class GasTimerObjectState : ScriptedObjectState
	{		
		private const int		nVersion = 0;
		public int				m_savedCountdownTime = 0;
		public TimerState		m_cSavedGasCountdownTimer = null;
		public TimerState		m_cSavedPulseTimer = null;
		public TimerState		m_cSavedGasDelayTimer = null;
		public TimerState		m_cSavedAbeDeathTimer = null;
		public float			m_fSavedGasTime = 0.0f;
		public bool				m_bSavedGasTiggered = false;
		public bool				m_bSavedIsPulseOn = false;
		public string			m_strSavedGasTimeText = string.Empty;
		public float			m_fSavedGasDensity = 0.0f;
		// Serialisation version 0
		
		public GasTimerObjectState() {}

		private GasTimerObjectState(GasTimerObjectState state) : base(state)
		{
			m_savedCountdownTime = state.m_savedCountdownTime;
			m_cSavedGasCountdownTimer = state.m_cSavedGasCountdownTimer;
			m_cSavedPulseTimer = state.m_cSavedPulseTimer;
			m_cSavedGasDelayTimer = state.m_cSavedGasDelayTimer;
			m_cSavedAbeDeathTimer = state.m_cSavedAbeDeathTimer;
			m_fSavedGasTime = state.m_fSavedGasTime;
			m_bSavedGasTiggered = state.m_bSavedGasTiggered;
			m_bSavedIsPulseOn = state.m_bSavedIsPulseOn;
			m_strSavedGasTimeText = state.m_strSavedGasTimeText;
			m_fSavedGasDensity = state.m_fSavedGasDensity;
		}

		public override ScriptedObjectState Clone()
		{
			return new GasTimerObjectState(this);
		}

		public override void IO()
		{
			// The version number goes first and every field follows in a fixed order, so this
			// order is the saved layout.
			int version = nVersion;

			IOStream.IO(ref version);

			IOStream.IO(ref m_savedCountdownTime);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedGasCountdownTimer);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedPulseTimer);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedGasDelayTimer);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedAbeDeathTimer);
			IOStream.IO(ref m_fSavedGasTime);
			IOStream.IO(ref m_bSavedGasTiggered);
			IOStream.IO(ref m_bSavedIsPulseOn);
			IOStream.IO(ref m_strSavedGasTimeText);
			IOStream.IO(ref m_fSavedGasDensity);
			// Serialise to base because ObjectStateSystem is not polymorphic
			base.IO();
		}
		
		public override ClassID GetClassID()
		{
			return ClassID.GasTimerObjectState;
		}
	}

	/// <summary>
	/// Update polls each timer for the Expired state. These timers do not call back.
	/// </summary>
	private Timer m_cGasCountdownTimer = TimerManager.GetTimer(false);
	private Timer m_cPulseTimer = TimerManager.GetTimer(false);
	private Timer m_cGasDelayTimer = TimerManager.GetTimer(false);
	private Timer m_cAbeDeathTimer = TimerManager.GetTimer(false);

	/// <summary>
	/// Whole seconds left. Each one-second tick of the countdown timer takes one off.
	/// </summary>
	private int m_countdownTime;
	private float m_gasTime = 0.1f;
	
	private bool m_isPulseOn = true;
	// used to turn text on and off for plusing effect
	
	private bool 	m_gasTiggered = false;

	private string m_strGasTimeText = string.Empty;
	
	public DifficultyValuesInt m_cGasCountdownDuration;

	private BoardroomGas[] m_gasTimers;

	/// <summary>
	/// m_abeDeathTime sets two things: how long the density ramp lasts, and the delay from gas
	/// release to the damage message.
	/// </summary>
	public float m_pulseTime;
	public float m_abeDeathTime;
	public float m_maxGasDensity;
	public float m_gasDelay;
	private VaporVolume m_gas;

	private TakeDamageMessage m_cDamageMessage;

	void Start()
	{
		m_cDamageMessage = new TakeDamageMessage(TakeDamageMessage.Types.Gas, 100, 0.0f, transform, new List<System.Type>() { typeof(Abe), typeof(MudokonSlave) });
		
		m_gasTimers = GetComponentsInChildren<BoardroomGas>();
		m_gas = GetComponentInChildren<VaporVolume>();
		m_countdownTime = m_cGasCountdownDuration.GetDifficultyValue();
	    
	    base.Start();
	}
	
	void Update()
	{
		// Each timer is reset before it is handled, so the same expiry is not handled again on the
		// next frame. The handler may start the timer again.
		if (m_cGasCountdownTimer != null && m_cGasCountdownTimer.State == Timer.TimerState.Expired)
		{
			m_cGasCountdownTimer.Reset();
			updateTimer();
		}

		if (m_cPulseTimer != null && m_cPulseTimer.State == Timer.TimerState.Expired)
		{
			m_cPulseTimer.Reset();
			pulseTimes();
		}

		if(m_cGasDelayTimer != null && m_cGasDelayTimer.State == Timer.TimerState.Expired)
		{
			m_cGasDelayTimer.Reset();
			StartGas();
		}

		if(m_cAbeDeathTimer != null && m_cAbeDeathTimer.State == Timer.TimerState.Expired)
		{
			SendDamageMessage();
		}

		if (m_gasTiggered)
		{
			m_gasTime += Time.deltaTime;
			// Example: with m_abeDeathTime 10 and m_maxGasDensity 1, 2.5 s after release pos is
			// 0.25, so the density is 0.25. From 10 s on it stays at the maximum.
			float pos = Mathf.Clamp01(m_gasTime / m_abeDeathTime);
			
			m_gas.density = Mathf.Lerp(0.0f, m_maxGasDensity, pos);
		}
	}
	
	public void startGasTimer()
	{
		// Reads the duration again from the current difficulty, so the count always restarts from
		// full.
		m_countdownTime = m_cGasCountdownDuration.GetDifficultyValue();
		
		m_cGasCountdownTimer.Start(1f);
		
		updateGasTimers();
	}

	public void StopGasTimer()
	{
		// The trophy check reads the remaining countdown seconds before the timer is stopped.
		App.getInstance().CheckValveTimeTrophy(m_countdownTime);
		m_cGasCountdownTimer.Stop();
		m_cPulseTimer.Start(m_pulseTime);
	}

	private void updateTimer()
	{
	    // Example: 3 becomes 2 and the one-second timer starts again. 1 becomes 0, and the blink
	    // and gas delay timers start instead.
	    m_countdownTime--;

	    updateGasTimers();

        if (m_countdownTime != 0)
        {
            m_cGasCountdownTimer.Start(1f);
        }
        else if (m_countdownTime == 0)
        {
            m_cGasCountdownTimer.Reset();
            
			m_cPulseTimer.Start(m_pulseTime);
			m_cGasDelayTimer.Start(m_gasDelay);
        }
	}
	
	private void pulseTimes()
	{	
		// Each tick flips the phase. An "on" phase shows the time and an "off" phase shows an
		// empty string, so the screens blink.
		m_isPulseOn = !m_isPulseOn;
		
		if(m_isPulseOn)
		{
			// At zero or below the fixed "00:00" is shown.
			if(m_countdownTime <= 0)
			{
				m_strGasTimeText = "00:00";
			}
			else
			{
				UpdateText();
			}
		}
		else
		{
			m_strGasTimeText = string.Empty;
		}
		
		foreach (BoardroomGas gasTimer in m_gasTimers)
		{
			gasTimer.UpdateText(m_strGasTimeText);	
		}	
			
		// The timer is started again on every blink. Nothing in this class stops it, so the
		// blinking goes on.
		m_cPulseTimer.Start(m_pulseTime);
	}

	private void updateGasTimers()
	{
		UpdateText();
		
		foreach (BoardroomGas gasTimer in m_gasTimers)
		{
			gasTimer.UpdateText(m_strGasTimeText);
			
			// Once 10 seconds or fewer are left, every screen plays the alarm sound on every tick.
			if (m_countdownTime <= 10)
			{
				gasTimer.PlayAlarmSound();
			}
			else if (m_countdownTime == 0)
			{
				gasTimer.startGas();
			}		
		}
	}

	private void UpdateText()
	{
		// Formats minutes and seconds with at least two digits each. For example, 75 becomes
		// "01:15" and 600 becomes "10:00".
		m_strGasTimeText = ( m_countdownTime / 60 ).ToString("00") + ":" + ( m_countdownTime % 60 ).ToString("00");
	}

	private void StartGas()
	{
		// Sets the ramp clock back to zero, so the density starts from empty at release.
		m_gasTime = 0.0f;
		m_gasTiggered = true;
		AkSoundEngine.PostEvent("Play_boardroom_gas_release", gameObject);
		m_cAbeDeathTimer.Start(m_abeDeathTime);
		
	}
	
	private void SendDamageMessage ()
	{
		// Builds a new gas message on each call, aimed at the Abe and MudokonSlave types.
		Messenger.SendMessage(new TakeDamageMessage(TakeDamageMessage.Types.Gas, 100, 0.0f, transform, new List<System.Type>() { typeof(Abe), typeof(MudokonSlave) }));
	}

	private void RestoreGasTimers()
	{
		foreach (BoardroomGas gasTimer in m_gasTimers)
		{
			// Puts the restored text on the screens straight away. Otherwise they would keep their
			// old text until the next tick.
			gasTimer.UpdateText(m_strGasTimeText);
		}
	}

	// Object state
	public override bool StoreState()
	{
		// Each save makes a new state object and replaces the one before.
		ObjectState = new GasTimerObjectState();

		GasTimerObjectState state = ObjectState as GasTimerObjectState;

		state.m_savedCountdownTime = m_countdownTime;
		state.m_cSavedGasCountdownTimer = Savable.SaveTimerState(m_cGasCountdownTimer);
		state.m_cSavedPulseTimer = Savable.SaveTimerState(m_cPulseTimer);
		state.m_cSavedGasDelayTimer = Savable.SaveTimerState(m_cGasDelayTimer);
		state.m_cSavedAbeDeathTimer = Savable.SaveTimerState(m_cAbeDeathTimer);
		state.m_fSavedGasTime = m_gasTime;
		state.m_bSavedGasTiggered = m_gasTiggered;
		state.m_bSavedIsPulseOn = m_isPulseOn;
		state.m_strSavedGasTimeText = m_strGasTimeText;
		state.m_fSavedGasDensity = m_gas.density;

		base.StoreState();
		
		return true;
	}

	public override void RestoreState(bool bForceRestore = false)
	{
		// Does not restore when the object will reset on level load, unless the restore is forced.
		if (!bForceRestore && WillResetOnLevelLoad())
		{
			return;
		}

		GasTimerObjectState state = ObjectState as GasTimerObjectState;

		m_countdownTime = state.m_savedCountdownTime;
		Savable.RestoreTimerState(state.m_cSavedGasCountdownTimer, ref m_cGasCountdownTimer);
		Savable.RestoreTimerState(state.m_cSavedPulseTimer, ref m_cPulseTimer);
		Savable.RestoreTimerState(state.m_cSavedGasDelayTimer, ref m_cGasDelayTimer);
		Savable.RestoreTimerState(state.m_cSavedAbeDeathTimer, ref m_cAbeDeathTimer);
		m_gasTime = state.m_fSavedGasTime;
		m_gasTiggered = state.m_bSavedGasTiggered;
		m_isPulseOn = state.m_bSavedIsPulseOn;
		m_strGasTimeText = state.m_strSavedGasTimeText;
		// The saved density is set directly, so the gas looks right at once. The ramp continues
		// from the restored m_gasTime.
		m_gas.density = state.m_fSavedGasDensity;

		RestoreGasTimers();

		base.RestoreState(false);
	}

	public override bool UpdateState()
	{
		return StoreState();
	}
}
