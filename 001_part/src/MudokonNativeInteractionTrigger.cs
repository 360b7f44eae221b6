/*
 * Keeps a MudokonNative's m_abeNearby flag in step with this trigger. It is set each physics step
 * while an AbeElum, or an Abe that is active in gameplay and not using an elevator, stays inside,
 * and cleared when either leaves.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Characters/Mudokon Native/Native Interaction Trigger")]
public class MudokonNativeInteractionTrigger : MonoBehaviour{
    MudokonNative m_native;
    // Use this for initialization
    void Start(){
        // Searches the parent's hierarchy, so the native must share this object's parent.
        m_native = transform.parent.GetComponentInChildren<MudokonNative>();   
    }
    void OnTriggerStay(Collider cCollider){

        Abe abe = cCollider.GetComponent<Abe>();

        if (abe != null){
            if (abe.UsingElevator() == false && abe.IsActiveInGameplay()){

                m_native.m_abeNearby = true;
            }
        }

        AbeElum abeElum = cCollider.GetComponent<AbeElum>();

        if (abeElum != null){
          
            m_native.m_abeNearby = true;
          
        }

    }
    void OnTriggerExit(Collider cCollider){

        Abe abe = cCollider.GetComponent<Abe>();

        if (abe != null){
            // Exit skips the elevator and activity checks, so any leaving Abe clears the flag
            // until the next stay sets it again.
            m_native.m_abeNearby = false;
            
        }
        AbeElum abeElum = cCollider.GetComponent<AbeElum>();

        if (abeElum != null){
            m_native.m_abeNearby = false;

        }

    }
}
