using UnityEngine;

public class AndroidObject : MonoBehaviour {
    /*
     * this class is for objects that are specifically for android devices.
     */
	public virtual void Update ()
	{
		// Follows the gamepad state. Once this hides its own object, Update stops running, and
		// App shows it again when a gamepad connects.
		if (InputManager.IsGamepadConnected ()) {
			gameObject.SetActive (true);
		} else {
			gameObject.SetActive (false);
		}
	}

	// Registered once, so App shows this object again when a gamepad connects.
	public virtual void Start ()
	{
		App.getInstance().RegisterGamepadObject(gameObject);
	}

	public virtual void OnDestroy ()
	{
		App.getInstance().UnregisterGamepadObject(gameObject);
	}
}
