using UnityEngine;

public class GamepadObject : MonoBehaviour {
	/// <summary>
	/// Code below allows for a joypad object to toggle based on if a joypad is connected or not.
	/// </summary>
	public virtual void Update ()
	{
		if (InputManager.IsGamepadConnected ()) {
			gameObject.SetActive (true);
		} else {
			gameObject.SetActive (false);
		}
		// This registers the object again every frame that Update runs, so App must tolerate
		// repeated registration.
		App.getInstance().RegisterGamepadObject(gameObject);
	}

	public virtual void OnDestroy() {
		// Pairs with the registration in Update so App drops the destroyed object.
		App.getInstance().UnregisterGamepadObject(gameObject);
	}
}
