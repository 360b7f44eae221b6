/*
 * A scroll list entry for one movie that stays locked until that movie has been watched or the
 * movie-player cheat is on. Selecting an unlocked entry shows its screenshot and records it as the
 * panel's first button. Pressing it with a gamepad connected starts that movie.
 */
using UnityEngine;

public class MoviePlayerButton : ScrollViewButton
{
    public Movie.eMovies m_eMovie;

    public override void DoToggleLocked()
    {
        if (App.getInstance().m_bMoviePlayerCheatActive)
        {
            ToggleLocked(false);
        }
        else
        {
            ToggleLocked(!App.getInstance().GetMovieWatched(m_eMovie));
        }
    }

    public override void OnSelect(bool selected)
    {
        if (selected && m_bElementActive)
        {
            m_cScrollViewPanel.SetScreenShotPlaneMaterial(m_matScreen);
            m_cScrollViewPanel.updateFirstButton(this);
        }
        base.OnSelect(selected);
    }

    protected override void OnPress(bool isDown)
    {
        // Only a gamepad press starts the movie here; the base call still plays the enter sound.
        if (InputManager.IsGamepadConnected() && isDown && m_bElementActive)
        {
            (m_cScrollViewPanel as MoviePlayerPanel).StartMoviePlayerTransition(m_eMovie);
        }

        base.OnPress(isDown);
    }
}
