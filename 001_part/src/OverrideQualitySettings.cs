/*
 * Temporarily changes Unity's global quality settings while this component exists. Awake records
 * the shadow distance, LOD bias and vSync count, then applies the inspector values only where
 * their override flags are set. OnDestroy writes all three recorded values back.
 */
using UnityEngine;

public class OverrideQualitySettings : MonoBehaviour
{
    public bool OverrideShadowDistance = false;
    public float ShadowDistance = 20.0f;
    float SaveShadowDistance;

    public bool OverrideLodBias = false;
    public float LodBias = 2.0f;
    float SaveLodBias;

    int SaveVSyncCount;

    void Awake()
    {
        // Saved before any override is applied, so OnDestroy restores the values that were in
        // place before this object.
        SaveShadowDistance = QualitySettings.shadowDistance;
        SaveLodBias = QualitySettings.lodBias;
        SaveVSyncCount = QualitySettings.vSyncCount;

        if (OverrideShadowDistance)
        {
            QualitySettings.shadowDistance = ShadowDistance;
        }

        if (OverrideLodBias)
        {
            QualitySettings.lodBias = LodBias;
        }
    }

    void Update ()
    {
    }

    void OnDestroy()
    {
        QualitySettings.shadowDistance = SaveShadowDistance;
        QualitySettings.lodBias = SaveLodBias;
        QualitySettings.vSyncCount = SaveVSyncCount;
    }
}
