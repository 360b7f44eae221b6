/*
 * Runs the onPress delegates when a touch hits this object's box collider and no gamepad is
 * connected, first storing its NativeMapMarble as the touched marble.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Interaction/Touch Marble Trigger")]
public class UITouchMarbleTrigger : MonoBehaviour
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
				// This is set before Execute so the handlers can read which marble was touched.
				NativeMapController.m_cTouchMarbleSelected = GetComponent<NativeMapMarble>();
				EventDelegate.Execute(onPress);
			}
		}
	}
}
