/*
 * Entering this trigger sets Abe's DispenserInRange to the trigger's parent; exiting clears it to
 * null whatever it holds.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class GrenadeDispenserTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider cCollider)
    {
		Abe cAbe = cCollider.GetComponent<Abe>();

        if(cAbe != null)
        {
            cAbe.DispenserInRange = this.transform.parent;
        }
	}

    private void OnTriggerExit(Collider cCollider)
    {
		Abe cAbe = cCollider.GetComponent<Abe>();

        if(cAbe != null)
        {
			cAbe.DispenserInRange = null;
        }
    }
}
