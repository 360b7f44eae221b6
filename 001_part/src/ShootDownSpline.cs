using UnityEngine;

/// <summary>
/// Keeps this object turned to match the character's current spline rotation every frame.
/// </summary>
public class ShootDownSpline : MonoBehaviour {

    public Character m_cCharacter;
	
	// Update is called once per frame
	void Update () 
    {
        transform.rotation = m_cCharacter.SmartSplineController.Rotation;
	}
}
