/*
 * Drives a security orb that leaves idle for an alerted state when a chant is heard inside its
 * effect range. While alerted it turns to face the chanter, zaps, and later turns back. Start
 * registers the idle and alerted states with Init. Update fades the eye's emissive colour between
 * the idle and alert colours whenever Abe, or his m_cAbeElum, crosses the effect range. A 1.5
 * second timer started by DoAlertZap ends the zap, and AlertedExecute then plays out the return
 * turn. StoreState and RestoreState copy the rotation, light and timer fields through a
 * ChantelleObjectState so a save can resume partway through this sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Chantelle : ChantSuppressor
{
	public Transform m_eye;

	/// <summary>
	/// Per-orb copy of the eye renderer's material, taken in Start; colour writes go here so only
	/// this orb's eye changes.
	/// </summary>
	private Material m_material;

	public Color m_idleColour;

	public Color m_alertColour;

	private Color m_colour;

	/// <summary>
	/// Shared by both turns; it is reset to zero when the turn towards the target ends, so the
	/// return turn starts timing from zero.
	/// </summary>
	private float m_rotationTime;

	private bool m_zapping;

	private bool m_rotatingToAbe;

	private bool m_rotatingFromAbe;

	/// <summary>
	/// Rotation recorded in Start. Both turns use it as an endpoint, and it is not part of the
	/// saved state.
	/// </summary>
	private Quaternion m_intialFacing;

	private Quaternion m_abeFacing;

	private Abe m_abe;

	private bool m_isInRange;

	/// <summary>
	/// Previous frame's range result; a difference from m_isInRange starts a light fade.
	/// </summary>
	private bool m_lastIsInRange;

	private bool m_lightTransition;

	private float m_lightTransitionTime;

	/// <summary>
	/// Seconds for the turn towards the target: at about 0.0167 s per frame, 0.45 s is 27 frames.
	/// </summary>
	private float m_timeToRotateTo = 0.45f;

	private float m_timeToRotateFrom = 1f;

	private float m_timeForLightTransition = 0.1f;

	private Timer m_timer = TimerManager.GetTimer();

	/// <summary>
	/// When true, AlertedEnter points the orb's forward axis away from the target instead of at it.
	/// </summary>
	private bool m_bRotateFacing180 = true;

	private bool m_bLightIsOn;

	private void Start()
	{
		m_material = m_eye.renderer.material;
		m_colour = m_idleColour;
		m_material.SetColor("_Emissive_Colour", m_colour);
		m_zapping = false;
		m_rotatingToAbe = false;
		m_rotatingFromAbe = false;
		// Recorded before the state machine starts, so the return turn ends at the placed
		// rotation.
		m_intialFacing = base.transform.rotation;
		m_lightTransition = false;
		m_isInRange = false;
		m_lastIsInRange = m_isInRange;
		base.Start();
		Dictionary<JAWStateMachine.SMStates, JAWState> dictionary = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
		dictionary.Add(JAWStateMachine.SMStates.ChanttelleIdle, new JAWState(IdleEnter, IdleExecute, IdleExit));
		dictionary.Add(JAWStateMachine.SMStates.ChanttelleAlterted, new JAWState(AlertedEnter, AlertedExecute, AlertedExit));
		Dictionary<JAWStateMachine.SMStates, JAWState> stateDict = dictionary;
		// Idle is the starting state; the alerted state is entered only from IdleExecute.
		Init(stateDict, JAWStateMachine.SMStates.ChanttelleIdle);
	}

	private void Update()
	{
		// Fetched lazily and then used without a null check, so App.abe must exist once this orb
		// updates.
		if (m_abe == null)
		{
			m_abe = App.abe;
		}
		if (m_abe.m_cAbeElum != null)
		{
			m_isInRange = m_cEffectRange.Contains(m_abe.m_cAbeElum.transform.position);
		}
		else
		{
			m_isInRange = m_cEffectRange.Contains(m_abe.transform.position);
		}
		// A fade starts only when none is running; the alert sound plays on leaving the range as
		// well as on entering it.
		if (m_isInRange != m_lastIsInRange && !m_lightTransition)
		{
			AkSoundEngine.PostEvent("Play_security_orb_alert", base.gameObject);
			m_lightTransition = true;
		}
		if (m_lightTransition)
		{
			m_lightTransitionTime += Time.deltaTime;
			// t grows from 0; after 0.05 s it is 0.5, halfway between the colours. Color.Lerp
			// clamps t above 1.
			float t = m_lightTransitionTime / m_timeForLightTransition;
			if (m_isInRange)
			{
				m_colour = Color.Lerp(m_idleColour, m_alertColour, t);
			}
			else
			{
				m_colour = Color.Lerp(m_alertColour, m_idleColour, t);
			}
			if (m_material)
			{
				m_material.SetColor("_Emissive_Colour", m_colour);
			}
			// The fade ends on the first frame past 0.1 s, where the clamped t has already set the
			// full target colour.
			if (m_lightTransitionTime > m_timeForLightTransition)
			{
				if (m_isInRange)
				{
					m_bLightIsOn = true;
				}
				else
				{
					m_bLightIsOn = false;
				}
				m_lightTransition = false;
				m_lightTransitionTime = 0f;
			}
		}
		base.Update();
		// This is updated every frame, including mid-fade. If the range changes back during a
		// fade, no new fade is queued; the running fade simply follows the current m_isInRange.
		m_lastIsInRange = m_isInRange;
		// Reset before starting the return turn, so expiry triggers it once.
		if (m_timer != null && m_timer.State == Timer.TimerState.Expired)
		{
			m_timer.Reset();
			startRotateBack();
		}
	}

	private void DoAlertZap()
	{
		// With no arc or target, nothing zaps and the timer is not started, so no return turn
		// begins.
		if (m_lightningArc != null && m_alertTarget != null)
		{
			base.DoAlertZap();
			m_timer.Start(1.5f);
		}
	}

	private void startRotateBack()
	{
		m_rotatingFromAbe = true;
		AkSoundEngine.PostEvent("Play_security_orb_deactive", base.gameObject);
	}

	public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
	{
		StartCoroutine(TakeDamageEvent(cTakeDamageMessage));
	}

	private IEnumerator TakeDamageEvent(TakeDamageMessage cTakeDamageMessage)
	{
		// The random delay spreads out the deaths of orbs caught in the same blast.
		yield return new WaitForSeconds(Random.Range(m_minChainDelay, m_maxChainDelay));
		AkSoundEngine.PostEvent("Play_security_orb_death", base.gameObject);
		Explode(false, m_damage, Explosion.ExplosionSource.ChantSuppressor);
	}

	public override bool StoreState()
	{
		if (ObjectState == null)
		{
			ObjectState = new ChantelleObjectState();
		}
		ChantelleObjectState chantelleObjectState = ObjectState as ChantelleObjectState;
		chantelleObjectState.m_savedRotationTime = m_rotationTime;
		chantelleObjectState.m_savedZapping = m_zapping;
		chantelleObjectState.m_savedRotatingToAbe = m_rotatingToAbe;
		chantelleObjectState.m_savedRotatingFromAbe = m_rotatingFromAbe;
		chantelleObjectState.m_savedAbeFacing = m_abeFacing;
		chantelleObjectState.m_savedIsInRange = m_isInRange;
		chantelleObjectState.m_savedLastIsInRange = m_lastIsInRange;
		chantelleObjectState.m_savedLightTransition = m_lightTransition;
		chantelleObjectState.m_savedLightTransitionTime = m_lightTransitionTime;
		chantelleObjectState.m_savedTimeForLightTransition = m_timeForLightTransition;
		chantelleObjectState.m_bSavedLightIsOn = m_bLightIsOn;
		// The timer is stored as a snapshot and rebuilt through Savable.RestoreTimerState.
		chantelleObjectState.m_savedTimerState = Savable.SaveTimerState(m_timer);
		base.StoreState();
		return true;
	}

	public override void RestoreState(bool bForceRestore = false)
	{
		if (bForceRestore || !WillResetOnLevelLoad())
		{
			ChantelleObjectState chantelleObjectState = ObjectState as ChantelleObjectState;
			// The base state is restored first, then this class's fields are laid over it.
			base.RestoreState(false);
			m_rotationTime = chantelleObjectState.m_savedRotationTime;
			m_zapping = chantelleObjectState.m_savedZapping;
			m_rotatingToAbe = chantelleObjectState.m_savedRotatingToAbe;
			m_rotatingFromAbe = chantelleObjectState.m_savedRotatingFromAbe;
			m_abeFacing = chantelleObjectState.m_savedAbeFacing;
			m_isInRange = chantelleObjectState.m_savedIsInRange;
			m_lastIsInRange = chantelleObjectState.m_savedLastIsInRange;
			m_lightTransition = chantelleObjectState.m_savedLightTransition;
			m_lightTransitionTime = chantelleObjectState.m_savedLightTransitionTime;
			m_timeForLightTransition = chantelleObjectState.m_savedTimeForLightTransition;
			m_bLightIsOn = chantelleObjectState.m_bSavedLightIsOn;
			// The eye is set straight to its settled colour. If m_lightTransition was saved as
			// true, the next Update resumes the fade from the saved time.
			if (m_bLightIsOn)
			{
				if (m_material)
				{
					m_material.SetColor("_Emissive_Colour", m_alertColour);
				}
			}
			else if (m_material)
			{
				m_material.SetColor("_Emissive_Colour", m_idleColour);
			}
			Savable.RestoreTimerState(chantelleObjectState.m_savedTimerState, ref m_timer);
		}
	}

	public override bool UpdateState()
	{
		return StoreState();
	}

	private void AlertedEnter()
	{
		m_eState = State.Zap;
		Animator.SetBool("bZap", true);
		AkSoundEngine.PostEvent("Play_security_orb_active", base.gameObject);
		m_zapping = true;
		m_rotatingToAbe = true;
		m_rotatingFromAbe = false;
		m_rotationTime = 0f;
		// Example: with the orb at (0,0,0) and the target at (2,0,0), forward is (2,0,0); with
		// m_bRotateFacing180 it becomes (-2,0,0), turning the orb's +Z axis away.
		Vector3 forward = m_alertTarget.transform.position - base.transform.position;
		if (m_bRotateFacing180)
		{
			forward = base.transform.position - m_alertTarget.transform.position;
		}
		m_abeFacing = Quaternion.LookRotation(forward);
	}

	private void AlertedExecute()
	{
		if (m_rotatingToAbe)
		{
			m_rotationTime += Time.deltaTime;
			float t = m_rotationTime / m_timeToRotateTo;
			// The turn always starts from m_intialFacing rather than the current rotation;
			// Quaternion.Lerp clamps t, so overshoot frames hold m_abeFacing.
			base.transform.rotation = Quaternion.Lerp(m_intialFacing, m_abeFacing, t);
			if (m_rotationTime > m_timeToRotateTo)
			{
				m_rotatingToAbe = false;
				m_rotationTime = 0f;
				// The zap sound plays once, on the frame the turn completes.
				AkSoundEngine.PostEvent("Play_security_orb_zap", base.gameObject);
			}
		}
		// Set only by startRotateBack when the zap timer expires; once this turn ends, m_zapping
		// is cleared.
		if (m_rotatingFromAbe)
		{
			m_rotationTime += Time.deltaTime;
			float t2 = m_rotationTime / m_timeToRotateFrom;
			base.transform.rotation = Quaternion.Lerp(m_abeFacing, m_intialFacing, t2);
			if (m_rotationTime > m_timeToRotateFrom)
			{
				m_rotatingFromAbe = false;
				m_zapping = false;
			}
		}
		// Animator handshake: bZap is cleared once the zap animation state is reached and not
		// blending. After that, the method waits for the idle animation state before returning the
		// state machine to idle.
		if (!InStateTransition)
		{
			if (CurrentStateInfo.nameHash == m_nZapState && !Animator.IsInTransition(0))
			{
				Animator.SetBool("bZap", false);
				InStateTransition = true;
			}
			return;
		}
		if (CurrentStateInfo.nameHash == m_nIdleState && !Animator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.ChanttelleIdle);
		}
	}

	private void AlertedExit()
	{
	}

	private void IdleEnter()
	{
		m_eState = State.Idle;
	}

	private void IdleExecute()
	{
		// The word data is read every frame, but it is used only when the chanting event is
		// present.
		Ear2.WordSpokenData wordSpokenData = Ear2.GetInstance().CheckWord(Ear2.Word.AbeChant);
		if (EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting))
		{
			Vector3 soundPos = Vector3.zero;
			CheckForChanting(wordSpokenData.cSender, ref soundPos);
			// soundPos starts at zero and is filled by CheckForChanting; the m_eState check stops
			// a second alert from re-entering the alerted state.
			if (m_cEffectRange.Contains(soundPos) && m_eState == State.Idle)
			{
				m_alertTarget = wordSpokenData.cSender;
				SetState(JAWStateMachine.SMStates.ChanttelleAlterted);
			}
		}
	}

	private void IdleExit()
	{
	}
}
