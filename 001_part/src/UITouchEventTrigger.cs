/*
 * Each frame without a connected gamepad, runs the onPress delegates when a touch hits this
 * object's box collider.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Interaction/Touch Event Trigger")]
public class UITouchEventTrigger : MonoBehaviour
{
	public Camera cam;
	public List<EventDelegate> onPress = new List<EventDelegate>();
	
	// Update is called once per frame
	void Update ()
	{
		if(!InputManager.IsGamepadConnected())
		{
			BoxCollider col = GetComponent<BoxCollider>();
			bool pressed = InputManager.BoxColliderPressed(cam, col, transform);
			if(pressed) {
				// Handlers run inside this Update, once for every frame the press is reported.
				EventDelegate.Execute(onPress);
			}
		}
	}
}
