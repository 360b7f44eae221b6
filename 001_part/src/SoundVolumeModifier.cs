/*
 * Scales this object's Wwise attenuation distances by m_fVolumeModifer once, when the component
 * starts.
 */
using UnityEngine;

public class SoundVolumeModifier : MonoBehaviour {
    
    public float m_fVolumeModifer = 1.0f;
    
    // Use this for initialization
    void Start()
    {
        AKRESULT eResult = AkSoundEngine.SetAttenuationScalingFactor(transform.gameObject, m_fVolumeModifer);
    }
}
