/*
 * Runs a pole slope as three states kept in step with an Animator through the bools bDescend and
 * bFinalStage: poles up, descending and poles down. StartEvent, or outside code setting bDescend,
 * moves it from up into descending. Descending waits for the animator to settle in Poles_Down
 * before switching to poles down. The first arrival at poles down sets the linked Impender rolling
 * and marks the puzzle complete, and bFinalStage is raised after FinalStageTimer seconds there, or
 * at once on any later entry. The completion flag, timer and both animator bools are saved and
 * restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImpenderSlope : JAWStateDriven
{
    public Impender mImpender;
    /// <summary>
    /// Animator state hashes computed once from full layer-qualified paths; DescendExecute compares
    /// the current state against m_nPolesDown.
    /// </summary>
    private static int m_nPolesUp = Animator.StringToHash("Base Layer.Poles_Up");
    private static int m_nPolesDecend = Animator.StringToHash("Base Layer.Poles_Descend");
    private static int m_nPolesDown = Animator.StringToHash("Base Layer.Poles_Down");
    private static int m_nPolesFinal = Animator.StringToHash("Base Layer.Poles_Final");

    private bool bPuzzleComplete;

    private float m_timer;
    /// <summary>
    /// Seconds spent in poles down before bFinalStage is set; the default of 8 at a steady 60
    /// frames per second is about 480 frames.
    /// </summary>
    public float FinalStageTimer = 8.0f;
   
    // Use this for initialization
    void Start()
    {
        // Dictionary: Map states to functions
        Dictionary<SMStates, JAWState> MyStates = new Dictionary<SMStates, JAWState>(MyStateMachineComparer.Instance)
        {
            { SMStates.ImpenderSlopePolesUp, new JAWState(PolesUpEnter, PolesUpExecute, PolesUpExit) },
            { SMStates.ImpenderSlopePolesDown, new JAWState(PolesDownEnter, PolesDownExecute, PolesDownExit) },
            { SMStates.ImpenderSlopePolesDescend, new JAWState(DescendEnter, DescendExecute, DescendExit) }
        };

        Init(MyStates, SMStates.ImpenderSlopePolesUp);

        base.Start();
    }

    void PolesUpEnter()
    {
        m_cAnimator.SetBool("bDescend", false);
        m_cAnimator.SetBool("bFinalStage", false);
    }

    void PolesUpExecute()
    {
        // Lets outside code start the descent by setting the animator bool directly; PolesUpEnter
        // clears it on entry so an old true value does not skip straight through.
        if (m_cAnimator.GetBool("bDescend"))
        {
            SetState(DescendEnter, DescendExecute, DescendExit);
        }

    }

    void PolesUpExit()
    {
    }

    void DescendEnter()
    {
        m_cAnimator.SetBool("bDescend", true);
        m_cAnimator.SetBool("bFinalStage", false);
    }

    void DescendExecute()
    {
        // Switches only when layer 0 is not in a transition and its current state is Poles_Down,
        // so frames in the middle of a blend are ignored and the descend animation has fully
        // finished.
        if (!m_cAnimator.IsInTransition(0) && m_cCurrentStateInfo.nameHash == m_nPolesDown)
        {
            SetState(SMStates.ImpenderSlopePolesDown);
        }
    }

    void DescendExit()
    {
    }

    void PolesDownEnter()
    {
        m_timer = 0.0f;
        m_cAnimator.SetBool("bDescend", true);
        // False on the first entry, so the final stage waits for the timer; true on any later
        // entry, so it is set at once.
        m_cAnimator.SetBool("bFinalStage", bPuzzleComplete);
        // Only the first entry starts the Impender rolling. With no Impender assigned, rolling is
        // skipped but the puzzle is still marked complete.
        if (mImpender != null && !bPuzzleComplete)
        {
            mImpender.SetRolling();
        }
        bPuzzleComplete = true;
    }

    void PolesDownExecute()
    {
        // With the timer at 7.99 and a 0.02 step it reaches 8.01 and passes the default limit.
        // From then on the bool is set again every frame, and since the timer is saved, a restore
        // resumes the count.
        m_timer += Time.deltaTime;
        if (m_timer > FinalStageTimer)
        {
            m_cAnimator.SetBool("bFinalStage", true);
        }
    }

    void PolesDownExit()
    {
    }

    public void StartEvent()
    {
        // Ignored once the puzzle is complete, so the sequence cannot be started again.
        if (!bPuzzleComplete)
        {
            SetState(SMStates.ImpenderSlopePolesDescend);
        }

    }

    public override bool StoreState()
    {
        ObjectState = new ImpenderSlopeObjectState();

        ImpenderSlopeObjectState state = ObjectState as ImpenderSlopeObjectState;

        state.m_savedPuzzleComplete = bPuzzleComplete;
        state.m_savedTimer = m_timer;

        // The bools are read back from the animator itself, so they also capture values that
        // outside code set.
        state.m_savedAnimatorDescend = m_cAnimator.GetBool("bDescend");
        state.m_savedAnimatorFinalStage = m_cAnimator.GetBool("bFinalStage");

        base.StoreState();

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        if (!bForceRestore && WillResetOnLevelLoad() == true)
        {
            return;
        }
        ImpenderSlopeObjectState state = ObjectState as ImpenderSlopeObjectState;

        // The base restore runs first, and the fields and animator bools are applied over it.
        base.RestoreState();
     
        bPuzzleComplete = state.m_savedPuzzleComplete;
        m_timer = state.m_savedTimer;

        m_cAnimator.SetBool("bDescend", state.m_savedAnimatorDescend);
        m_cAnimator.SetBool("bFinalStage", state.m_savedAnimatorFinalStage);
    }

    public override bool UpdateState()
    {
        return StoreState();
    }


    #region ImpenderSlopeObjectState
    /// <summary>
    /// Save snapshot holding the completion flag, the poles-down timer and the two animator bools
    /// on top of the state-driven base state.
    /// </summary>
    public class ImpenderSlopeObjectState : StateDrivenObjectState
    {
        private const int nVersion = 0;

        public bool  m_savedPuzzleComplete;
        public float m_savedTimer;
        public bool  m_savedAnimatorDescend;
        public bool  m_savedAnimatorFinalStage;

        public ImpenderSlopeObjectState()
            : base()
        {}

        private ImpenderSlopeObjectState(ImpenderSlopeObjectState state) : base(state)
        {
        	m_savedPuzzleComplete    = state.m_savedPuzzleComplete;
            m_savedTimer             = state.m_savedTimer;
            m_savedAnimatorDescend   = state.m_savedAnimatorDescend;
            m_savedAnimatorFinalStage = state.m_savedAnimatorFinalStage;
        }

        public override ScriptedObjectState Clone()
        {
            ImpenderSlopeObjectState clone = new ImpenderSlopeObjectState(this);
            return clone;
        }

    	public override void IO()
		{
	        int nSerializedVersion = nVersion;
    	    // The field order is the save layout: version, completion flag, timer, descend bool,
    	    // final-stage bool, then the base fields.
    	    IOStream.IO(ref nSerializedVersion);
	    
	        IOStream.IO(ref m_savedPuzzleComplete);
    	    IOStream.IO(ref m_savedTimer);
        	IOStream.IO(ref m_savedAnimatorDescend);
	        IOStream.IO(ref m_savedAnimatorFinalStage);   
	        
	        base.IO();
	    }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.ImpenderSlopeObjectState;
        } 
    }
    #endregion
}
