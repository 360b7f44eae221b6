/*
 * On Awake, gathers the skinned mesh renderers under this object and, only when the global
 * m_bUsingPreorderDLCSkin setting is on, activates m_cScrubCap and gives every gathered renderer
 * m_cScrubMaterial.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbeRagdollSkin : MonoBehaviour
{
    public GameObject m_cScrubCap;

    public Material m_cScrubMaterial;

    private List<SkinnedMeshRenderer> m_lstSkinnedMeshRenderers = new List<SkinnedMeshRenderer>();

    void Awake()
    {
        m_lstSkinnedMeshRenderers.AddRange( GetComponentsInChildren<SkinnedMeshRenderer>() );
        if( GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin )
        {
            m_cScrubCap.SetActive(true);
            for (int i = 0; i < m_lstSkinnedMeshRenderers.Count; ++i)
            {
                // Assigning .material gives each renderer its own material instance.
                m_lstSkinnedMeshRenderers[i].material = m_cScrubMaterial;
            }
        }
    }
}
