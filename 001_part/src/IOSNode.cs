using UnityEngine;

public class IOSNode : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		// Hides this node as soon as it wakes on every platform except iOS.
#if !UNITY_IPHONE
		gameObject.SetActive(false);
#endif
	}
}
