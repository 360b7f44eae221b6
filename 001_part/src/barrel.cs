using UnityEngine;

public class barrel : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Increases the shared static counter once per frame for each barrel.
        spin.score++;
	}
}
