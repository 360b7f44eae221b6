/*
 * A chapter entry in a scrolling list that stays locked unless its chapter has been started or the
 * level-select cheat is on, and that sends its chapter details to the owning panel when selected.
 */
using UnityEngine;

public class ChapterSelectButton : ScrollViewButton
{
    public LevelList.Chapters m_eChapter;

    public override void DoToggleLocked()
    {
        // With the cheat flag set, this button unlocks whatever the saved progress is.
        if (App.getInstance().m_bLevelSelectCheatActive)
        {
            ToggleLocked(false);
        }
        else
        {
            ToggleLocked(!App.getInstance().GetChapterStarted(m_eChapter));
        }
    }

    public override void OnSelect(bool selected)
    {
        // Only an unlocked button sends its info, so selecting a locked chapter leaves the
        // previous info on show.
        if (selected && m_bElementActive)
        {
            (m_cScrollViewPanel as ChapterSelectPanel).SetChapterInfo(m_eChapter, m_matScreen);
        }
        base.OnSelect(selected);
    }
}
