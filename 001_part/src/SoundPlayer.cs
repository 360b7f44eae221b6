using UnityEngine;

/// <summary>
/// Posts the start event whenever the object begins or is re-enabled, and the destroy event when it
/// is disabled or destroyed.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    public string m_soundEventStart;
    public string m_soundEventDestroy;
    private bool m_startPosted;
    
    // Use this for initialization
    void Start()
    {
        // Start runs after OnEnable on first activation, so the start event is only posted here
        // if OnEnable has not already posted it.
        if (!m_startPosted)
            AkSoundEngine.PostEvent(m_soundEventStart, gameObject);
    }
    
    // Called on destoy.
    void OnDestroy()
    {
        if (m_startPosted)
            AkSoundEngine.PostEvent(m_soundEventDestroy, gameObject);
    }
    
    // Called on enable.
    void OnEnable()
    {
        AkSoundEngine.PostEvent(m_soundEventStart, gameObject);
        m_startPosted = true;
    }
    
    // Called on disable.
    void OnDisable()
    {
        AkSoundEngine.PostEvent(m_soundEventDestroy, gameObject);
        m_startPosted = false;
    }
}
