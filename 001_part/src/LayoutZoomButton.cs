/*
 * Tints the child texture white while the button is pressed, and black when it is released or
 * re-enabled.
 */
using UnityEngine;


public class LayoutZoomButton : MonoBehaviour 
{
	UITexture mTex;

	// Use this for initialization
	void Awake () {
		mTex = GetComponentInChildren<UITexture> ();
	}
	void OnEnable()
	{
		mTex.color = Color.black;
	}
	public void Pressed()
	{
		mTex.color = Color.white;
	}
	public void Released()
	{
		mTex.color = Color.black;
	}
}
