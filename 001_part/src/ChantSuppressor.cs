/*
 * Hazard that listens for Abe's chant and zaps whoever chanted, built on the explosive base class
 * and its state machine. Each instance is in a shared static list from Awake until OnDestroy.
 * Start sets up two states. Idle polls the shared ear for new chant words; if the chanter's body
 * centre is inside the effect range, it records that chanter and switches to Alerted. Alerted
 * drives the animator through the shock and back to idle. Separately, Update fades the eye
 * material in and out as Abe enters or leaves the range, and taking damage triggers a delayed
 * explosion. StoreState and RestoreState carry the zap, target and glow state through the nested
 * save object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChantSuppressor : Explosive, AIMessageDamage
{
    /// <summary>
    /// Shared registry of live suppressors: Awake adds each one and OnDestroy removes it. The 16 is
    /// only an initial capacity, not a limit.
    /// </summary>
    public static List<ChantSuppressor> m_lstChantSuppressors = new List<ChantSuppressor>(16);

    public enum State
    {
        Idle,
        Zap,
    }

    /// <summary>
    /// This one volume is tested twice: against the chanter's position to raise the alert, and
    /// against Abe's position to drive the eye glow.
    /// </summary>
    public OOBB m_cEffectRange;
    protected LightningArc m_lightningArc;
    protected TakeDamageMessage m_cZapDamageMessage;
    protected Transform m_alertTarget;
    /// <summary>
    /// Full-path hashes are computed once for all instances. AlertedExecute compares them with the
    /// animator's current state hash.
    /// </summary>
    protected static int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
    protected static int m_nZapState = Animator.StringToHash("Base Layer.Shock");
    public State m_eState;

    public Transform m_cZapImpactOrigin;
    public GameObject m_cZapImpactSuppressor;
    public GameObject m_cZapImpactAbe;
    public Renderer m_cEyeRenderer;

    #region Private Variables used to do a glow effect
    /// <summary>
    /// Seconds elapsed in the current glow fade; StartLightTransition resets it to zero.
    /// </summary>
    private float m_fLightTransitionTimeChantSuppressor = 0f;
    /// <summary>
    /// Glow state reached when the last fade finished. It flips only in FinishLightTransition, not
    /// when a fade starts.
    /// </summary>
    private bool m_bLightIsOnChantSuppressor = false;
    private bool m_bLightTransitioningChantSuppressor = false;
    #endregion
    
    /// <summary>
    /// Result of the latest range test in UpdateEyeMaterial, kept here so it can be saved and
    /// restored.
    /// </summary>
    private bool m_bAbeInRangeChantSuppressor = false;
    
    #region Public variables to control the Glow effect's behaviour
    /// <summary>
    /// Seconds a full fade takes; fade progress is the elapsed time divided by this.
    /// </summary>
    public float m_fLightTransitionDuration = 1.0f;
    public float m_fEmissive1Inactive = 1f;
    public float m_fEmissive1Active = 12f;    
    public float m_fEmissive2Inactive = 1f;
    public float m_fEmissive2Active = 4f;
    
    // TintColr and Emmissive Colors are separately animated
    public Color m_cEmissiveColorTint1Active = Color.red;
    public Color m_cEmissiveColorTint1Inactive = Color.red;
    public Color m_cEmissiveColorTint2Active = Color.red;
    public Color m_cEmissiveColorTint2Inactive = Color.red; 
    #endregion 

    public override void Awake()
    {
        m_lstChantSuppressors.Add(this);
        m_lightningArc = transform.GetComponentInChildren<LightningArc>();
        GameObject cAbe = GameObject.Find( "Abe" );
        // By default the arc aims at Abe's zappable point, and DoAlertZap later retargets it to
        // the alerted target. If there is no arc or no object named Abe, the target is left as it
        // was.
        if (m_lightningArc != null && cAbe != null)
        {
            Zappable zappable = cAbe.GetComponent<Zappable>();
            if (zappable != null)
            {
                m_lightningArc.target = zappable.target;
            }
        }

        base.Awake();
    }

    // Use this for initialization
    public override void Start()
    {
        // Maps each state to its enter, execute and exit callbacks. Init starts in the idle state,
        // so IdleExecute runs until a chant is heard.
        Dictionary<JAWStateMachine.SMStates, JAWState> stateDelegates = new Dictionary<JAWStateMachine.SMStates, JAWState>( MyStateMachineComparer.Instance )
        {
            { JAWStateMachine.SMStates.ChantSuppressorIdle, new JAWState(IdleEnter, IdleExecute, IdleExit) },
            { JAWStateMachine.SMStates.ChantSuppressorAlterted, new JAWState(AlertedEnter, AlertedExecute, AlertedExit) }
        };

        Init(stateDelegates, JAWStateMachine.SMStates.ChantSuppressorIdle);

        // A single zap message is built here with this transform as its source and is reused by
        // every DoAlertZap.
        m_cZapDamageMessage = new TakeDamageMessage( TakeDamageMessage.Types.Zap, 0, 0.0f, transform );


        // Glow effect variables
        // Checks if not Chantelle and initializes Material Setting
        if(!(this is Chantelle) && m_cEyeRenderer != null)
        {
            // If there were values in there from before (if this  is a second time this method was called), reset the values.
            m_cEyeRenderer.material.SetFloat("_Emissive_Intensity1", m_fEmissive1Inactive);
            // Reading Renderer.material gives this renderer its own material instance, so these
            // writes and the later fades change only this suppressor's eye.
            m_cEyeRenderer.material.SetFloat("_Emissive_Intensity2", m_fEmissive2Inactive);
            m_cEyeRenderer.material.SetColor("_TintColor1", m_cEmissiveColorTint1Inactive);
            m_cEyeRenderer.material.SetColor("_TintColor2", m_cEmissiveColorTint2Inactive);
        }

        base.Start();
    }

    public override void Update()
    {
        // The eye glow is not used by Chantelle
        if (!(this is Chantelle))
        {
            // Runs every frame before base.Update, so the glow follows Abe regardless of the
            // Idle/Alerted state machine.
            UpdateEyeMaterial();
        }

        base.Update();
    }

	public override void OnDestroy ()
	{
        m_lstChantSuppressors.Remove( this );
		base.OnDestroy ();
	}
	
	public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
	{
		// Damage is not applied at once: each call starts its own coroutine, which explodes after
		// a delay.
		StartCoroutine( TakeDamageEvent( cTakeDamageMessage ) );
	}
		
	IEnumerator TakeDamageEvent(TakeDamageMessage cTakeDamageMessage)
	{
		// Float Random.Range picks a delay between the inherited min and max chain delays, both
		// inclusive.
		yield return new WaitForSeconds( Random.Range( m_minChainDelay, m_maxChainDelay ) );
		
		AkSoundEngine.PostEvent("Play_chant_suppressor_death", gameObject);
		// Explodes with the inherited damage value and tags the explosion as coming from a chant
		// suppressor.
		Explode(false, m_damage, Explosion.ExplosionSource.ChantSuppressor, null );
	}

    // Updates the eye glow when Abe enters or leaves the effect range
    private void UpdateEyeMaterial()
    {
        // If Abe is in the effect range, then the light should turn on.
        m_bAbeInRangeChantSuppressor = m_cEffectRange.Contains( App.abe.transform.position );

        // If Abe comes in, start the Light turrening ON.
        if (m_bLightTransitioningChantSuppressor == false)
        {
            // A fade starts only when the range test and the settled light state disagree: Abe
            // inside with the light off, or Abe outside with it on. The direction is fixed when
            // the fade starts, so a fade that begins as Abe enters runs to the end even if he
            // leaves; the reverse fade starts on a later frame.
            if ((m_bAbeInRangeChantSuppressor && m_bLightIsOnChantSuppressor == false) || (m_bAbeInRangeChantSuppressor == false && m_bLightIsOnChantSuppressor))
            {
                StartLightTransition();
            }
        }
        else
        {
            // While in transition, update colors & emittives, gradually lerping towards the target.
            UpdateLightTransition();
        }
    }

    void StartLightTransition()
    {
        m_bLightTransitioningChantSuppressor = true;
        // Only the clock is reset here; the material first changes when UpdateLightTransition runs
        // on a later frame.
        m_fLightTransitionTimeChantSuppressor = 0f;
    }

    void FinishLightTransition()
    {
        m_bLightTransitioningChantSuppressor = false;
        // Toggling works instead of copying the range result because a fade only starts when the
        // two disagree.
        m_bLightIsOnChantSuppressor = !m_bLightIsOnChantSuppressor;
    }

    void UpdateLightTransition()
    {
        m_fLightTransitionTimeChantSuppressor += Time.deltaTime;
        // Progress runs from 0 to 1. For example, with duration 1.0 and 0.25 s frames, x is 0.25,
        // 0.5, 0.75, 1, and an intensity fading from 1 to 12 becomes 3.75, 6.5, 9.25, then 12.
        float x = m_fLightTransitionTimeChantSuppressor / m_fLightTransitionDuration;

        if (x > 1)
        {
            // Clamping lands the last frame on exactly 1, which the equality check below needs to
            // end the fade.
            x = 1;
        }
        // if light is on, then it turns off (transitioning variable determines whether the Light is being checked/updated)
        if (m_cEyeRenderer != null && m_bLightIsOnChantSuppressor)
        {
            m_cEyeRenderer.material.SetFloat("_Emissive_Intensity1", Mathf.Lerp(m_fEmissive1Active, m_fEmissive1Inactive, x));
            m_cEyeRenderer.material.SetFloat("_Emissive_Intensity2", Mathf.Lerp(m_fEmissive2Active, m_fEmissive2Inactive, x));
            m_cEyeRenderer.material.SetColor("_TintColor1", Color.Lerp(m_cEmissiveColorTint1Active, m_cEmissiveColorTint1Inactive, x));
            m_cEyeRenderer.material.SetColor("_TintColor2", Color.Lerp(m_cEmissiveColorTint2Active, m_cEmissiveColorTint2Inactive, x));            
        }
        else if (m_cEyeRenderer != null)
        {
            m_cEyeRenderer.material.SetFloat("_Emissive_Intensity1", Mathf.Lerp(m_fEmissive1Inactive, m_fEmissive1Active, x));
            m_cEyeRenderer.material.SetFloat("_Emissive_Intensity2", Mathf.Lerp(m_fEmissive2Inactive, m_fEmissive2Active, x));
            m_cEyeRenderer.material.SetColor("_TintColor1", Color.Lerp(m_cEmissiveColorTint1Inactive, m_cEmissiveColorTint1Active, x));
            m_cEyeRenderer.material.SetColor("_TintColor2", Color.Lerp(m_cEmissiveColorTint2Inactive, m_cEmissiveColorTint2Active, x));
        }
        
        if (x == 1)
        {
            // Only the last frame flips the light flag, and by then the material already holds the
            // target values.
            FinishLightTransition();
        }
    }

    protected void DoAlertZap()
    {
        // Needs both an arc and a target recorded by IdleExecute; without either, nothing happens.
        if (m_lightningArc != null && m_alertTarget != null)
        {
            m_lightningArc.Reset();
            Messenger.SendMessage( m_cZapDamageMessage, m_alertTarget );
            App.camera.TriggerExposureEffect( (int)DynamicCamera.eAnimationLayer.ExposureLayer1, "Exposure Layer 1.ChantSuppressor_exposure", true );
            CameraShake cameraShakeBase = App.camera.GetComponent<CameraShake>();
            if (cameraShakeBase != null)
            {
                cameraShakeBase.Shake(4f, 15f, 1.5f);
            }
            Zappable zappable = m_alertTarget.GetComponent<Zappable>();
            Transform victimTransform;
            // The target's Zappable aim point is used for both the arc and the impact effect when
            // present; otherwise its own transform is used.
            if (zappable != null)
            {
                victimTransform = zappable.target;
                m_lightningArc.target = zappable.target;
            }
            else
            {
                victimTransform = m_alertTarget.transform;
                m_lightningArc.target = m_alertTarget.transform;
            }
            Transform zapImpactAbe = ((GameObject)Instantiate( m_cZapImpactAbe, victimTransform.position, victimTransform.rotation )).transform;
            // Turns the impact effect so it faces from the victim back toward the suppressor.
            zapImpactAbe.forward = (transform.position - victimTransform.position).normalized;

            if (m_cZapImpactOrigin != null)
            {
                // The suppressor-side impact spawns only when an origin point is assigned.
                Instantiate( m_cZapImpactSuppressor, m_cZapImpactOrigin.position, m_cZapImpactOrigin.rotation );
            }
        }
    }

    public override bool StoreState()
    {
        // The save object is created on the first store and reused on later ones.
        if (ObjectState == null)
            ObjectState = new ChantSuppressorObjectState();

        ChantSuppressorObjectState chantSuppressorObjectState = ObjectState as ChantSuppressorObjectState;

        chantSuppressorObjectState.m_savedAnimatorZap = m_cAnimator.GetBool( "bZap" );
        // The target is stored as a Savable reference and turned back into a transform in
        // RestoreState.
        chantSuppressorObjectState.m_savedAlertTargetReference = Savable.GetTransformReference( m_alertTarget );
        chantSuppressorObjectState.m_eSavedState = m_eState;

        chantSuppressorObjectState.m_fSavedLightTransitionTime = m_fLightTransitionTimeChantSuppressor;
        chantSuppressorObjectState.m_bSavedLightIsOnChantSuppressor = m_bLightIsOnChantSuppressor;
        chantSuppressorObjectState.m_bSavedLightTransitioning = m_bLightTransitioningChantSuppressor;
        chantSuppressorObjectState.m_bSavedAbeInRange = m_bAbeInRangeChantSuppressor;

        // Material values are captured only for eyes that UpdateEyeMaterial drives.
        if (!(this is Chantelle) && m_cEyeRenderer != null)
        {
            chantSuppressorObjectState.m_fSavedMaterialEmissive1 = m_cEyeRenderer.material.GetFloat( "_Emissive_Intensity1" );
            chantSuppressorObjectState.m_fSavedMaterialEmissive2 = m_cEyeRenderer.material.GetFloat( "_Emissive_Intensity2" );
            chantSuppressorObjectState.m_cSavedEmissiveColorTint1 = m_cEyeRenderer.material.GetColor( "_TintColor1" );
            chantSuppressorObjectState.m_cSavedEmissiveColorTint2 = m_cEyeRenderer.material.GetColor( "_TintColor2" );
        }

        base.StoreState();
        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // Unless forced, objects that WillResetOnLevelLoad reports will reset skip restoring
        // entirely.
        if (!bForceRestore && WillResetOnLevelLoad())
            return;

        ChantSuppressorObjectState chantSuppressorObjectState = ObjectState as ChantSuppressorObjectState;

        // The base state is restored first, and this class's fields and the animator bool are
        // applied on top of it.
        base.RestoreState( false );

        m_cAnimator.SetBool( "bZap", chantSuppressorObjectState.m_savedAnimatorZap );
        m_alertTarget = Savable.GetTransform( chantSuppressorObjectState.m_savedAlertTargetReference );
        m_eState = chantSuppressorObjectState.m_eSavedState;

        m_fLightTransitionTimeChantSuppressor = chantSuppressorObjectState.m_fSavedLightTransitionTime;
        m_bLightIsOnChantSuppressor = chantSuppressorObjectState.m_bSavedLightIsOnChantSuppressor;
        m_bLightTransitioningChantSuppressor = chantSuppressorObjectState.m_bSavedLightTransitioning;
        m_bAbeInRangeChantSuppressor = chantSuppressorObjectState.m_bSavedAbeInRange;

        if (!(this is Chantelle) && m_cEyeRenderer != null)
        {
            m_cEyeRenderer.material.SetFloat( "_Emissive_Intensity1", chantSuppressorObjectState.m_fSavedMaterialEmissive1 );
            m_cEyeRenderer.material.SetFloat( "_Emissive_Intensity2", chantSuppressorObjectState.m_fSavedMaterialEmissive2 );
            m_cEyeRenderer.material.SetColor( "_TintColor1", chantSuppressorObjectState.m_cSavedEmissiveColorTint1 );
            m_cEyeRenderer.material.SetColor( "_TintColor2", chantSuppressorObjectState.m_cSavedEmissiveColorTint2 );
        }
    }

    public override bool UpdateState()
    {
        // Updating means storing afresh over the existing save object.
        return StoreState();
    }

    void AlertedEnter()
    {
        // m_eState mirrors the state machine so it can be saved and checked in IdleExecute.
        m_eState = State.Zap;
        // Setting bZap asks the animator to enter the shock state; AlertedExecute clears it once
        // the animator is there.
        Animator.SetBool( "bZap", true );
    }
  
    void AlertedExecute()
    {
        if (!InStateTransition)
        {
            // First phase: once the animator has settled in the shock state, clear bZap so it can
            // return to idle, mark the second phase and play the zap sound.
            if (CurrentStateInfo.nameHash == m_nZapState && !Animator.IsInTransition( 0 ))
            {
                Animator.SetBool( "bZap", false );
                InStateTransition = true;
                AkSoundEngine.PostEvent( "Play_chant_suppressor_zap", gameObject );
            }
        }
        else
        {
            // Second phase: once the animator has settled back in idle, return to the idle state,
            // whose enter callback sets m_eState back to Idle.
            if (CurrentStateInfo.nameHash == m_nIdleState && !Animator.IsInTransition( 0 ))
            {
                SetState( JAWStateMachine.SMStates.ChantSuppressorIdle, false, false );
            }
        }
    }

    void AlertedExit()
    {
    }

    void IdleEnter()
    {
        m_eState = State.Idle;
    }

    protected void CheckForChanting(Transform cSender, ref Vector3 vecPosition)
    {
        // Only Abe and AbeElum senders produce a position. For any other sender, or one with no
        // Character, the position stays at the world origin, and that is what the range test
        // checks.
        Character character = cSender.GetComponent<Character>();

        Vector3 vec = Vector3.zero;
        if (character is Abe)
        {
            vec = App.getInstance().m_Abe.transform.position;
            // The test point is the body centre, half the character's height above its transform.
            vec.y += App.getInstance().m_Abe.GetComponent<Abe>().Height / 2;
        }
        else if (character is AbeElum)
        {
            vec = App.getInstance().m_Abe.m_cAbeElum.transform.position;
            vec.y += App.getInstance().m_Abe.m_cAbeElum.GetComponent<AbeElum>().Height / 2;
        }

        vecPosition = vec;
    }


    /// <summary>
    /// Time of the last chant word acted on; it starts at -1 so that a first word with any other
    /// time counts as new.
    /// </summary>
    protected float m_fTimeOfLastWordHeard = -1;

    void IdleExecute()
    {
        Ear2.WordSpokenData wordSpokenData = Ear2.GetInstance().CheckWord( Ear2.Word.AbeChant );
        // A word whose spoken time matches the last one handled is skipped, so each word is acted
        // on only once.
        if (wordSpokenData.cSender != null && wordSpokenData.fWordSpokenTime != m_fTimeOfLastWordHeard)
        {
            // The time is recorded before the range test, so a chant heard out of range is not
            // rechecked later.
            m_fTimeOfLastWordHeard = wordSpokenData.fWordSpokenTime;
            Vector3 pos = Vector3.zero;
            CheckForChanting( wordSpokenData.cSender, ref pos );

            // Only an in-range chant heard while idle records the sender and raises the alert.
            if (m_cEffectRange.Contains( pos ) && m_eState == State.Idle)
            {
                m_alertTarget = wordSpokenData.cSender;
                SetState( JAWStateMachine.SMStates.ChantSuppressorAlterted, false, false );
            }
        }
    }

    void IdleExit()
    {
    }

    // State Object
    public class ChantSuppressorObjectState : ExplosiveObjectState
    {
        /// <summary>
        /// Written first in IO as the save-format version.
        /// </summary>
        private const int nVersion = 0;

        public bool m_savedAnimatorZap = false;
        /// <summary>
        /// Holds the Savable reference for the alert target, not the transform itself.
        /// </summary>
        public int m_savedAlertTargetReference = 0;
        
        public State m_eSavedState;

        public float m_fSavedLightTransitionTime = 0f;
        public bool m_bSavedLightIsOnChantSuppressor = false;
        public bool m_bSavedLightTransitioning = false;
        public bool m_bSavedAbeInRange = false;
        public float m_fSavedMaterialEmissive1 = 0;
        public float m_fSavedMaterialEmissive2 = 0;

        public Color m_cSavedEmissiveColorTint1 = new Color( );
        public Color m_cSavedEmissiveColorTint2 = new Color( );

        public ChantSuppressorObjectState()
        {

        }

        /// <summary>
        /// Copy constructor used by Clone; the base copies its own fields first, then every field
        /// this class adds is copied.
        /// </summary>
        public ChantSuppressorObjectState(ChantSuppressorObjectState state)
            : base(state )
        {
            m_savedAnimatorZap = state.m_savedAnimatorZap;
            m_savedAlertTargetReference = state.m_savedAlertTargetReference;

            m_eSavedState = state.m_eSavedState;

            m_fSavedLightTransitionTime = state.m_fSavedLightTransitionTime;
            m_bSavedLightIsOnChantSuppressor = state.m_bSavedLightIsOnChantSuppressor;
            m_bSavedLightTransitioning = state.m_bSavedLightTransitioning;
            m_bSavedAbeInRange = state.m_bSavedAbeInRange;
            m_fSavedMaterialEmissive1 = state.m_fSavedMaterialEmissive1;
            m_fSavedMaterialEmissive2 = state.m_fSavedMaterialEmissive2;
            m_cSavedEmissiveColorTint1 = state.m_cSavedEmissiveColorTint1;
            m_cSavedEmissiveColorTint2 = state.m_cSavedEmissiveColorTint2;
        }

        public override ScriptedObjectState Clone()
        {
            return new ChantSuppressorObjectState( this );
        }

        public override void IO()
        {
            // The version goes through a local because a const cannot be passed by ref.
            int nObjectVersion = nVersion;
            IOStream.IO( ref nObjectVersion );

            #region Save Data

            // Chant Suppressor Variables 
            IOStream.IO( ref m_savedAnimatorZap );
            // IO takes each field by ref, so this one sequence serves both save and load;
            // reordering or adding fields changes the stream layout.
            IOStream.IO( ref m_savedAlertTargetReference );
            // The enum goes through IOEnum rather than IO.
            IOStream.IOEnum( ref m_eSavedState );
            IOStream.IO( ref m_fSavedLightTransitionTime );
            IOStream.IO( ref m_bSavedLightIsOnChantSuppressor );
            IOStream.IO( ref m_bSavedLightTransitioning );
            IOStream.IO( ref m_bSavedAbeInRange );
            IOStream.IO( ref m_fSavedMaterialEmissive1 );
            IOStream.IO( ref m_fSavedMaterialEmissive2 );
            IOStream.IO( ref m_cSavedEmissiveColorTint1 );
            IOStream.IO( ref m_cSavedEmissiveColorTint2 );
            #endregion

            // Base fields follow this class's fields in the stream.
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            // Identifies this state type to SaveLoad.
            return SaveLoad.ClassID.ChantSuppressorObjectState;
        }
    }
}
