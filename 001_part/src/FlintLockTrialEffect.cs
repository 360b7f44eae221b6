/*
 * Adds two particle systems, the child lights and a flame sound to a trial effect, and saves and
 * restores the particle states alongside the base class's light state. StoreState fills a
 * FlintLockTrialEffectObjectState before calling the base, which keeps that object because it is
 * no longer null, so one state object holds both layers.
 */
using UnityEngine;

public class FlintLockTrialEffect : TrialEffectBase
{
    public ParticleSystem m_cParticle1;
    public ParticleSystem m_cParticle2;

    public class FlintLockTrialEffectObjectState : TrialEffectBaseObjectState
    {
        private const int nVersion = 0;
        public ParticleSystemState m_acSavedParticle1State;
        public ParticleSystemState m_acSavedParticle2State;

        public FlintLockTrialEffectObjectState()
        {
        }

        public FlintLockTrialEffectObjectState(FlintLockTrialEffectObjectState state) : base(state)
        {
            m_acSavedParticle1State = state.m_acSavedParticle1State;
            m_acSavedParticle2State = state.m_acSavedParticle2State;
        }

        public override ScriptedObjectState Clone()
        {
            return new FlintLockTrialEffectObjectState(this);
        }

        /// <summary>
        /// Writes or reads a version number, both particle states, then the base fields; loading
        /// depends on this same order.
        /// </summary>
        public override void IO()
        {
            int a = nVersion;
            IOStream.IO(ref a);
            App.SaveLoadSystem.IOParticleSystemState(ref m_acSavedParticle1State);
            App.SaveLoadSystem.IOParticleSystemState(ref m_acSavedParticle2State);
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.FlintLockTrialEffectObjectState;
        }
    }

    public override void ActivateTrialEffect()
    {
        // Same guard as the base: once the base call below sets m_bDoNotReActivate, later calls
        // start no particles, lights or sound.
        if (m_isOn && !m_bDoNotReActivate)
        {
            m_cParticle1.Play();
            m_cParticle2.Play();
            for (int i = 0; i < m_acLights.Length; i++)
            {
                m_acLights[i].enabled = true;
            }
            AkSoundEngine.PostEvent("Play_temple_hub_flame", this.gameObject);
            // Closes and locks the trial door and sets the flag that blocks repeats.
            base.ActivateTrialEffect();
        }
    }

    public override bool StoreState()
    {
        if (ObjectState == null)
        {
            ObjectState = new FlintLockTrialEffectObjectState();
        }

        FlintLockTrialEffectObjectState objectState = ObjectState as FlintLockTrialEffectObjectState;

        objectState.m_acSavedParticle1State = Savable.SaveParticleSystemState(m_cParticle1);
        objectState.m_acSavedParticle2State = Savable.SaveParticleSystemState(m_cParticle2);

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

        FlintLockTrialEffectObjectState objectState = ObjectState as FlintLockTrialEffectObjectState;

        // restore state base
        base.RestoreState(false);

        // Particles are restored after the base has restored the lights and the re-activation
        // flag.
        Savable.RestoreParticleSystemState(objectState.m_acSavedParticle1State, ref m_cParticle1);
        Savable.RestoreParticleSystemState(objectState.m_acSavedParticle2State, ref m_cParticle2);
    }

    /// <summary>
    /// Refreshing the saved state is a full store.
    /// </summary>
    public override bool UpdateState()
    {
        return StoreState();
    }
}
