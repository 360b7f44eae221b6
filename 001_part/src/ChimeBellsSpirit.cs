/*
 * Saves and restores the state of a chime-bell spirit effect, which combines a
 * ParticleSetting_JAW, a tailtransformer_JAW and a ParticleSystem on the same GameObject. Awake
 * looks up the three components and gives the object a fresh save ID. StoreState copies the
 * component fields into a new nested ChimeBellSpiritObjectState, and IO streams that state.
 * RestoreState writes the saved values back onto the components. Each saved field passes through
 * the copy constructor, IO, StoreState and RestoreState, so a field added in one place must be
 * added in all four.
 */
using UnityEngine;

/// <summary>
/// Scripted object whose own job is persistence: it copies values between its sibling components
/// and a ScriptedObjectState snapshot.
/// </summary>
public class ChimeBellsSpirit : ScriptedObject
{
    // Types
    public class ChimeBellSpiritObjectState : ScriptedObjectState
    {
        //--------------------******************** VERSION ********************--------------------
        //										*** VERSION ***
        private const int nVersion = 0;

        //*************************************** VARIABLES ***************************************
        public float m_savedLifeTime;
        public bool m_savedFade;
        public float m_savedCurrentLifeTime;
        /// <summary>
        /// The chime bell link is saved as an int handle from Savable.GetChimeBellsReference and
        /// turned back into an object by Savable.GetChimeBells on restore.
        /// </summary>
        public int m_savedChimeBellReference;

        /// <summary>
        /// Tail transformer settings: speed, path and weave shape, and scale curve.
        /// </summary>
        public float m_savedSpeed;
        public float m_savedPathDisplacement;
        public int m_savedWeaveCycles;
        public float m_savedWeaveDisplacement;
        public float m_savedStartScale;
        public float m_savedMaxScale;
        public float m_savedPointOfMaxScale;

        /// <summary>
        /// Tail transformer working values (elapsed time, travel vector, start point, cached
        /// inverse duration, widths). Restoring them puts back its internal progress, not only its
        /// settings.
        /// </summary>
        public float m_savedTime;
        public Vector3 m_savedTravel;
        public float m_savedTravelLength;
        public Vector3 m_savedStartPosition;
        public float m_savedInverseDuration;
        public Vector3 m_savedDisplacementNormal;
        public float m_savedTotalTime;
        public float m_savedTimeOfMaxWidth;
        public float m_savedStartLength;
        public float m_savedStartWidth;
        public float m_savedMaxLength;
        public float m_savedMaxWidth;

        /// <summary>
        /// Snapshot of the ParticleSystem, taken and applied through Savable helpers.
        /// </summary>
        public ParticleSystemState m_savedParticleSystemState;

        //--------------------------******************** CONSTRUCTORS ********************--------------------------
        //											*** CONSTRUCTORS ***
        #region 								*** CONSTRUCTORS ***

        //------------------------------------------- ChimeBellSpiritObjectState -------------------------------------------
        public ChimeBellSpiritObjectState()
            : base()
        {
        }

        //------------------------------------------- ChimeBellSpiritObjectState -------------------------------------------
        private ChimeBellSpiritObjectState( ChimeBellSpiritObjectState state )
            : base( state )
        {
            // Copies every field one by one; a field left out here would be lost whenever a state
            // is cloned.
            m_savedLifeTime = state.m_savedLifeTime;
            m_savedFade = state.m_savedFade;
            m_savedCurrentLifeTime = state.m_savedCurrentLifeTime;
            m_savedChimeBellReference = state.m_savedChimeBellReference;

            m_savedSpeed = state.m_savedSpeed;
            m_savedPathDisplacement = state.m_savedPathDisplacement;
            m_savedWeaveCycles = state.m_savedWeaveCycles;
            m_savedWeaveDisplacement = state.m_savedWeaveDisplacement;
            m_savedStartScale = state.m_savedStartScale;
            m_savedMaxScale = state.m_savedMaxScale;
            m_savedPointOfMaxScale = state.m_savedPointOfMaxScale;

            m_savedTime = state.m_savedTime;
            m_savedTravel = state.m_savedTravel;
            m_savedTravelLength = state.m_savedTravelLength;
            m_savedStartPosition = state.m_savedStartPosition;
            m_savedInverseDuration = state.m_savedInverseDuration;
            m_savedDisplacementNormal = state.m_savedDisplacementNormal;
            m_savedTotalTime = state.m_savedTotalTime;
            m_savedTimeOfMaxWidth = state.m_savedTimeOfMaxWidth;
            m_savedStartLength = state.m_savedStartLength;
            m_savedStartWidth = state.m_savedStartWidth;
            m_savedMaxLength = state.m_savedMaxLength;
            m_savedMaxWidth = state.m_savedMaxWidth;

            m_savedParticleSystemState = state.m_savedParticleSystemState;
        }

        #endregion

        //----------------------************************ INTERFACE HANDLING ************************----------------------
        //							*** ScriptedObjectState Interface ***
        //-------------------------------------------------- Clone --------------------------------------------------
        public override ScriptedObjectState Clone()
        {
            // Clone goes through the private copy constructor, so all fields, including the base
            // part, are duplicated.
            return new ChimeBellSpiritObjectState( this );
        }

        //------------------------------------------------- IO -------------------------------------------------
        public override void IO()
        {
            // The version number goes first in the stream, ahead of all data fields.
            int nMyVersion = nVersion;
            IOStream.IO( ref nMyVersion );

            // Every field is passed by ref in a fixed order, and that order is the stream layout.
            // Reordering, inserting or removing a line changes which value each later field is
            // read into.
            IOStream.IO( ref m_savedLifeTime );
            IOStream.IO( ref m_savedFade );
            IOStream.IO( ref m_savedCurrentLifeTime );
            IOStream.IO( ref m_savedChimeBellReference );
            
            IOStream.IO( ref m_savedSpeed );
            IOStream.IO( ref m_savedPathDisplacement );
            IOStream.IO( ref m_savedWeaveCycles );
            IOStream.IO( ref m_savedWeaveDisplacement );
            IOStream.IO( ref m_savedStartScale );
            IOStream.IO( ref m_savedMaxScale );
            IOStream.IO( ref m_savedPointOfMaxScale );

            IOStream.IO( ref m_savedTime );
            IOStream.IO( ref m_savedTravel );
            IOStream.IO( ref m_savedTravelLength );
            IOStream.IO( ref m_savedStartPosition );
            IOStream.IO( ref m_savedInverseDuration );
            IOStream.IO( ref m_savedDisplacementNormal );
            IOStream.IO( ref m_savedTotalTime );
            IOStream.IO( ref m_savedTimeOfMaxWidth );
            IOStream.IO( ref m_savedStartLength );
            IOStream.IO( ref m_savedStartWidth );
            IOStream.IO( ref m_savedMaxLength );
            IOStream.IO( ref m_savedMaxWidth );

            // The particle system snapshot has its own serializer on App.SaveLoadSystem and
            // follows the plain fields.
            App.SaveLoadSystem.IOParticleSystemState( ref m_savedParticleSystemState );

            // Base data is streamed after this class's fields, so it sits at the end of the
            // stream.
            base.IO();
        }

        //---------------------------------------------- GetClassID ----------------------------------------------
        public override SaveLoad.ClassID GetClassID()
        {
            // Identifies this state type to the save system.
            return SaveLoad.ClassID.ChimeBellSpiritObjectState;
        }
    }

    //-----------------------************************ UNITY INTERFACE ***********************************-----------------------
    //							*** UNITY INTERFACE ***
    #region 				*** UNITY INTERFACE ***

    public ParticleSetting_JAW m_cParticleSettings;
    public tailtransformer_JAW m_cTailTransformer;

    /// <summary>
    /// Private and passed by ref to Savable.RestoreParticleSystemState, so the restore call can
    /// replace this reference.
    /// </summary>
    private ParticleSystem m_cParticleSystem;

    //--------------------------------------------------- Awake ---------------------------------------------------
    private void Awake()
    {
        base.Awake();

        // These public fields are overwritten with the sibling components here, so any value set
        // in the inspector is replaced; they are null if a component is absent.
        m_cParticleSettings = GetComponent<ParticleSetting_JAW>();
        m_cTailTransformer = GetComponent<tailtransformer_JAW>();
        
        m_cParticleSystem = GetComponent<ParticleSystem>();

        // Each instance gets a new save ID when it wakes, replacing any ID the savable already
        // held.
        m_savable.ID = Savable.generateNewSaveID();
    }

    //--------------------------------------------------- Start ----------------------------------------------------
    public override void Start()
    {
        base.Start();
    }

    #endregion

    //***********************************************************************************************************
    //																Savable Methods
    //***********************************************************************************************************

    //------------------------------------------------- StoreState -------------------------------------------------
    public override bool StoreState()
    {
        // A new state object is built on every call and the previous snapshot is dropped.
        ObjectState = new ChimeBellSpiritObjectState();
        ChimeBellSpiritObjectState state = ObjectState as ChimeBellSpiritObjectState;

        // Without a ParticleSetting_JAW these fields keep their defaults (0, false), and restore
        // skips them again.
        if ( m_cParticleSettings != null )
        {
            state.m_savedLifeTime = m_cParticleSettings.lifeTime;
            state.m_savedFade = m_cParticleSettings.fade;
            state.m_savedCurrentLifeTime = m_cParticleSettings.m_fCurrentLifeTime;
            // The object reference cannot be streamed, so it is turned into an int handle here.
            state.m_savedChimeBellReference = Savable.GetChimeBellsReference( m_cParticleSettings.m_cChimeBellReference );
        }

        // The same skip rule applies to the tail transformer: a missing component leaves its
        // fields at default values.
        if ( m_cTailTransformer != null )
        {
            state.m_savedSpeed = m_cTailTransformer.speed;
            state.m_savedPathDisplacement = m_cTailTransformer.pathDisplacement;
            state.m_savedWeaveCycles = m_cTailTransformer.weaveCycles;
            state.m_savedWeaveDisplacement = m_cTailTransformer.weaveDisplacement;
            
            state.m_savedStartScale = m_cTailTransformer.startScale;
            state.m_savedMaxScale = m_cTailTransformer.maxScale;
            state.m_savedPointOfMaxScale = m_cTailTransformer.pointOfMaxScale;

            state.m_savedTime = m_cTailTransformer.m_time;
            state.m_savedTravel = m_cTailTransformer.m_travel;
            state.m_savedTravelLength = m_cTailTransformer.m_travelLength;
            state.m_savedStartPosition = m_cTailTransformer.m_startPosition;
            state.m_savedInverseDuration = m_cTailTransformer.m_inverseDuration;
            state.m_savedDisplacementNormal = m_cTailTransformer.m_displacementNormal;
            state.m_savedTotalTime = m_cTailTransformer.m_totalTime;
            state.m_savedTimeOfMaxWidth = m_cTailTransformer.m_timeOfMaxWidth;
            state.m_savedStartLength = m_cTailTransformer.m_startLength;
            state.m_savedStartWidth = m_cTailTransformer.m_startWidth;
            state.m_savedMaxLength = m_cTailTransformer.m_maxLength;
            state.m_savedMaxWidth = m_cTailTransformer.m_maxWidth;
        }

        // The particle snapshot is taken whether or not either component above was found.
        state.m_savedParticleSystemState = Savable.SaveParticleSystemState( m_cParticleSystem );

        // Base state is stored after this class's fields are filled.
        base.StoreState();

        // Always reports success, unlike Coin.StoreState, which can decline.
        return true;
    }

    //------------------------------------------------ RestoreState ------------------------------------------------
    public override void RestoreState( bool bForceRestore = false )
    {
        // Unless forced, an object that resets on level load keeps its fresh state and ignores the
        // snapshot.
        if ( bForceRestore == false && WillResetOnLevelLoad() == true ) return;

        // ObjectState must already hold a ChimeBellSpiritObjectState from StoreState or a load.
        // Otherwise the cast gives null and the field reads below fail.
        ChimeBellSpiritObjectState state = ObjectState as ChimeBellSpiritObjectState;

        // The base part is restored before the components, passing false rather than the caller's
        // flag.
        base.RestoreState( false );

        if ( m_cParticleSettings != null )
        {
            m_cParticleSettings.lifeTime = state.m_savedLifeTime;
            m_cParticleSettings.fade = state.m_savedFade;
            m_cParticleSettings.m_fCurrentLifeTime = state.m_savedCurrentLifeTime;
            // The bell handle is resolved back to an object through Savable.GetChimeBells.
            m_cParticleSettings.m_cChimeBellReference = Savable.GetChimeBells( state.m_savedChimeBellReference );
        }

        if ( m_cTailTransformer != null )
        {
            m_cTailTransformer.speed = state.m_savedSpeed;
            m_cTailTransformer.pathDisplacement = state.m_savedPathDisplacement;
            m_cTailTransformer.weaveCycles = state.m_savedWeaveCycles;
            m_cTailTransformer.weaveDisplacement = state.m_savedWeaveDisplacement;

            m_cTailTransformer.startScale = state.m_savedStartScale;
            m_cTailTransformer.maxScale = state.m_savedMaxScale;
            m_cTailTransformer.pointOfMaxScale = state.m_savedPointOfMaxScale;

            // The working values are written back after the settings, so the transformer takes
            // both the saved configuration and its saved progress.
            m_cTailTransformer.m_time = state.m_savedTime;
            m_cTailTransformer.m_travel = state.m_savedTravel;
            m_cTailTransformer.m_travelLength = state.m_savedTravelLength;
            m_cTailTransformer.m_startPosition = state.m_savedStartPosition;
            m_cTailTransformer.m_inverseDuration = state.m_savedInverseDuration;
            m_cTailTransformer.m_displacementNormal = state.m_savedDisplacementNormal;
            m_cTailTransformer.m_totalTime = state.m_savedTotalTime;
            m_cTailTransformer.m_timeOfMaxWidth = state.m_savedTimeOfMaxWidth;
            m_cTailTransformer.m_startLength = state.m_savedStartLength;
            m_cTailTransformer.m_startWidth = state.m_savedStartWidth;
            m_cTailTransformer.m_maxLength = state.m_savedMaxLength;
            m_cTailTransformer.m_maxWidth = state.m_savedMaxWidth;
        }

        // May assign a new ParticleSystem reference to m_cParticleSystem through the ref argument.
        Savable.RestoreParticleSystemState( state.m_savedParticleSystemState, ref m_cParticleSystem );
    }

    //------------------------------------------------ UpdateState ------------------------------------------------
    public override bool UpdateState()
    {
        // Updating a state means taking a whole new snapshot with StoreState.
        return StoreState();
    }

}
