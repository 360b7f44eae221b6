/*
 * Runs a flying mine through a three-state machine (idle, activated, fly) while a RepeatController
 * moves it along a Bezier spline. Start builds the state table and may activate the bat at once.
 * Activation enters Activated, which waits m_activateDelay before Fly, or goes straight to Fly
 * when m_startActive is set. In Fly the bat faces along the spline tangent and either loops the
 * path or makes a single run, after which Update switches it off near the spline end. Hitting a
 * PickUp kills it and spawns gibs, and touching Abe deals damage. StoreState and RestoreState copy
 * its fields through a BoomBatObjectState, which IO reads or writes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bat : FlyingMine
{
    // Boom bat "scripted objects"
    public class BoomBatObjectState : FlyingMine.FlyingMineObjectState
    {
        /// <summary>
        /// Version value that IO streams first. IO passes a local copy by ref, so a read can never
        /// change this constant.
        /// </summary>
        private const int nVersion = 0;

        public bool m_savedWillLoop;
        public float m_savedActivateTimer;
        public float m_savedSplineDeactivationMark;
        public bool m_savedDead;
        public bool m_savedActivateContinuous;

        public BoomBatObjectState()
        {
        }

        /// <summary>
        /// Used only by Clone. base(state) copies the FlyingMine fields before this copies the five
        /// bat fields.
        /// </summary>
        private BoomBatObjectState(BoomBatObjectState state)
            :
            base(state)
        {
            this.m_savedWillLoop = state.m_savedWillLoop;
            this.m_savedActivateTimer = state.m_savedActivateTimer;
            this.m_savedSplineDeactivationMark = state.m_savedSplineDeactivationMark;
            this.m_savedDead = state.m_savedDead;
            this.m_savedActivateContinuous = state.m_savedActivateContinuous;
        }

        public override ScriptedObjectState Clone()
        {
            return new BoomBatObjectState(this);
        }

        public override void IO()
        {
            // The stream order must stay the same for saving and loading: version, then the five
            // fields in this order, then the base fields. Reordering or inserting a field breaks
            // existing data unless the version is used to branch.
            int nVersion = BoomBatObjectState.nVersion;
            IOStream.IO(ref nVersion);
            IOStream.IO(ref this.m_savedWillLoop);
            IOStream.IO(ref this.m_savedActivateTimer);
            IOStream.IO(ref this.m_savedSplineDeactivationMark);
            IOStream.IO(ref this.m_savedDead);
            IOStream.IO(ref this.m_savedActivateContinuous);
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.BoomBatObjectState;
        }
    }

    public bool m_willLoop;
    public bool m_startActive;
    public float m_activateDelay;
    /// <summary>
    /// Seconds spent in the Activated state. ActivatedEnter zeroes it and ActivatedExecute adds to
    /// it.
    /// </summary>
    private float m_activateTimer;
    /// <summary>
    /// Spline parameter at which a non-looping bat switches off. Start sets it to 99% of MaxT, so
    /// MaxT 4 gives 3.96.
    /// </summary>
    private float m_splineDeactivationMark;
    public DifficultyValuesInt m_cDamage;
    // Boom Bat destruction by collision
    private bool m_dead;
    public bool Dead
    {
        get { return m_dead; }
        set { m_dead = value; }
    }
    /// <summary>
    /// Set by whichever activation entry point was used last. FlyEnter reads it to choose between
    /// looping the path and a single run.
    /// </summary>
    private bool m_activateContinuous;
    public GameObject m_cBatGib;
    private bool m_bTimeSliceDebugLogEnable;
    /// <summary>
    /// Parent group, told after each restore. It is null when the parent has no Bats component.
    /// </summary>
    private Bats parentBats;
    private string m_sDebugParentName = string.Empty;
    public bool m_activeAI = true;


    /***************************************************************************/

    public override void Start()
    {
        base.Start();

        Dictionary<JAWStateMachine.SMStates, JAWState> stateTable = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance)
        {
            {JAWStateMachine.SMStates.BoombatIdle, new JAWState(this.IdleEnter, this.IdleExecute, this.IdleExit)},
            {JAWStateMachine.SMStates.BoombatActivated, new JAWState(this.ActivatedEnter, this.ActivatedExecute, this.ActivatedExit)},
            {JAWStateMachine.SMStates.BoombatFly, new JAWState(this.FlyEnter, this.FlyExecute, this.FlyExit)}
        };
        // The bat starts in BoombatIdle. The activation calls below rely on the state machine
        // already being set up here.
        base.Init(stateTable, JAWStateMachine.SMStates.BoombatIdle);
        // Reads repeatControl, so that field must be set by the time Start runs. Update compares
        // the spline position against this mark every frame.
        this.m_splineDeactivationMark = this.repeatControl.BezierSplineGO.MaxT * 0.99f;

        // A bat set to start active has m_startActive true, so the activate methods send it
        // straight to Fly with no delay.
        if (m_startActive)
        {
            if (m_willLoop)
            {
                FlyingMineActivateContinuous();
            }
            else
            {
                FlyingMineActivate();
            }
        }

        RepeatController lRepeat = this.GetComponent<RepeatController>();
        if( lRepeat != null )
            lRepeat.Speed = m_cSpeed.GetDifficultyValue();

        this.m_activeAI = true;
        // Requires the bat to have a parent transform; a root-level bat would throw here.
        parentBats = transform.parent.GetComponent<Bats>();
        if( m_bTimeSliceDebugLogEnable )
        {
            m_sDebugParentName = gameObject.transform.parent.name;

            m_sDebugParentName = gameObject.transform.parent.name;
        }

    } //! Start()

    public override void Update()
    {
        // Only non-looping bats switch themselves off. Once T reaches the mark, both Active and
        // the AI flag drop, and the check repeats each frame.
        if (m_willLoop == false)
        {
            if (this.repeatControl.m_position.T >= this.m_splineDeactivationMark)
            {
                this.Active = false;
                this.m_activeAI = false;
            }
        }

        // Reports this bat's distance to Abe's centre point every frame, whatever its state or
        // whether it is dead.
        App.abe.BatInRange(Vector3.Distance(this.transform.position, App.abe.CentrePoint));

        base.Update();

    } //! Update()

    public override void FlyingMineActivate()
    {
        // Ignored once a single run has started (FlyEnter sets LoopTriggered) or the bat is dead,
        // so a running or destroyed bat cannot be restarted.
        if (this.repeatControl.LoopTriggered == false && !m_dead)
        {
            this.m_activateContinuous = false;

            if (m_startActive)
            {
                base.SetState(JAWStateMachine.SMStates.BoombatFly);
            }
            else
            {
                base.SetState(JAWStateMachine.SMStates.BoombatActivated);
            }
        }

    } //! FlyingMineActivate()

    public override void FlyingMineActivateContinuous()
    {
        if (this.repeatControl.LoopTriggered == false && !m_dead)
        {
            this.m_activateContinuous = true;

            if (m_startActive)
            {
                base.SetState(JAWStateMachine.SMStates.BoombatFly);
            }
            else
            {
                base.SetState(JAWStateMachine.SMStates.BoombatActivated);
            }
        }

    } //! FlyingMineActivateContinuous()

    public override void OnTriggerEnter(Collider cCollider)
    {
		// A PickUp entering the trigger destroys the bat. A Rock also earns a trophy. Setting
		// m_dead blocks every later activation call.
		PickUp lPickUp = cCollider.GetComponent<PickUp>();
		if (lPickUp != null)
		{
			//Play explosion sound and instantiate an explosion.
			AkSoundEngine.PostEvent("Play_bat_explode", this.gameObject);

			//Rock bat destroyed
			if (cCollider.GetComponent<Rock>() != null)
			{
				App.getInstance().AwardTrophy(App.Trophies.RockinMudokon);
			}

			GameObject.Instantiate(this.m_cBatGib, this.transform.position, this.transform.rotation);

			this.Active = false;
			m_dead = true;
		}
		else if (cCollider.GetComponent<Abe>())
		{
			// Abe takes difficulty-scaled damage on each trigger entry, not continuously while
			// overlapping.
			TakeDamageMessage lMessage = new TakeDamageMessage(TakeDamageMessage.Types.Bat, this.m_cDamage.GetDifficultyValue(), 0.0f, this.transform);
			App.abe.TakeDamageInterface(lMessage);
		}

    } //! OnTriggerEnter()

    public override bool StoreState()
    {
        // Replaces any earlier snapshot with a fresh object each call. The bat fields are filled
        // before the FlyingMine fields are added by base.StoreState.
        this.ObjectState = new BoomBatObjectState();
        BoomBatObjectState myState = this.ObjectState as BoomBatObjectState;

        myState.m_savedWillLoop = this.m_willLoop;
        myState.m_savedActivateTimer = this.m_activateTimer;
        myState.m_savedSplineDeactivationMark = this.m_splineDeactivationMark;
        myState.m_savedDead = this.m_dead;
        myState.m_savedActivateContinuous = this.m_activateContinuous;

        base.StoreState();

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // Restores unless the object resets on level load and the restore is not forced. Passing
        // bForceRestore overrides that skip.
        if ((WillResetOnLevelLoad() && !bForceRestore) == false)
        {
            // Requires an earlier StoreState so that ObjectState holds a BoomBatObjectState.
            BoomBatObjectState myState = this.ObjectState as BoomBatObjectState;

            base.RestoreState(false);

            this.m_willLoop = myState.m_savedWillLoop;
            this.m_activateTimer = myState.m_savedActivateTimer;
            this.m_splineDeactivationMark = myState.m_savedSplineDeactivationMark;
            this.m_dead = myState.m_savedDead;
            this.m_activateContinuous = myState.m_savedActivateContinuous;

            // The parent group is notified only after all bat fields have been restored.
            if (parentBats) {
                parentBats.NotifyRestore();
            }
        }
    }

    public override bool UpdateState()
    {
        // Updating the snapshot is a full re-store.
        return this.StoreState();
    }


    /***************************************************************************/
    #region JAWState methods

    private void ActivatedEnter()
    {
        this.m_activateTimer = 0;
    }

    private void ActivatedExecute()
    {
        // With a 0.5 s delay at 60 fps the timer first exceeds the delay after about 31 frames,
        // and the state then becomes Fly.
        this.m_activateTimer += Time.deltaTime;
        if (this.m_activateTimer > this.m_activateDelay)
        {
            base.SetState(JAWStateMachine.SMStates.BoombatFly);
        }
    }

    private void ActivatedExit()
    {
    }


    private void FlyEnter()
    {
        // A continuous activation switches the controller to Loop mode. Otherwise LoopTriggered
        // marks a single run, which also blocks further activation.
        this.m_cAnimator.SetTrigger("tFly");
        if (this.m_activateContinuous)
        {
            this.repeatControl.Mode = RepeatController.RepeatMode.Loop;
        }
        else
        {
            this.repeatControl.LoopTriggered = true;
        }

        AkSoundEngine.PostEvent("Play_bat_chase", this.gameObject);
    }

    private void FlyExecute()
    {
        if (this.repeatControl.BezierSplineGO != null)
        {
            // Points the bat along the spline direction at its current parameter. This is skipped
            // when no spline is assigned.
            this.transform.forward = this.repeatControl.BezierSplineGO.CalculateTangent(this.repeatControl.m_position.T);
        }
    }

    private void FlyExit()
    {
    }

    private void IdleEnter()
    {
        // Plays each time the machine enters Idle, including the first Init.
        AkSoundEngine.PostEvent("Play_bat_idle", this.gameObject);
    }

    private void IdleExecute()
    {
    }

    private void IdleExit()
    {
    }

    #endregion

} //! class Boom Bat
