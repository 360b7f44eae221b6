/*
 * A main menu button in a debug scene list that asks the level-select controller to recentre each
 * time it gains selection, then runs the normal selection handling.
 */
using UnityEngine;

public class ChapterSelectDebugButton : MainMenuButton
{
    public MainMenuChapterSelectList.sceneData m_sceneData;
    public LevelSelectController m_cLevelSelectController;
    public override void OnSelect(bool selected)
    {
        if (selected)
        {
            m_cLevelSelectController.CenterOnButton();
        }
        base.OnSelect(selected);
    }
}
