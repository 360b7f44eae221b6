// Stand-in for the Wwise integration's sound event component (AkSoundEvent): marks an object that plays a sound event; ScriptedEvent looks it up.
using UnityEngine;

public class AkSoundEvent : MonoBehaviour
{
}
