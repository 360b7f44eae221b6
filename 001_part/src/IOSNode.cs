using UnityEngine;

public class IOSNode : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		// Always hides this node as soon as it wakes, whatever the platform.
		gameObject.SetActive(false);
	}
}
