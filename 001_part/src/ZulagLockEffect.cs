/*
 * Trial effect that, on activation, tints its lights to a set colour and swaps in lit materials on
 * the trial door light and the main door light before the base closes and locks the door.
 * RestoreState re-applies the materials when the saved flag shows the effect already ran.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/ZulagLock/ZulagLockEffect")]
public class ZulagLockEffect : TrialEffectBase
{
    [HideInInspector]
    public Color m_colour;
    [HideInInspector]
    public Material m_lightOnMaterialRound;
    [HideInInspector]
    public Material m_lightOnMaterialSquare;
    public Transform m_cTrailDoorLight;
    public Transform m_cMainDoorLight;

    public override void ActivateTrialEffect()
    {
        if (m_isOn && !m_bDoNotReActivate)
        {
            for (int i = 0; i < m_acLights.Length; i++)
            {
                m_acLights[i].color = m_colour;
            }
            ChangeMaterials();
            base.ActivateTrialEffect();
        }
    }

    private void ChangeMaterials()
    {
        // Renderer.materials hands back an array copy, so slot 1 is changed there and the array is
        // assigned back; each renderer needs at least two materials.
        Material[] mats = m_cTrailDoorLight.renderer.materials;
        Material[] mainDoorMats = m_cMainDoorLight.renderer.materials;
        
        mats[1] = m_lightOnMaterialSquare;
        mainDoorMats[1] = m_lightOnMaterialRound;

        m_cTrailDoorLight.renderer.materials = mats;
        m_cMainDoorLight.renderer.materials = mainDoorMats;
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

        // Materials are not part of the saved state, so they are rebuilt from the saved flag.
        if (objectState.m_bSavedDoNotReActivate)
        {
            ChangeMaterials();
        }
    }

    public override bool UpdateState()
    {
        return StoreState();
    }
}
