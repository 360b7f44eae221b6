/*
 * While enabled, turns off the whole GameObject of any collider that enters this box trigger.
 */
using System;
using UnityEngine;


[Serializable]
[AddComponentMenu("Scripts/Mechanics/KillTrigger/KillTrigger")]
[RequireComponent(typeof(BoxCollider))]
public class KillTrigger : TriggerBase
{
    public override void OnTriggerEnter(Collider cCollider)
    {
        if (m_bEnabled == true)
        {
            Character cCharacter = cCollider.GetComponent<Character>();

            // Kill it!
            cCollider.gameObject.SetActive(false);	
        }
    }
}
