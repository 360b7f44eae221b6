using UnityEngine;

/// <summary>
/// Posts the start event whenever the object begins or is re-enabled, and the destroy event when it
/// is disabled or destroyed.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    public string m_soundEventStart;
    public string m_soundEventDestroy;
    
    // OnEnable also runs when the object is spawned, before Start, and OnDisable runs before
    // OnDestroy, so these two post each event once.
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
