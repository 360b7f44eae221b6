/*
 * Marker component: a returning bird lands on touching an object with it.
 */
using UnityEngine;

public class ChantBirdReturnTrigger : MonoBehaviour
{
}
