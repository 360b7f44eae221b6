using UnityEngine;

public class AndroidObject : MonoBehaviour {
    /*
     * this class is for objects that are specifically for android devices.
     */
	public virtual void Update ()
	{
		// Follows the gamepad state. Once this hides its own object, Update stops running, so
		// nothing here shows it again.
		if (InputManager.IsGamepadConnected ()) {
			gameObject.SetActive (true);
		} else {
			gameObject.SetActive (false);
		}
	}
}
