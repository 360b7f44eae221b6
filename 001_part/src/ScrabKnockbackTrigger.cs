/*
 * Each frame, knocks the player character back when it overlaps the Scrab. This only happens if
 * the Scrab is not falling, fighting or able to kill, and the player is alive, active, seen by the
 * Scrab, and not already knocked over, transported or respawning.
 */
using UnityEngine;

public class ScrabKnockbackTrigger : MonoBehaviour
{
    public Scrab m_cScrab;
	
	// Update is called once per frame
	void Update ()
	{
	    CheckForAbe();
	}

    // Check if Abe is touching the Scrab
    void CheckForAbe()
    {
        Abe abe = App.abe;

        if (m_cScrab.State != Character.States.Fall && m_cScrab.m_eBrain != Scrab.ScrabBrain.Fight  && abe != null)
        {
            if (!abe.Dead && abe.IsActiveInGameplay() && !abe.m_bKnockedOver && !m_cScrab.CanKill && !abe.m_bUsingTransport && !abe.m_bRespawning)
            {
                if (m_cScrab.TargetInVision(abe.transform, m_cScrab.m_fVisionRange, false, true))
                {

                    if (m_cScrab.CharacterController.bounds.Intersects(abe.CharacterController.bounds))
                    {
                        m_cScrab.KnockedAbeBack();
                        abe.KnockedBackByScrab(transform);
                    }
                }
            }
        }
    }
}
