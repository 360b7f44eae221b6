/*
 * Each frame, shows this object only while no gamepad is connected and registers it with the app;
 * it is unregistered on destroy.
 */
using UnityEngine;

public class TouchscreenObject : MonoBehaviour 
{
	// Update is called once per frame
	public virtual void Update () {
		if (!InputManager.IsGamepadConnected()) {
			gameObject.SetActive (true);
		} else {
			gameObject.SetActive (false);
		}
		
		App.getInstance().RegisterTouchscreenObject(this.gameObject);
	}

	public virtual void OnDestroy () {
		App.getInstance().UnregisterTouchscreenObject(this.gameObject);
	}
}
