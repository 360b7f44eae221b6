/*
 * Slider that hands resolution commits to the graphics settings menu singleton whenever a drag
 * finishes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIResolutionSlider : UISlider
{
    public UIResolutionSlider() 
	{
		onDragFinished = CommitResolution;
	}

    private void CommitResolution()
    {
        GraphicsSubSettingMenu.getInstance().CommitResolution();
    }
}
