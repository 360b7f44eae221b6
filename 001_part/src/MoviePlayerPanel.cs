/*
 * Shows a scrollable list of 18 movie buttons and plays the chosen movie. The currently selected
 * movie is kept as an enum value, and GetMovie maps each button index to its movie. Without a
 * gamepad, Update handles touch input every frame: it hides the buttons while a confirmation is
 * up, restores the selection when the confirmation closes, and moves the selection one button per
 * slide. Tapping a button once highlights it, and tapping the same button again starts the outro
 * animations. The camera animation then sends "PlayMovieFromMoviePlayer" to the menu controller's
 * object.
 */
using UnityEngine;

public class MoviePlayerPanel : ScrollViewPanel
{
    /// <summary>
    /// Must equal the length of GetMovie's array and the number of entries in m_buttons, since
    /// loops index all three up to this count.
    /// </summary>
    private const int NUM_MOVIES = 18;

    /// <summary>
    /// None means no movie is selected. Slide handling treats None as a request to start at the top
    /// of the list.
    /// </summary>
    private Movie.eMovies m_eMovieToPlayer = Movie.eMovies.None;

    /// <summary>
    /// Holds whether the previous touch update saw a confirmation, so the frame on which the
    /// confirmation closes can restore the selection.
    /// </summary>
    private bool m_bWasInConfirmation;

    // Use this for initialization
    private void Start()
    {
        InitMovieData();
    }

    public void ResetSliderToFirstItem()
    {
        // With a gamepad the selection is left untouched; only touch play resets to the first
        // movie.
        if (!InputManager.IsGamepadConnected())
        {
            m_eMovieToPlayer = Movie.eMovies.RFIntro;
            HighlightButton(m_eMovieToPlayer);
        }
    }

    public void PlayMovie()
    {
        // Plays whatever movie is stored as selected.
        App.getInstance().PlayMovie(m_eMovieToPlayer, true, true);

        if (InputManager.IsGamepadConnected())
        {
            // With a gamepad the selection is cleared after playing; with touch it is kept, so the
            // same button stays highlighted.
            m_eMovieToPlayer = Movie.eMovies.None;
        }
    }

    public void InitMovieData()
    {
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        for (int ii = 0; ii < m_acScrollViewButtons.Length; ii++)
        {
            // Each button updates its own locked state.
            m_acScrollViewButtons[ii].DoToggleLocked();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (!InputManager.IsGamepadConnected())
        {
            UpdateTouch();
        }
    }

    /// <summary>
    /// Clears UI selection, plays the panel's "Out" animations, and starts the camera animation
    /// whose completion message, "PlayMovieFromMoviePlayer", goes to the menu controller. The movie
    /// is stored last, and PlayMovie later passes that stored value on.
    /// </summary>
    public void StartMoviePlayerTransition(Movie.eMovies eMovie)
    {
        m_cMenuController.StartTransition();
        UICamera.selectedObject = null;

        AnimateBackgroundOut();
        ActiveAnimation.Play(m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
                                AnimationOrTween.EnableCondition.EnableThenPlay,
                                AnimationOrTween.DisableCondition.DisableAfterForward);
        (m_cMenuController as MainMenuController).AnimateCamera(AnimationOrTween.Direction.Forward,
                                 "Cam_FE_MovieOut",
                                 m_cMenuController.gameObject,
                                 "PlayMovieFromMoviePlayer",
                                 false,
                                 true,
                                 true,
                                 false);
        m_eMovieToPlayer = eMovie;
    }

    private Movie.eMovies GetMovie(int idx)
    {
        // The order of these MUST match the order of the buttons in the scrollview panel.
        Movie.eMovies[] enumArray = new Movie.eMovies[]{
		Movie.eMovies.RFIntro,
		Movie.eMovies.ScrabScare,
		Movie.eMovies.MolluckWatches,
		Movie.eMovies.AbeMoon,
		Movie.eMovies.ParamoniaIntro,
		Movie.eMovies.ParamoniaTemple,
		Movie.eMovies.ParamoniaScar,
		Movie.eMovies.ParamoniaScar2,
		Movie.eMovies.ScrabaniaIntro,
		Movie.eMovies.ScrabaniaTemple,
		Movie.eMovies.ScrabaniaScar,
		Movie.eMovies.ScrabaniaScar2,
		Movie.eMovies.ShrkullTransform,
		Movie.eMovies.TheFactoryHalts,
		Movie.eMovies.MolluckWatches2,
		Movie.eMovies.WhatADrag,
		Movie.eMovies.GoodEnding,
		Movie.eMovies.BadEnding 
	};

        return enumArray[idx];
    }

    private void SetAllButtonsToState(bool state)
    {
        for (int i = 0; i < NUM_MOVIES; i++)
        {
            NGUITools.SetActive(m_buttons[i].gameObject, state);
        }
    }

    private void UpdateTouch()
    {
        // While a confirmation is showing, all movie buttons are hidden.
        if (m_cMenuController.m_bIsInConfirmation)
        {
            m_bWasInConfirmation = true;
            SetAllButtonsToState(false);
        }
        else
        {
            // On the first frame after the confirmation closes, the button of the stored movie is
            // reselected and centred. With None, nothing matches and nothing is reselected.
            if (m_bWasInConfirmation)
            {
                for (int i = 0; i < NUM_MOVIES; i++)
                {
                    if (GetMovie(i) == m_eMovieToPlayer)
                    {
                        m_buttons[i].OnSelect(true);
                        UICamera.selectedObject = m_buttons[i].gameObject;
                        CenterOnButton();
                        break;
                    }
                }
            }
            m_bWasInConfirmation = false;
            SetAllButtonsToState(true);
        }

        if (!m_cMenuController.m_bIsInConfirmation)
        {
            // A slide down moves to the previous button (index i - 1). Example: ScrabScare at
            // index 1 becomes RFIntro at index 0. At index 0 the i > 0 test fails, so the
            // selection stays put. Starting from None, it ends on RFIntro.
            if (InputManager.DidSlideDown)
            {
                // if we have no options selected, start at the top.
                if (m_eMovieToPlayer == Movie.eMovies.None)
                {
                    m_eMovieToPlayer = Movie.eMovies.RFIntro;
                    UICamera.selectedObject = m_buttons[0].gameObject;
                    CenterOnButton();
                }

                for (int i = 0; i < NUM_MOVIES; i++)
                {
                    if (GetMovie(i) == m_eMovieToPlayer && i > 0)
                    {
                        m_eMovieToPlayer = GetMovie((i - 1));
                        m_buttons[i].OnSelect(false);
                        m_buttons[i - 1].OnSelect(true);
                        UICamera.selectedObject = m_buttons[i - 1].gameObject;
                        CenterOnButton();
                        break;
                    }
                }
            }

            // A slide up moves to the next button (index i + 1), and the last index stays put.
            // Starting from None, the block above sets RFIntro, and the loop then advances the
            // selection to ScrabScare at index 1.
            if (InputManager.DidSlideUp)
            {
                // if we have no options selected, start at the top.
                if (m_eMovieToPlayer == Movie.eMovies.None)
                {
                    m_eMovieToPlayer = Movie.eMovies.RFIntro;
                    UICamera.selectedObject = m_buttons[0].gameObject;
                    CenterOnButton();
                }

                for (int i = 0; i < NUM_MOVIES; i++)
                {
                    if (GetMovie(i) == m_eMovieToPlayer && i < NUM_MOVIES - 1)
                    {
                        m_eMovieToPlayer = GetMovie((i + 1));
                        m_buttons[i].OnSelect(false);
                        m_buttons[i + 1].OnSelect(true);
                        UICamera.selectedObject = m_buttons[i + 1].gameObject;
                        CenterOnButton();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Selects and centres the button whose movie matches, and deselects every other button in the
    /// loop.
    /// </summary>
    private void HighlightButton(Movie.eMovies eMovie)
    {
        for (int i = 0; i < m_acScrollViewButtons.Length; i++)
        {
            if (GetMovie(i) == eMovie)
            {
                m_buttons[i].OnSelect(true);
                UICamera.selectedObject = m_buttons[i].gameObject;
                CenterOnButton();
            }
            else
            {
                m_buttons[i].OnSelect(false);
            }
        }
    }

    public void InstaLoad(Movie.eMovies eMovie)
    {
        // Taps are ignored while a confirmation is showing. The first tap only selects a movie; a
        // second tap on the same movie starts the transition.
        if (!m_cMenuController.m_bIsInConfirmation)
        {
            if (m_eMovieToPlayer == eMovie)
            {
                StartMoviePlayerTransition(eMovie);
            }
            else
            {
                m_eMovieToPlayer = eMovie;
                HighlightButton(eMovie);
            }
        }
    }

    /// <summary>
    /// Each InstaLoadMovieN handler passes the movie at index N - 1 of GetMovie, in the same order.
    /// </summary>
    public void InstaLoadMovie1()
    {
        InstaLoad(Movie.eMovies.RFIntro);
    }

    public void InstaLoadMovie2()
    {
        InstaLoad(Movie.eMovies.ScrabScare);
    }

    public void InstaLoadMovie3()
    {
        InstaLoad(Movie.eMovies.MolluckWatches);
    }

    public void InstaLoadMovie4()
    {
        InstaLoad(Movie.eMovies.AbeMoon);
    }

    public void InstaLoadMovie5()
    {
        InstaLoad(Movie.eMovies.ParamoniaIntro);
    }

    public void InstaLoadMovie6()
    {
        InstaLoad(Movie.eMovies.ParamoniaTemple);
    }

    public void InstaLoadMovie7()
    {
        InstaLoad(Movie.eMovies.ParamoniaScar);
    }

    public void InstaLoadMovie8()
    {
        InstaLoad(Movie.eMovies.ParamoniaScar2);
    }

    public void InstaLoadMovie9()
    {
        InstaLoad(Movie.eMovies.ScrabaniaIntro);
    }

    public void InstaLoadMovie10()
    {
        InstaLoad(Movie.eMovies.ScrabaniaTemple);
    }

    public void InstaLoadMovie11()
    {
        InstaLoad(Movie.eMovies.ScrabaniaScar);
    }

    public void InstaLoadMovie12()
    {
        InstaLoad(Movie.eMovies.ScrabaniaScar2);
    }

    public void InstaLoadMovie13()
    {
        InstaLoad(Movie.eMovies.ShrkullTransform);
    }

    public void InstaLoadMovie14()
    {
        InstaLoad(Movie.eMovies.TheFactoryHalts);
    }

    public void InstaLoadMovie15()
    {
        InstaLoad(Movie.eMovies.MolluckWatches2);
    }

    public void InstaLoadMovie16()
    {
        InstaLoad(Movie.eMovies.WhatADrag);
    }

    public void InstaLoadMovie17()
    {
        InstaLoad(Movie.eMovies.GoodEnding);
    }

    public void InstaLoadMovie18()
    {
        InstaLoad(Movie.eMovies.BadEnding);
    }
}
