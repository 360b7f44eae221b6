/*
 * Image effect that outputs the app camera state's screenshot in place of the rendered frame when
 * one exists, and otherwise passes the frame through unchanged.
 */
using UnityEngine;

public class LoadingScreenRipple : MonoBehaviour
{
	void OnRenderImage( RenderTexture source, RenderTexture destination )
	{
		if( App.getInstance().camerastate != null && App.getInstance().camerastate.screenshot != null )
		{
			Graphics.Blit( App.getInstance().camerastate.screenshot, destination );
		}
		else
		{
			Graphics.Blit( source, destination );
		}
	}
}
