/*
 * Switches the main camera's rendering path with keys 1 and 2, and swings the sun object around
 * the world origin while key 3 is held.
 */
using UnityEngine;

[System.Serializable()]
public class keyboardInput : MonoBehaviour
{
    public void Update()
    {
        if (Input.GetKeyDown("1")){
           Camera.main.renderingPath = RenderingPath.Forward;
        }    
        if (Input.GetKeyDown("2")){
           Camera.main.renderingPath = RenderingPath.DeferredLighting;
        }    
        // GetKey fires every frame while held, so the sun turns 10 degrees each frame.
        if (Input.GetKey("3")){
		   GameObject go = GameObject.Find("01 Sun");
           go.transform.RotateAround(new Vector3(0,0,0), Vector3.up, 10);
        }    
    }

}
