using UnityEngine;

public class spin : MonoBehaviour {

    public static int score = 0;
    public Vector3 memberVariable;
    private float t = 0.0f;

	// Use this for initialization
	void Start () {
        PlayerPrefs.SetFloat("test", 99.0f);
	}
	
	// Update is called once per frame
	void Update () {
		// Rotation speed grows with elapsed time, so the spin keeps accelerating.
		transform.Rotate(0, 0, t * Time.smoothDeltaTime);
		t += 1.0f * Time.smoothDeltaTime;
	}
}
