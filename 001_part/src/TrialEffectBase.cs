/*
 * Base for a trial effect that, when switched on and activated, closes and locks its door, starts
 * a vibration and blocks further activations. It also saves the child lights and that block flag.
 * Start collects the lights, which StoreState and RestoreState then walk by index.
 */
using UnityEngine;

public class TrialEffectBase : ScriptedObject
{
    /// <summary>
    /// Filled in Start from this object and its children; saved light states are matched to it by
    /// position.
    /// </summary>
    protected Light[] m_acLights;
    [HideInInspector]
    public bool m_isOn;
    [HideInInspector]
    public bool m_bDoNotReActivate;
    public Door m_door;

    public class TrialEffectBaseObjectState : ScriptedObjectState
    {
        private const int nVersion = 0;
        public LightState[] m_acSavedLightStates;
        public bool m_bSavedDoNotReActivate;

        public TrialEffectBaseObjectState()
        {
        }
        
        public TrialEffectBaseObjectState(TrialEffectBaseObjectState state) : base(state)
        {
            // The copy gets its own array, so later changes to the source array's slots do not
            // reach it.
            m_acSavedLightStates = new LightState[state.m_acSavedLightStates.Length];
            for (int i = 0; i < state.m_acSavedLightStates.Length; i++)
            {
                m_acSavedLightStates[i] = state.m_acSavedLightStates[i];
            }
            m_bSavedDoNotReActivate = state.m_bSavedDoNotReActivate;
        }

        public override ScriptedObjectState Clone()
        {
            return new TrialEffectBaseObjectState(this);
        }

        public override void IO()
        {
            int a = nVersion;
            IOStream.IO(ref a);
            // Lights are read or written as one array, then the flag, then the base fields;
            // subclass IO methods call this after their own fields.
            App.SaveLoadSystem.IOLightStateArray(ref m_acSavedLightStates);
            IOStream.IO(ref m_bSavedDoNotReActivate);
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.TrialEffectBaseObjectState;
        }
    }

    public override void Start()
    {
        m_acLights = GetComponentsInChildren<Light>();
        base.Start();
    }

    public virtual void ActivateTrialEffect()
    {
        if (m_isOn && !m_bDoNotReActivate)
        {
            // Set before the door calls so this block runs once; RestoreState brings it back from
            // the save.
            m_bDoNotReActivate = true;
            m_door.DoorClose();
            m_door.DoorLock();
            DoTrialDoorCloseVibration();
        }
    }

    protected void DoTrialDoorCloseVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.TrailDoorClose);
    }

    public override bool StoreState()
    {
        // A state object is created only when none exists, so a subclass that already made its own
        // derived state keeps it and this method adds to it.
        if (ObjectState == null)
        {
            ObjectState = new TrialEffectBaseObjectState();
        }

        TrialEffectBaseObjectState objectState = ObjectState as TrialEffectBaseObjectState;

        objectState.m_acSavedLightStates = new LightState[m_acLights.Length];
        for (int i = 0; i < m_acLights.Length; i++)
        {
            objectState.m_acSavedLightStates[i] = Savable.SaveLightState(m_acLights[i]);
        }
        objectState.m_bSavedDoNotReActivate = m_bDoNotReActivate;

        // save state base
        base.StoreState();

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // forbids the object from resetting with level loads
        if (!bForceRestore && WillResetOnLevelLoad())
        {
            return;
        }

        TrialEffectBaseObjectState objectState = ObjectState as TrialEffectBaseObjectState;

        // restore state base
        base.RestoreState(false);

        // The saved array is indexed by the current light count, so the number of lights must
        // match what was stored.
        for (int i = 0; i < m_acLights.Length; i++)
        {
            Light light = m_acLights[i];
            Savable.RestoreLightState(objectState.m_acSavedLightStates[i], ref light);
        }
        m_bDoNotReActivate = objectState.m_bSavedDoNotReActivate;
    }

    public override bool UpdateState()
    {
        return StoreState();
    }
}
