using UnityEngine;

public class AndroidControllerObject : MonoBehaviour {
	/// <summary>
	/// Making an android class in case the controller object needs to change for an android device.
	/// </summary>

	public virtual void Update ()
	{
		// Shown only when a gamepad is connected and the device model is not exactly "NVIDIA
		// SHIELD Android TV".
		if (InputManager.IsGamepadConnected () && !SystemInfo.deviceModel.Equals ( "NVIDIA SHIELD Android TV")) {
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
