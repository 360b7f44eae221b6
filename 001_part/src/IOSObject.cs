/*
 * Hides its own object the first time Update runs.
 */
using UnityEngine;

public class IOSObject : MonoBehaviour {
	public virtual void Update () {
		gameObject.SetActive(false);
	}
}
