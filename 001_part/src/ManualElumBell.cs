/*
 * Rings on every trigger entry by any collider: fires a shockwave if one is present and raises
 * RingBell for Elum, with no one-shot guard.
 */
using UnityEngine;

public class ManualElumBell : ScriptedObject
{
    void OnTriggerEnter(Collider cCollider)
    {
        Shockwave cShockwave = GetComponent<Shockwave>();
        if (cShockwave != null)
        {
            cShockwave.CreateShockwave();
        }
        
        ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.RingBell, ScriptedEvent.ScriptedEventMask.Elum);
    }
}
