/*
 * Drives a player-controlled Shrykull through three states: a start animation, an attack phase and
 * a stop phase that ends by destroying the object. Awake copies the inspector's zap settings into
 * a child Shrykull lightning component, then starts the state machine in the start state. While
 * attacking, the lightning is enabled and the Shrykull moves along its spline, carrying Abe with
 * it. The attack ends when the burst timer expires or the chant input is released. The burst timer
 * and lightning state are saved and restored through the nested object-state class.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShyrkullController : ControllableCharacter
{
    public float m_zapRange = 6.0f; //set a range in the inspector so that it doesnt zap all lvls
    public float m_fShrykullMovementSpeed = 3f;
    public float m_zapDelays = 0;
    public int m_nZapsPerAttack = 3;
    /// <summary>
    /// Caps how long one attack lasts; started in AttackEnter and saved with the lightning state.
    /// </summary>
    Timer m_cTimerForBusrt = TimerManager.GetTimer();
    public float m_fTimePerBurst = 2f;

    Abe m_abe;
    Shrykull m_shrykullLightening;
    public Color m_cShykrullBigZapColour = new Color(0, 0, 0, 0);
    public float m_fShykrullBigZapDuration = 0;
    public GameObject m_cZapImpactPrefab;

    public GameObject m_cFireParticle;
    public GameObject m_cLight;
    public GameObject m_cFireParticleCooldown;

    /// <summary>
    /// Hashed once; ToAttackEnter uses the first as the crossfade target when Abe faces right and
    /// the second when he faces left.
    /// </summary>
    private static int m_nToShrykullLeftState = Animator.StringToHash("To Shrykull Right");
    private static int m_nFromShrykullLeftState = Animator.StringToHash("To Shrykull Left");

    void Awake()
    {
        base.Awake();

        Dictionary<JAWStateMachine.SMStates, JAWState> dicStates = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
        dicStates.Add(JAWStateMachine.SMStates.ShrykullToAttack, new JAWState(ToAttackEnter, ToAttackExecute, ToAttackExit));
        dicStates.Add(JAWStateMachine.SMStates.ShrykullAttack, new JAWState(AttackEnter, AttackExecute, AttackExit));
        dicStates.Add(JAWStateMachine.SMStates.ShrykullFromAttack, new JAWState(FromAttackEnter, FromAttackExecute, FromAttackExit));

        // Needs a Shrykull component on this object or a child; its zap counts and build-up are
        // zeroed and the inspector values pushed to it before any state runs.
        m_shrykullLightening = GetComponentInChildren<Shrykull>();
        m_shrykullLightening.StartZapTimer();
        m_shrykullLightening.internalCount = 0;
        m_shrykullLightening.externalCount = 0;
        m_shrykullLightening.buildupDuration = 0;
        m_shrykullLightening.zapRange = m_zapRange;
        m_shrykullLightening.m_zapDelays = m_zapDelays;
        m_shrykullLightening.m_nBigZapsPerAttack = m_nZapsPerAttack;
        m_shrykullLightening.m_cBigZapColour = m_cShykrullBigZapColour;
        m_shrykullLightening.m_fBigZapDuration = m_fShykrullBigZapDuration;
        m_shrykullLightening.m_cZapImpactPrefab = m_cZapImpactPrefab;

        // Abe's facing picks the start animation, and Abe is moved alongside the Shrykull during
        // the attack.
        m_abe = App.getInstance().m_Abe;

        // Setup Initial State
        Init(dicStates, JAWStateMachine.SMStates.ShrykullToAttack, Character.Types.Shrykull);
    }

    public override bool StoreState()
    {
        // A new state object is made on every store, and the timer and lightning snapshots are
        // taken before the base class stores its part.
        ObjectState = new ShrykullObjectState();

        ShrykullObjectState state = ObjectState as ShrykullObjectState;

        state.m_cSavedTimerForBusrt = Savable.SaveTimerState(m_cTimerForBusrt);
        state.m_cSavedShrykullState = Savable.SaveShrykullState(m_shrykullLightening);


        base.StoreState();

        

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {

        // Unless forced, an object flagged to reset on level load is left as it is.
        if (bForceRestore == false && WillResetOnLevelLoad() == true)
        {
            return;
        }

        ShrykullObjectState state = ObjectState as ShrykullObjectState;

        base.RestoreState();

        Savable.RestoreTimerState(state.m_cSavedTimerForBusrt, ref m_cTimerForBusrt);

        // The lightning snapshot is null when read from a stream below version 1, so restoring it
        // is skipped.
        if (state.m_cSavedShrykullState != null)
        {
            Savable.RestoreShrykullState(state.m_cSavedShrykullState, ref m_shrykullLightening);
        }

    }

    public override bool UpdateState()
    {
        return StoreState();
    }

    //----------------------------
    // Shrykull Object State
    //----------------------------
    public class ShrykullObjectState : ControllableCharacter.ControllableCharacterObjectState
    {
        const int nVersion = 0;

        public TimerState m_cSavedTimerForBusrt = null;
        public ShrykullState m_cSavedShrykullState = null;

        public ShrykullObjectState()
            : base()
        {

        }

        /// <summary>
        /// Copy constructor used by Clone.
        /// </summary>
        ShrykullObjectState(ShrykullObjectState state)
            : base(state)
        {
            m_cSavedTimerForBusrt = state.m_cSavedTimerForBusrt;

            m_cSavedShrykullState = state.m_cSavedShrykullState;
        }

        public override ScriptedObjectState Clone()
        {
            return new ShrykullObjectState(this);
        }

        public override void IO()
        {
            // VERSION
            int nThisVersion = nVersion;
            // The version goes through the stream first so later fields can depend on it.
            IOStream.IO(ref nThisVersion);

            App.SaveLoadSystem.IOTimerState(ref m_cSavedTimerForBusrt);

            // Lightning state is only in streams of version 1 or above; reading older data clears
            // it.
            if (IOStream.GetCurrentVersion() >= 1)
            {
                App.SaveLoadSystem.IOShrykullState(ref m_cSavedShrykullState);
            }
            else
            {
                if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
                    m_cSavedShrykullState = null;
            }

            // Base fields follow this class's fields in the stream, so changing this order would
            // misread data saved in the current order.
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.ShrykullObjectState;
        }
    }

    void OnDisable()
    {
        // While gameplay is paused, disabling leaves the object alive; otherwise it is destroyed.
        if (App.getInstance().IsGameplayPaused()) return;

        Destroy(gameObject);
    }

    public override void OnDestroy()
    {
        // Control returns to Abe whenever the Shrykull is destroyed, whether from FromAttackExit
        // or OnDisable.
        App.getInstance().SetPlayer(App.abe);

        base.OnDestroy();
    }

    void AttackEnter()
    {
        m_shrykullLightening.enabled = true;

        State = Character.States.Movement;
        m_bRunning = true;
        m_bSneaking = false;
        // With the default 2 seconds, AttackExecute leaves the attack 2 seconds after it starts
        // even if chant is held.
        m_cTimerForBusrt.Start(m_fTimePerBurst);
    }

    void AttackExecute()
    {
        // Nothing is checked mid-blend, so the state cannot change during an animator transition.
        if (m_cAnimator.IsInTransition(0))
            return;

        if (m_cTimerForBusrt.State == Timer.TimerState.Expired || !InputManager.Chant())
        {
            SetState(JAWStateMachine.SMStates.ShrykullFromAttack);
            return;
        }

        // At 3 units per second and a 1/60 s frame, each step is 0.05 units.
        float distance = m_fShrykullMovementSpeed * Time.deltaTime;
        // Moves forward only when input matches the facing and no edge or wall lies within the
        // controller radius; opposite input turns around instead.
        if (InputInFacingDirection && !CheckForEdge(m_cCharacterController.radius) && !CheckForWallAhead(m_cCharacterController.radius))
        {
            SmartSplineController.Move(transform.forward * distance);
            // Abe gets the same move so he keeps his place relative to the Shrykull.
            m_abe.SmartSplineController.Move(transform.forward * distance);
        }
        else if(InputInOppositeFacingDirection)
        {
            transform.Rotate(0, 180f, 0);
            SmartSplineController.EvaluateDirection();
            // After the 180 degree turn and spline re-evaluation, the matching attack clip resumes
            // at the current normalized time so the loop does not restart.
            if (FacingRight)
                Animator.CrossFade("Attack Right", 0, 0, Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            else
                Animator.CrossFade("Attack Left", 0, 0, Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        }
    }

    void AttackExit()
    {
        m_bRunning = false;
        m_bSneaking = false;
        m_shrykullLightening.enabled = false;
    }

    void FromAttackEnter()
    {
        m_cAnimator.SetTrigger("tStopAttack");
        
        // The fire and light are replaced by a cooldown particle parented to the Shrykull so it
        // follows it.
        Destroy(m_cFireParticle.gameObject);
        Destroy(m_cLight.gameObject);
        Transform obj = ((GameObject)Instantiate(m_cFireParticleCooldown, transform.position, Quaternion.identity)).transform;
        obj.parent = transform;
    }

    void FromAttackExecute()
    {
        // After 10 percent of the stop animation, leaving this state runs FromAttackExit, which
        // destroys the object.
        if (m_cAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.1f && !m_cAnimator.IsInTransition(0))
            SetState(JAWStateMachine.SMStates.ShrykullToAttack);
    }

    void FromAttackExit()
    {
        Destroy(gameObject);
    }

    // Sets the animations
    void ToAttackEnter()
    {
        if (m_abe.FacingRight)
        {
            m_cAnimator.SetTrigger("tStartRight");
            // Both branches start their crossfade at 45 percent of the target clip.
            m_cAnimator.CrossFade(m_nToShrykullLeftState, 0, 0, 0.45f);
        }
        else
        {
            m_cAnimator.SetTrigger("tStartLeft");
            m_cAnimator.CrossFade(m_nFromShrykullLeftState, 0, 0, 0.45f);
        }
    }

    void ToAttackExecute()
    {
        // The attack begins once the start animation reaches 83 percent.
        if (m_cAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.83f)
            SetState(JAWStateMachine.SMStates.ShrykullAttack);
    }

    void ToAttackExit()
    {
    }
}
