/*
 * Checks each frame whether Abe overlaps the hatch's collider and keeps Abe's m_cHatch pointing at
 * it while he does. Open fires the tOpen trigger, after which Abe's death snaps the animator to
 * Closed. Restoring uses saved data only for quick saves.
 */
using UnityEngine;

public class Hatch : JAWStateDriven {

	public Transform m_cHatchIK;
	public Transform m_cHatchTarget;

	public Transform m_cLeftMarker;
	public Transform m_cRightMarker;

    private bool m_bOpening;

    public override void Update()
    {
        SetAbeReferenceToHatch();
        if (m_bOpening)
        {
            if (App.abe.Dead)
            {
                GetComponent<UnityEngine.Animator>().CrossFade("Closed", 0.1f, 0, 0f);
            }
        }
    }

	public void Open()
	{
		GetComponent<UnityEngine.Animator>().SetTrigger("tOpen");

        m_bOpening = true;
	}

	public void AbeEnteredHatch()
	{
		ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.HatchEntered, ScriptedEvent.ScriptedEventMask.Abe);
	}

    /// <summary>
    /// The reference is released only if it still points here and Abe is not using a hatch, so
    /// leaving the bounds mid-use keeps it.
    /// </summary>
    public void SetAbeReferenceToHatch()
    {
        if (App.Player != null && App.Player is Abe)
        {
            Abe pAbeReference = App.abe;
            if (collider.bounds.Intersects(pAbeReference.CharacterController.bounds))
            {
                if (pAbeReference.m_cHatch != this)
                {
                    pAbeReference.m_cHatch = this;
                }
            }
            else if (pAbeReference.m_cHatch == this && !pAbeReference.m_bUsingHatch)
            {
                pAbeReference.m_cHatch = null;
            }
        }
    }

    /// <summary>
    /// Other save types skip saved data and jump straight to Closed with no blend.
    /// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        if (App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eQuick)
        {
            base.RestoreState(bForceRestore);
        }
        else
        {
            // on reset, don't use restore, just remain closed
            Animator.CrossFade("Closed", 0f, 0, 0f);
        }
    }
}
