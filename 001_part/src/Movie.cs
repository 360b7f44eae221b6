/*
 * Plays full-screen movies through a media player control found in an instantiated screen prefab,
 * alongside an instantiated subtitle prefab. Play creates these on first use and reuses them
 * afterwards, loads the clip named after the enum value and sets the pause and skip rules for that
 * movie. Update then polls the seek position each frame to handle input, subtitle keys, a one-shot
 * timed sound and the end of playback. Draw renders the pause overlay and must run inside a GUI
 * pass. Shutdown destroys the instances so that the next Play rebuilds them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Movie : MonoBehaviour {

	/// <summary>
	/// Each value's name is used both as the clip file name and as the subtitle key prefix, so
	/// renaming a value changes which file and which texts are looked up.
	/// </summary>
	public enum eMovies
	{
		RFIntro,
		ScrabScare,
		AbeMoon,
		ParamoniaIntro,
		ParamoniaTemple,
		ParamoniaScar,
		ScrabaniaIntro,
		ScrabaniaTemple,
		ScrabaniaScar,
		ShrkullTransform,
		MolluckWatches,
		MolluckWatches2,
		TheFactoryHalts,
		WhatADrag,
		BadEnding,
		GoodEnding,
		Legal,
		Logo,
		ParamoniaScar2,
		ScrabaniaScar2,
		Attract,
		Credits,
		None,
		Last = None
	}
	private enum State
	{
		STOPPED,
		PLAYING,
		PAUSED
	};

	/// <summary>
	/// PAUSED still counts as playing for isPlaying, so Update keeps handling input and subtitles
	/// while paused.
	/// </summary>
	private State mState = State.STOPPED;
	private bool mPausable = true;
	private bool mSkippable;
	private bool mInstantSkip;
	/// <summary>
	/// Holds the any-button state from the previous frame, so the code reacts only to a fresh press
	/// and not to a held button.
	/// </summary>
	private bool mWasAnyButtonPressed;
    /// <summary>
    /// Seconds into the movie at which the timed sound fires; zero or less means no sound is
    /// pending.
    /// </summary>
    private float m_fTimedSoundEvent     = 0.0f;
    private string m_timedSoundEventName = "";
    private string m_timedSoundEventObject = "";
	private string m_moveName;


	// MovieScreen
	public Transform MovieScreen;
	private Transform instanceMovieScreen;

	// MovieSubtitle
	public Transform MovieSubtitle;
	private Transform instanceMovieSubtitle;
	
	/// <summary>
	/// Button and label positions are fractions of the screen size; widths and heights are in
	/// inches and are converted to pixels when drawn.
	/// </summary>
	public Texture2D skipButtonTexture;
	public float skipButtonWidth = 0.25f;
	public float skipButtonHeight = 0.25f;
	public float skipButtonX = 0.1f;
	public float skipButtonY = 0.1388f;
	public string skipLabelText = "jaw_misc_skipmovie";
	public float skipLabelWidth = 0.0078100003f;
	public float skipLabelHeight = 0.00296f;
	public float skipLabelX = 0.1208f;
	public float skipLabelY = 0.1388f;
	public GUIStyle skipLabelStyle = new GUIStyle();

	public Texture2D continueButtonTexture;
	public float continueButtonWidth = 0.25f;
	public float continueButtonHeight = 0.25f;
	public float continueButtonX = 0.1f;
	public float continueButtonY = 0.075f;
	public string continueLabelText = "jaw_nav_cont";
	public float continueLabelWidth = 0.0078100003f;
	public float continueLabelHeight = 0.00296f;
	public float continueLabelX = 0.1208f;
	public float continueLabelY = 0.075f;
	public GUIStyle continueLabelStyle = new GUIStyle();
	
	public string pauseLabelText = "jaw_pause_spaced";
	public float pauseLabelWidth = 0.0078100003f;
	public float pauseLabelHeight = 0.00296f;
	public float pauseLabelX = 0.5f;
	public float pauseLabelY = 0.5f;
	public GUIStyle pauseLabelStyle = new GUIStyle();

	private MediaPlayerCtrl mediaCtrl;

	void Update()
	{
		if( isPlaying() )
		{
			// The seek position is treated as milliseconds: it is divided by 1000 for subtitle
			// keys and scaled by 0.001 to compare against the timed sound's seconds.
			int curTime = mediaCtrl.GetSeekPosition();
			
			// Input is ignored for the first 1000 ms, so a button still held when the movie starts
			// cannot pause or skip it at once.
			if( curTime > 1000 )
			{
				if( mInstantSkip && ( InputManager.AnyButton() || InputManager.ScreenPressed() ) )
				{
					Stop();
				}
				else
				{
					bool anyButtonPressed = InputManager.AnyButton();
					
					if( isPaused() )
					{
						// Popup buttons act only when no button was held last frame, so the press
						// that opened the popup does not also answer it.
						if( !mWasAnyButtonPressed )
						{
							if( InputManager.SkipMovieButtonPressed() )
							{
								Stop();
								InputManager.CancelMoviePopup();
							}
							else if( InputManager.ResumeMovieButtonPressed() )
							{
								// Pause toggles, so calling it while paused resumes both playback
								// and subtitles.
								Pause();
								InputManager.CancelMoviePopup();
							}
						}
					}
					else if( ( !mWasAnyButtonPressed && anyButtonPressed ) || InputManager.ScreenPressed() )
					{
						if( mPausable )
						{
							Pause();
							InputManager.TriggerMoviePopup();
						}
					}

					mWasAnyButtonPressed = anyButtonPressed;
				}
			}

			if( GlobalSettings.getSettingsData().m_bSubtitles )
			{
				// There is one subtitle key per whole second: AbeMoon at 12500 gives "AbeMoon_12",
				// and at 5000 it gives "AbeMoon_05". Display ignores a repeat of its current key,
				// so calling it every frame changes the text only when the second changes.
				int frame = curTime / 1000;
				instanceMovieSubtitle.GetComponent<Subtitles>().Display( m_moveName + "_" + frame.ToString( "00" ) );
			}

            if (m_fTimedSoundEvent > 0)
            {
                // Fires once, because the threshold is zeroed first; the event is posted on the
                // object found by name, which is null if no object matches.
                if ((curTime * 0.001f) >= m_fTimedSoundEvent)
                {
                    m_fTimedSoundEvent = 0;
                    GameObject gObj = GameObject.Find(m_timedSoundEventObject);

                    AkSoundEngine.PostEvent(m_timedSoundEventName, gObj);
                }

            }

			if( mediaCtrl && mediaCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END )
			{
				mState = State.STOPPED;
			}
		}
	}

	public void Stop()
	{
		if( mediaCtrl != null )
		{
			mediaCtrl.Stop();
		}
		
		mState = State.STOPPED;
	}
	
	/// <summary>
	/// Requires a prior Play, since both mediaCtrl and the subtitle instance are used without
	/// checks.
	/// </summary>
	public void Pause()
	{
		if( isPaused() )
		{
			mediaCtrl.Play();
			instanceMovieSubtitle.GetComponent<Subtitles>().Unpause();
			mState = State.PLAYING;
		}
		else
		{
			mediaCtrl.Pause();
			instanceMovieSubtitle.GetComponent<Subtitles>().Pause();
			mState = State.PAUSED;
		}
	}

	public bool isPlaying()
	{
		return mState == State.PLAYING || mState == State.PAUSED;
	}

	public bool isPaused()
	{
		return mState == State.PAUSED;
	}

	/// <summary>
	/// Acts only if a screen instance exists. Unity defers Destroy to the end of the frame, and
	/// clearing the references makes the next Play instantiate a fresh screen, subtitle and player.
	/// </summary>
	public void Shutdown()
	{
		if( instanceMovieScreen )
		{
			for( int i = 0 ; i < instanceMovieScreen.childCount ; i++ )
			{
				//YOU may want to use destroy immediate if you want it to happen immediately
				Destroy( instanceMovieScreen.GetChild(i).gameObject );
			}
			Destroy( instanceMovieScreen.gameObject );
			Destroy( instanceMovieSubtitle.gameObject );
			instanceMovieSubtitle = null;
			instanceMovieScreen = null;
			mediaCtrl = null;
			mState = State.STOPPED;
		}
	}

	void OnPostRender()
	{
	}

	/// <summary>
	/// Nothing is drawn unless the movie is paused. With a gamepad, this draws the continue button
	/// and, if the movie is skippable, the skip button; otherwise InputManager draws the touch
	/// popup.
	/// </summary>
	public void Draw()
	{
		if( isPaused() )
		{
			// Pause label

			if( LanguageManager.CurrentLanguage == Language.Japanese )
			{
				// Only Japanese and Russian replace the style fonts; other languages keep whatever
				// font the styles already hold.
				skipLabelStyle.font = pauseLabelStyle.font = continueLabelStyle.font = App.getInstance().m_cJapaneseFont;
			}
			else if( LanguageManager.CurrentLanguage == Language.Russian )
			{
				skipLabelStyle.font = pauseLabelStyle.font = continueLabelStyle.font = App.getInstance().m_cRussianFont;
			}
			
			string pauseLabel = LanguageManager.GetText( pauseLabelText );
			pauseLabelStyle.fontSize = (int)InputManager.InchesToPixels(0.25f);
			
			GUI.Label( new Rect( Screen.width * pauseLabelX,
								Screen.height * pauseLabelY,
								InputManager.InchesToPixels( pauseLabelWidth ),
								InputManager.InchesToPixels( pauseLabelHeight ) ),
					  pauseLabel,
					  pauseLabelStyle );

			// Skip movie button
			if( InputManager.IsGamepadConnected() )
			{
				if( continueButtonTexture != null )
				{
					Rect continueButtonRect = new Rect( Screen.width * continueButtonX,
									   Screen.height * continueButtonY,
									   InputManager.InchesToPixels( continueButtonWidth ),
									   InputManager.InchesToPixels( continueButtonHeight ) );
					
					GUI.DrawTexture( continueButtonRect, continueButtonTexture );
					
					string label = LanguageManager.GetText( continueLabelText );
					continueLabelStyle.fontSize = (int)InputManager.InchesToPixels(0.15f);
					skipLabelStyle.alignment = TextAnchor.MiddleLeft;
					
					GUI.Label( new Rect( Screen.width * continueLabelX,
										continueButtonRect.y + continueButtonRect.height * 0.5f,
										InputManager.InchesToPixels( continueLabelWidth ),
										InputManager.InchesToPixels( continueLabelHeight ) ),
							  label,
							  continueLabelStyle );
				}
				
				if( skipButtonTexture != null && mSkippable )
				{
					Rect skipButtonRect = new Rect( Screen.width * skipButtonX,
						Screen.height * skipButtonY,
						InputManager.InchesToPixels( skipButtonWidth ),
						InputManager.InchesToPixels( skipButtonHeight ) );
					
					GUI.DrawTexture( skipButtonRect, skipButtonTexture );
					
					string label = LanguageManager.GetText( skipLabelText );
					skipLabelStyle.fontSize = (int)InputManager.InchesToPixels(0.15f);
					skipLabelStyle.alignment = TextAnchor.MiddleLeft;
					
					GUI.Label( new Rect( Screen.width * skipLabelX,
										skipButtonRect.y + skipButtonRect.height * 0.5f,
										InputManager.InchesToPixels( skipLabelWidth ),
										InputManager.InchesToPixels( skipLabelHeight ) ),
							  label,
							  skipLabelStyle );
				}
			}
			else
			{
				InputManager.DrawMoviePopupTouch();
			}
		}
	}

	public void Play( eMovies movie, bool isWatched )
	{
		// The first Play creates the screen, subtitle and player and points the app camera at the
		// screen; later calls reuse them and only stop the current clip. For example,
		// eMovies.AbeMoon loads "Movies/AbeMoon.mp4".
		if (!instanceMovieScreen)
		{
			instanceMovieScreen = Instantiate(MovieScreen) as Transform;

			App app = App.getInstance();

			if( app )
			{
				app.SetCamera( instanceMovieScreen.camera, null );
				app.HideAllNotifications();
			}

			instanceMovieSubtitle = Instantiate( MovieSubtitle ) as Transform;
			
			mediaCtrl = instanceMovieScreen.GetComponentInChildren<MediaPlayerCtrl>();
			mediaCtrl.m_bAutoPlay = true;
			mediaCtrl.m_bLoop = false;
			mediaCtrl.m_bFullScreen = true;
		}
		else
		{
			mediaCtrl.Stop();
		}
		
		AkSoundEngine.PostEvent( "Pause_all", null);
		mediaCtrl.Load("Movies/" + movie.ToString() +".mp4");

		mState = State.PLAYING;
		mSkippable = true;
		m_moveName = movie.ToString();

		// Legal and Logo cannot be paused. Together with Attract and Credits, they also end on any
		// button or screen press after the first second.
		if( movie == eMovies.Legal || movie == eMovies.Logo )
		{
			mPausable = false;
			mSkippable = true;
		}
		else
		{
			mPausable = true;
		}

		if( movie == eMovies.Attract ||
		    movie == eMovies.Credits ||
		    movie == eMovies.Legal ||
			movie == eMovies.Logo )
		{
			mInstantSkip = true;
		}
		else
		{
			mInstantSkip = false;
		}
	}

    /// <summary>
    /// Expects at least three entries: object name, sound event name and trigger time in seconds. A
    /// shorter list throws on indexing, and float.Parse throws on text that is not a number.
    /// </summary>
    private void TimedMovieSoundEvent(List<string> lstStrings)
    {
        m_timedSoundEventObject = lstStrings[0];
        m_timedSoundEventName = lstStrings[1];
        m_fTimedSoundEvent = float.Parse(lstStrings[2]);
    }
}
