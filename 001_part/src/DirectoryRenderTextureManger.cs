/*
 * Gathers the TextPrint components under this object once in Start and toggles them together:
 * enabling activates each object and then calls ReInit, while disabling calls ReleaseRenderTexture
 * before deactivating it.
 */
using UnityEngine;

public class DirectoryRenderTextureManger : MonoBehaviour
{
    TextPrint[] m_acTextPrints;

	public DirectoryRenderTextureManger()
	{
	}

    void Start()
    {
        // Passing true includes inactive children, so objects that start disabled are still
        // collected.
        m_acTextPrints = GetComponentsInChildren<TextPrint>(true);
        DisableAllRenderTextures();
    }

    /// <summary>
    /// Needs Start to have run first, because until then m_acTextPrints is null.
    /// </summary>
    public void EnableAllRenderTextures()
    {
        for (int iNo = 0; iNo < m_acTextPrints.Length; iNo++)
        {
            m_acTextPrints[iNo].gameObject.SetActive(true);
            m_acTextPrints[iNo].ReInit();
        }
    }

    public void DisableAllRenderTextures()
    {
        for (int iNo = 0; iNo < m_acTextPrints.Length; iNo++)
        {
            m_acTextPrints[iNo].ReleaseRenderTexture();
            m_acTextPrints[iNo].gameObject.SetActive(false);
        }
    }
}
