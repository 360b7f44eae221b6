/*
 * Shows this object only on one specific device model and hides it elsewhere.
 */
using UnityEngine;

public class ShieldObject : MonoBehaviour 
{
	// Use this for initialization
	public virtual void Awake () {
		if (SystemInfo.deviceModel.Equals ("NVIDIA SHIELD Android TV")) {
			gameObject.SetActive (true);
		} else {
			gameObject.SetActive (false);
		}
	}
}
