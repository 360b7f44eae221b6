/*
 * Each frame, while Abe's enabled controller bounds overlap this box, Abe's door is set to this
 * trigger's parent; it is cleared only if it still points here.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Scripts/Mechanical/Door/Door Trigger")]
public class DoorTrigger : MonoBehaviour
{
    private void Update()
    {
        Abe oldAbe = App.abe;

        if(oldAbe.CharacterController != null && oldAbe.CharacterController.enabled &&
           this.collider.bounds.Intersects(oldAbe.CharacterController.bounds)){
               if(oldAbe.m_cDoor != this.transform.parent){
                   oldAbe.m_cDoor = this.transform.parent;
               }
           }else if (oldAbe.m_cDoor == this.transform.parent){
               oldAbe.m_cDoor = null;
           }
    }
}
