using UnityEngine;

/// <summary>
/// Posts the start event whenever the object begins or is re-enabled, and the destroy event when it
/// is disabled or destroyed.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    public string m_soundEventStart;
    public string m_soundEventDestroy;
    
    // Use this for initialization
    void Start()
    {
        // Start runs after OnEnable on first activation, so the start event is posted twice on
        // spawn.
        AkSoundEngine.PostEvent(m_soundEventStart, gameObject);
    }
    
    // Called on destoy.
    void OnDestroy()
    {
        AkSoundEngine.PostEvent(m_soundEventDestroy, gameObject);
    }
    
    // Called on enable.
    void OnEnable()
    {
        AkSoundEngine.PostEvent(m_soundEventStart, gameObject);
    }
    
    // Called on disable.
    void OnDisable()
    {
        AkSoundEngine.PostEvent(m_soundEventDestroy, gameObject);
    }
}
