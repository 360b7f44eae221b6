using UnityEngine;

/// <summary>
/// Debug level list: one button for each scene entry. Pressing a button resets the save and loads
/// that level directly.
/// </summary>
public class LevelSelectController : MonoBehaviour
{
	public MainMenuPanel m_cMainMenuPanel;

	public Transform 				m_label;			// Used in the Level Select Debug screen
	private	UIButtonKeys			m_previousObj;

	//----- Used to snap to the menu item -----//
	private			UICenterOnChild			m_cCenter;
	public MainMenuChapterSelectList m_chapterList;

	// Use this for initialization
	void Start ()
	{
		int count = 0;

		// Create each label useing the chapter select debug data
		foreach (MainMenuChapterSelectList.sceneData chapter in m_chapterList.m_chapterSelectList)
		{
		string levelName = chapter.m_scene.ToString();
		// The "NotUsed_" prefix is removed from the label text only. The scene value itself is
		// unchanged.
		if (levelName.StartsWith("NotUsed_"))
		{
			levelName = levelName.Substring("NotUsed_".Length);
		}
	
		Vector3 objPos = transform.position;
		// Each label sits 0.2 units below the one before it, starting 0.8 above this transform.
		// For example, count 5 gives a y offset of -(1.0 - 0.8) = -0.2.
		objPos.y -= ((count * 0.20f) - 0.8f);
	
		Transform obj = (GameObject.Instantiate(m_label, objPos, transform.rotation) as Transform);
		obj.GetChild(0).GetComponent<UILabel>().text = levelName;
		obj.parent = gameObject.transform;
		
		obj.localScale = new Vector3(1,1,1);
		
		obj.GetComponent<UIButtonMessage>().target = gameObject;
		
		UIButtonKeys myButtonKeys	= obj.GetComponent<UIButtonKeys>();
		
		if (count == 0)
		{
			myButtonKeys.startsSelected		= true;
			UICamera.selectedObject			= obj.gameObject;
		}
		else
		{	
			// Links each button to the previous one, in both directions, so up and down key
			// navigation walks the list.
			myButtonKeys.selectOnUp			= m_previousObj;
			
			m_previousObj.selectOnDown	    = myButtonKeys;
		}
		
                var button = obj.GetComponent<ChapterSelectDebugButton>();
                button.m_sceneData = chapter;
                button.m_cLevelSelectController = this;
		
		m_previousObj = obj.GetComponent<UIButtonKeys>();

		count ++;
		}

		// Get center on child Component
		m_cCenter = GetComponent<UICenterOnChild>();
	}

	public void CenterOnButton()
	{
		if (UICamera.selectedObject != null)
		{
			m_cCenter.CenterOn(UICamera.selectedObject.transform);
		}
	}

	// Called when button is pressed
	private void LoadLevel(GameObject sender)
	{
        //set up the scene data
        MainMenuChapterSelectList.sceneData scene = (sender.GetComponent("ChapterSelectDebugButton") as ChapterSelectDebugButton).m_sceneData;

            //save the property that we want to stay in the zulag at the end of the level
            bool returnToZulag = App.getInstance().m_bReturnToZulag;
            //put the new game data into the save
            App.getInstance().NewGameResetSave(true);

            //restore the data
            App.getInstance().m_bReturnToZulag = returnToZulag;

            // Go to the selected level
            App.getInstance().SwitchLevel(scene.m_scene, App.getInstance().m_bReturnToZulag ? scene.m_entryPoint[1] : scene.m_entryPoint[0], true, false);
            // Fade In the game
            App.getInstance().TransitionFade();
	}
}
