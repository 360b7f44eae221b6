/*
 * Saves and restores a slog kennel's counters, timers, flash state, slog references and light
 * flags through a nested state object that serializes them in a fixed order. StoreState builds a
 * fresh state object each call, and UpdateState simply calls it. RestoreState copies the values
 * back and relights at most one light group. On a level-entry load the kennel's runtime state is
 * restored only if it had been activated and was not spawning; otherwise the kennel keeps the
 * state it started with.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class SlogKennel : JAWStateDriven
{
    /// <summary>
    /// Snapshot of the kennel's fields, each named after the live field it captures.
    /// </summary>
    public class SlogKennelObjectState : JAWStateDriven.StateDrivenObjectState
    {
        /// <summary>
        /// Written first in IO as the format version.
        /// </summary>
        private const int nVersion  = 0;

        public int              m_savedNumSlogs;
        public bool             m_savedSpawningSlogs;
        public int              m_savedNumNow;
        public TimerState       m_savedTimerState;
        public float            m_savedFlashTimer;
        public bool             m_savedIsLightDimming;
        public bool             m_savedIsLightStopping;
        /// <summary>
        /// Slogs stored as integer references, converted to and from Slog objects by Savable
        /// helpers.
        /// </summary>
        public List<int>        m_savedSlogReferences;
        public bool             m_bSavedLightsTransitioned;
        public bool             m_bSavedHasBeenActivated;
        public bool             m_bSavedClosedLightOn;
        public bool             m_bSavedWarningTopLightsOn;
        public bool             m_bSavedWarningMiddleLightsOn;
        public bool             m_bSavedWarningBottomLightsOn;
        public bool             m_bSavedOpenLightsOn;

        public TimerState       m_cSavedActivationTimerState;
        public int              m_nSavedWarningSequence;
        
        // constructor
        public SlogKennelObjectState()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone; the slog reference list is shared by reference, not
        /// duplicated.
        /// </summary>
        private SlogKennelObjectState( SlogKennelObjectState state ) : base( state )
        {
            m_savedNumSlogs                 = state.m_savedNumSlogs;
            m_savedSpawningSlogs            = state.m_savedSpawningSlogs;
            m_savedNumNow                   = state.m_savedNumNow;
            m_savedTimerState               = state.m_savedTimerState;
            m_savedFlashTimer               = state.m_savedFlashTimer;
            m_savedIsLightDimming           = state.m_savedIsLightDimming;
            m_savedIsLightStopping          = state.m_savedIsLightStopping;
            m_savedSlogReferences           = state.m_savedSlogReferences;
            m_bSavedLightsTransitioned      = state.m_bSavedLightsTransitioned;
            m_bSavedHasBeenActivated        = state.m_bSavedHasBeenActivated;
            m_bSavedClosedLightOn           = state.m_bSavedClosedLightOn;
            m_bSavedWarningTopLightsOn      = state.m_bSavedWarningTopLightsOn;
            m_bSavedWarningMiddleLightsOn   = state.m_bSavedWarningMiddleLightsOn;
            m_bSavedWarningBottomLightsOn   = state.m_bSavedWarningBottomLightsOn;
            m_bSavedOpenLightsOn            = state.m_bSavedOpenLightsOn;

            m_cSavedActivationTimerState    = state.m_cSavedActivationTimerState;
            m_nSavedWarningSequence         = state.m_nSavedWarningSequence;

        }

        public override ScriptedObjectState Clone()
        {
            return new SlogKennelObjectState( this );
        }

        /// <summary>
        /// Reads or writes every field in one fixed order; saving and loading use this same method,
        /// so any change to the order or set of fields changes the stream layout.
        /// </summary>
        public override void IO()
        {
            int nCurrentVersion = nVersion;
            // On load the stored version lands only in this local, and the fields that follow are
            // read regardless.
            IOStream.IO(ref nCurrentVersion);

            IOStream.IO( ref m_savedNumSlogs );
            IOStream.IO( ref m_savedSpawningSlogs );
            IOStream.IO( ref m_savedNumNow );
            App.SaveLoadSystem.IOTimerState( ref m_savedTimerState );
            IOStream.IO( ref m_savedFlashTimer );
            IOStream.IO( ref m_savedIsLightDimming );
            IOStream.IO( ref m_savedIsLightStopping );
            IOStream.IO( ref m_savedSlogReferences );
            IOStream.IO( ref m_bSavedLightsTransitioned );
            IOStream.IO( ref m_bSavedHasBeenActivated );
            IOStream.IO( ref m_bSavedClosedLightOn );
            IOStream.IO( ref m_bSavedWarningTopLightsOn );
            IOStream.IO( ref m_bSavedWarningMiddleLightsOn );
            IOStream.IO( ref m_bSavedWarningBottomLightsOn );
            IOStream.IO( ref m_bSavedOpenLightsOn );
            
            App.SaveLoadSystem.IOTimerState( ref m_cSavedActivationTimerState );
            IOStream.IO( ref m_nSavedWarningSequence );
            
            // Base fields follow this class's fields in the stream.
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.SlogKennelObjectState;
        }
    }

    /// <summary>
    /// Replaces ObjectState with a new snapshot each call, then lets the base class add its part;
    /// returns true.
    /// </summary>
    public override bool StoreState()
    {
        ObjectState = new SlogKennelObjectState();
        SlogKennelObjectState state = ObjectState as SlogKennelObjectState;

        state.m_savedNumSlogs               = m_numSlogs;
        state.m_savedSpawningSlogs          = m_spawningSlogs;
        state.m_savedNumNow                 = m_numNow;
        // Timers are stored as saved timer states rather than as timer objects.
        state.m_savedTimerState             = Savable.SaveTimerState( m_timer );
        state.m_savedFlashTimer             = m_flashTimer;
        state.m_savedIsLightDimming         = m_isLightDimming;
        state.m_savedIsLightStopping        = m_isLightStopping;
        state.m_savedSlogReferences         = Savable.GetSlogReferenceList(m_slogs);
        state.m_bSavedLightsTransitioned    = m_bLightsTransitioned;
        state.m_bSavedHasBeenActivated      = m_bHasBeenActivated;
        state.m_bSavedClosedLightOn         = m_bClosedLightOn;
        state.m_bSavedWarningTopLightsOn    = m_bWarningTopLightsOn;
        state.m_bSavedWarningMiddleLightsOn = m_bWarningMiddleLightsOn;
        state.m_bSavedWarningBottomLightsOn = m_bWarningBottomLightsOn;
        state.m_bSavedOpenLightsOn          = m_bOpenLightsOn;

        
        state.m_cSavedActivationTimerState  = Savable.SaveTimerState(m_cActivationTimer);
        state.m_nSavedWarningSequence       = m_nWarningSequence;

        base.StoreState();

        return true;
    }

    /// <summary>
    /// Skips restoring when the object resets on level load, unless forced.
    /// </summary>
    public override void RestoreState( bool bForceRestore = false )
    {
        if ( !bForceRestore )
        {
            if ( WillResetOnLevelLoad() )
            {
                return;
            }
        }
        
        SlogKennelObjectState state = ObjectState as SlogKennelObjectState;

        // On a level-entry load, only a kennel that was activated and not spawning is restored, so
        // a kennel saved mid-spawn starts fresh; any other save type restores unconditionally.
        if ( App.getInstance().m_saveload.SaveGameType != SaveLoad.eSaveGameType.eEnterLevel ||
             ( App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel && state.m_bSavedHasBeenActivated && !state.m_savedSpawningSlogs ) )
        {
            // Base state is restored first, with forcing off.
            base.RestoreState( false );

            m_numSlogs          = state.m_savedNumSlogs;
            m_spawningSlogs     = state.m_savedSpawningSlogs;
            m_numNow            = state.m_savedNumNow;
            Savable.RestoreTimerState( state.m_savedTimerState, ref m_timer );
            m_flashTimer        = state.m_savedFlashTimer;
            m_isLightDimming    = state.m_savedIsLightDimming;
            m_isLightStopping   = state.m_savedIsLightStopping;
            // Stored references are resolved back into Slog objects.
            m_slogs             = Savable.GetSlogList( state.m_savedSlogReferences );
            m_bLightsTransitioned   = state.m_bSavedLightsTransitioned;        
            m_bHasBeenActivated     = state.m_bSavedHasBeenActivated;
            
            Savable.RestoreTimerState( state.m_cSavedActivationTimerState, ref m_cActivationTimer );
            m_nWarningSequence      = state.m_nSavedWarningSequence;
            
            // All lights go off first, then only the first set flag, in the order closed, top,
            // middle, bottom, open, is relit.
            StopOpenLights();

            if ( state.m_bSavedClosedLightOn )
            {
                StartClosedLights();
            }
            else if ( state.m_bSavedWarningTopLightsOn)
            {
                StartWarningTopLights();
            }
            else if ( state.m_bSavedWarningMiddleLightsOn)
            {
                StartWarningMiddleLights();
            }
            else if ( state.m_bSavedWarningBottomLightsOn)
            {
                StartWarningBottomLights();
            }
            else if ( state.m_bSavedOpenLightsOn)
            {
                StartOpenLights();
            }
        }
    }

    /// <summary>
    /// Refreshing the save means building a new snapshot.
    /// </summary>
    public override bool UpdateState()
    {
        return StoreState();
    }
}
