/*
 * Works as a one-shot bell. RingBell fires a shockwave if a Shockwave component is present and
 * raises RingBell for Abe, then sets m_used so later calls do nothing. The used flag is saved in
 * an ElumBellObjectState and read back on restore, so a bell rung before saving stays silent after
 * loading.
 */
using UnityEngine;

public class HammerElumBell : ScriptedObject
{
    private bool m_used;

    #region Save/Load
    public class ElumBellObjectState : ScriptedObjectState
    {
        // boolean
        public bool m_savedUsed;
    }
    #endregion

    void RingBellEvent()
    {
        Shockwave cShockwave = GetComponent<Shockwave>();
        if (cShockwave != null)
        {
            cShockwave.CreateShockwave();
        }

        ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.RingBell, ScriptedEvent.ScriptedEventMask.Abe);
        m_used = true;
    }

    public void RingBell()
    {
        if (!m_used)
            RingBellEvent();
    }

    #region Save/Load
    public override bool StoreState()
    {
        ObjectState = new ElumBellObjectState();
        ElumBellObjectState cObjectState = ObjectState as ElumBellObjectState;

        cObjectState.m_savedUsed = m_used;

        base.StoreState();
        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // Unless forced, objects that reset on level load keep their fresh state and skip the
        // restore.
        if (!bForceRestore && WillResetOnLevelLoad())
            return;

        ElumBellObjectState cObjectState = ObjectState as ElumBellObjectState;

        m_used = cObjectState.m_savedUsed;

        base.RestoreState(false);
    }

    public override bool UpdateState()
    {
        return StoreState();
    }
    #endregion
}
