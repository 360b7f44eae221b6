/*
 * Runs the application's state machine and keeps chapter timers and per-scene save data. Tick
 * works in passes: when mState differs from mLastState, or is marked reentrant, it runs the exit
 * actions for the old state, then the enter actions for the new one, then records the new state as
 * mLastState. It then runs the update step for the current state, which may replace mState, and
 * repeats until a pass leaves the state unchanged, so several transitions can happen in one call.
 * The chapter helpers choose the timer field that matches m_eCurrentChapter, and the Paused exit
 * and enter cases stop and restart that timer. The scene helpers keep Abe's counters and one
 * SceneSave per level name in m_lstChapterSceneStates.
 */
using UnityEngine;
using System.Collections.Generic;
using static LevelList;

public partial class App : ScriptedObject {

	private void Tick()
	{
		// Each pass handles one transition. For example, when the Close update assigns
		// LoadingFadeOut, the loop condition holds, so the next pass runs the LoadingFadeOut enter
		// action within the same Tick call.
		do
		{
			// Exit current state
			if( mLastState.mState != mState.mState || mState.mReentrant )
			{
				switch( mLastState.mState )
				{
				// Restarts the chapter timer that the Paused enter action stopped. After
				// ExitChapter it is null and nothing runs.
				case eState.Paused:
					if (m_cCurrentChapterTimer != null)
					{
						m_cCurrentChapterTimer.Start();
					}
					break;
				
				// Undoes the PauseType.Transition pause applied when Loading was entered.
				case eState.Loading:
					UnPauseGamePlay(false);
					break;
				
				case eState.FinaliseLoading:
				break;
				
				// Stops the listener updates that the FrontEnd enter action started.
				case eState.FrontEnd:
					AkDynamicListener.StopUpdates();
					break;
				}
				
				// Enter new state
				switch( mState.mState )
				{
				case eState.TransitionText:
				{
					// Collects the lines to show. The Alf flag is cleared as it is read, so its
					// line appears only once per death.
					List<string> strings = new List<string>();
					
					if (m_bAlfDead)
					{
						m_bAlfDead = false;
						strings.Add("dlc_alfdead");
					}
					
					if (GlobalSettings.getSettingsData().m_bCoop)
					{
						// Control moves to the other player before the text is chosen, so the line
						// names the player who now has control.
						SwapControllingPlayer(!m_bPlayer1Controlling);
						
						if(m_bPlayer1Controlling)
						{
							strings.Add("coop_player1");
						}
						else
						{
							strings.Add("coop_player2");
						}
					}
							
					cLoadingText.FadeIn(strings.ToArray(), CoopTextDuration, 0, 0.5f, Color.white, 1);
				}
					break;

				case eState.FinaliseLoading:
				
					// A ripple transition finishes on the camera here. The camera is kept not
					// ready until the Ripple state marks it ready.
					if(LevelTransition == eLevelTransition.Ripple && camera != null)
					{
						camera.Ready = false;
						camera.PostLevelTransitionRipple();
					}
					
					m_finialiseLoadingCounter = finialiseLoadingCount; // this value should be the same or bigger as one frame fade duration
					// The phase counts update calls in this state and starts at zero. Phase 2 is
					// the third call, which does the deferred checkpoint save.
					m_nFinialiseLoadPhase = 0;
					// Gameplay scenes use one-bone skinning and the front end uses four bones;
					// Paused and FrontEnd also switch to four bones.
					if (!isInFrontEnd())
					{
						QualitySettings.blendWeights = BlendWeights.OneBone;
					}
					else
					{
						QualitySettings.blendWeights = BlendWeights.FourBones;
					}
				
				break;
				
				case eState.InEditor:
					// The scene is already open in the editor, so the level is initialised with no
					// known level or entry point. curLevel is then taken from the scene name.
					// Enum.Parse throws if that name is not a ScriptedEventLevels member.
					InitLevelComponents();
					InitLevel( ScriptedEventLevels.Unknown, EntryPoint.IdName.Invalid );
					
					curLevel = (ScriptedEventLevels)System.Enum.Parse( typeof( ScriptedEventLevels ),  Application.loadedLevelName );

					// Monsaic_p3 maps straight to MonsaicLines instead of going through the
					// LevelList lookup.
					if (curLevel == ScriptedEventLevels.Monsaic_p3)
					{
						m_eCurrentChapter = Chapters.MonsaicLines;
					}
					else
					{
						m_eCurrentChapter = LevelList.GetLevelChapter(curLevel);
					}

					// The next state is queued rather than assigned, so it only takes effect when
					// NextState takes it from the queue.
					if( !isInFrontEnd() )
					{
						m_bHasPlayedGameThisSession = true;
						StartCoroutine( "DelayEditorCheckpoint" );
						QueueState( new State( eState.Playing, false ) );
					}
					else
					{
						QueueState( new State( eState.FrontEnd, false ) );
					}
					break;
				
				case eState.FrontEnd:
					
					// Resets control to player 1 and restores front-end quality, audio and fade
					// settings before the front end is shown.
					SwapControllingPlayer(true);
					
					QualitySettings.vSyncCount = 1;
					QualitySettings.blendWeights = BlendWeights.FourBones;
					AkDynamicListener.StartUpdates();
					AkSoundEngine.PostEvent( "Unpause_all", null );
					LevelTransition = eLevelTransition.None;
					cLoadingScreen.FadeIn( 0.2f, 0.1f, true );
					cMovie.Shutdown();
					UnPauseGamePlay(false);
					
					// Coming from a level, this clears scripted events and loads the Front_End
					// scene. When already in the front end, only the menu is reset after attract
					// mode.
					if( !isInFrontEnd() )
					{
						curLevel = newLevel = ScriptedEventLevels.Front_End;
						ScriptedEvent.ClearEvents();
						LoadLevel("Front_End", ThreadPriority.Normal);
					}
					else
					{
						m_cMainMenuController.ResetAfterAttractMode();
					}
				break;
				
				case eState.Ripple:
					if(camera != null)
					{
						camera.Ready = false;
						camera.StartPostLevelTransitionRipple();
					}
					break;
				
				case eState.FadeOut:
					cLoadingScreen.FadeOut( 0.3f, 0.0f, true );
					break;
					
				case eState.LoadingFadeOut:
				{
					cLoadingScreen.FadeOut( 0.3f, 0.0f, true );
					
					// A value of -1 means no transition text. Chapter loads skip the lookup and
					// use the chapter region text in the branch below.
					int transi = -1;
					if(!m_bChapterLoad)
					{
						// Check for a transition between the two scenes - search the directions both ways, one has to match
						 transi = FindLoadingTextTransition( GetRealLevel( curLevel ), GetRealLevel( newLevel ) );
						if(transi == -1)
						{
							// The lookup is directional, so a pair stored as newLevel to curLevel
							// is still found when the move goes the other way.
							transi = FindLoadingTextTransition( GetRealLevel( newLevel ), GetRealLevel( curLevel ) );
						}
					}
					
					if(transi != - 1)
					{
						// All other text is on a single line
						if(LoadingTextTransitionCount[transi] == 0)
						{
							// Show transition text for the first time
							cLoadingText.FadeIn( LoadingTextTransitions[transi].loadingStrings, TransitionTextFadeInTime, 0, LoadingTextCentreY, LoadingTextTransitions[transi].color, TransitionTextLineSpacing );
							LoadingTextTransitionCount[transi] ++;
						}
						else
						{
							// Show a random hint
							int hintGroup = LoadingTextTransitions[transi].hintGroup;
							if(hintGroup >= 0 && hintGroup < LoadingTextHints.Count)
							{
								LoadingTextHintGroup group = LoadingTextHints[hintGroup];
								// The integer Random.Range excludes its upper bound, so hintIndex
								// runs from 0 to Length - 1.
								var hintIndex = Random.Range(0, group.hints.Length);
								cLoadingText.FadeIn( group.hints[hintIndex].hintStrings, HintTextFadeInTime, 0, LoadingTextCentreY, group.color, TransitionTextLineSpacing );
							}
							else
							{
								// No hints, so just show the transition text anyway
								cLoadingText.FadeIn( LoadingTextTransitions[transi].loadingStrings, TransitionTextFadeInTime, 0, LoadingTextCentreY, LoadingTextTransitions[transi].color, TransitionTextLineSpacing );
							}
						}
					}
					else if( m_bChapterLoad )	// Chapter transition (Chapter messages)
					{
						// The flag is one-shot and is cleared as soon as the chapter load is
						// handled.
						m_bChapterLoad = false;
						
						if (m_ChapterLoadRegionText[0].Length > 0)	// There is no message for ending chapter -> ContinuePlaying.
						{
							cLoadingText.FadeIn(m_ChapterLoadRegionText, TransitionTextFadeInTime, 0, LoadingTextCentreY, Color.white, TransitionTextLineSpacing);
						}
					}
					break;
				}			
					
				case eState.FadeIn:
					if(camera != null)
					{
						camera.Ready = false;
					}
					// mState must be a FadeInState whenever its value is FadeIn, because the time
					// and delay are read through a cast that throws otherwise.
					cLoadingScreen.FadeIn( ((FadeInState)mState).mTime, ((FadeInState)mState).mDelay, true );
					cLoadingText.FadeOut(LoadingTextFadeOutTime, LoadingTextFadeOutDelay);
					
					break;	
				
				case eState.Close:
					// A ripple transition starts its effect on the camera. A loading-screen
					// transition shows the screen at once. Fade and None are handled by the
					// LoadingFadeOut state that the Close update picks.
					if( LevelTransition == eLevelTransition.Ripple && camera != null)
					{
						camera.PreLevelTransitionRipple();
					}
					else if( LevelTransition == eLevelTransition.LoadingScreen && camera != null)
					{
						cLoadingScreen.Show();
					}
					
					// Cache current camera state, to pass onto next camera
					if( m_AbeCam != null && !m_bClearCameraState)
					{
						// The cached state is applied to the new level's camera in the Loading
						// update after InitLevel. m_bClearCameraState suppresses this only once,
						// because it is reset just below.
						camerastate = m_AbeCam.GetCameraState();
					}
					else
					{
						camerastate = null; // Don't force the camera to where it was in the last level, if no suitable camera could be found.
					}
					m_bClearCameraState = false;
				
					CloseLevel();
					break;
					
				case eState.Loading:
					// Gameplay stays paused through the load and is unpaused by the Loading exit
					// action.
					PauseGamePlay( PauseType.Transition, true);
					
					if( LevelTransition == eLevelTransition.LoadingScreen )
					{
						cLoadingScreen.SetFade( 1.0f );
					}
					
					// Old scripted events are cleared before the next scene loads. The level
					// string depends on both newLevel and m_bReturnToZulag.
					ScriptedEvent.ClearEvents();
					
					if(camera != null)
					{
						SetCamera(camera.camera, null);
					}
						
					LoadLevel(GetLevelString( newLevel, m_bReturnToZulag), ThreadPriority.Normal );
					break;
					
				case eState.Paused:
					QualitySettings.blendWeights = BlendWeights.FourBones;
					
					if (m_cCurrentChapterTimer != null)
					{
						// Stops the chapter timer while paused so paused time is not counted. The
						// Paused exit action restarts it.
						m_cCurrentChapterTimer.Stop();
					}
					break;
					
				case eState.PrePlaying:

					UnPauseGamePlay(false);
					// The countdown is decremented in the update step of this same pass, so
					// Playing is reached on the fourth Tick call, counting the call that entered
					// PrePlaying.
					mPrePlayingTick = 4;
				break;
				
				case eState.Playing:
					QualitySettings.blendWeights = BlendWeights.OneBone;
					QualitySettings.vSyncCount = 2;
					AkSoundEngine.PostEvent( "Unpause_all", null );
					UnPauseGamePlay(false);
					AkDynamicListener.StartUpdates();

					m_bHasPlayedGameThisSession = true;
					
					cLoadingScreen.Hide();
					cLoadingScreen.KillFadeOrFinishFadeIn();
					LevelTransition = eLevelTransition.None;
					
					if(camera != null)
					{
						camera.Ready = true;
						
						// Coming back from Paused, the camera was never replaced, so it is not set
						// again.
						if(mLastState.mState != eState.Paused)
						{
							SetCamera(camera.camera, null);
						}
					}
					break;
					
				case eState.Dead:
					// Fades out after a 2 second delay. The Dead update waits for the fade before
					// respawning.
					cLoadingScreen.FadeOut( 0.3f, 2.0f, true );
					break;
					
				case eState.Movie:
					
					// Only load Loading level if loaded level isn't already the Loading level
					if (Application.loadedLevelName != "Loading")
					{
						// We want to enter the movie state now, but must not interrupt a level loading that is currently in progress.
						// This can happen when we are about to play two movies from the Loading movie -> +1 movie.
						//
						//The problem is:
						//Application.loadedLevelName = "" while the first movie is playing and the next level is in the process to load.
						//
						
						if (Application.isLoadingLevel)
						{
							// Returning here leaves mLastState unchanged, so the next Tick call
							// tries the Movie enter action again once the load has finished.
							return;
						}

						// But close is also comes before load level is called, so we need to skip it if another loading level is in the state queue
						foreach (State state in stateQueue)
						{
							if (state.mState == eState.Close && !m_OnLevelWasLoaded) { // If level was loaded, we are no longer interested
								// A queued Close means a level change is pending. The pending
								// level name is dropped and the Loading scene is loaded instead,
								// then the Movie enter action is retried on a later Tick.
								m_strLevelToLoad = string.Empty;
								Application.LoadLevel("Loading");
								return;
							}
						}
					}
					MyGarbageCollect();
					
					// Within the Loading scene the screen is covered at once. After a restart it
					// fades in over 0.1 seconds with a 0.1 second delay.
					if( Application.loadedLevelName == "Loading" ) // Start immediately
					{
						cLoadingScreen.FadeIn( 0.0f, 0.0f, true );
					}
					else // Restarted level for Abe dying
					{
						cLoadingScreen.FadeIn( 0.1f, 0.1f, true );
					}
					
					cLoadingText.FadeOut(LoadingTextFadeOutTime, LoadingTextFadeOutDelay);
					
					mMovie = ((MovieState)mState).mMovie;
					// mMovie is kept for the Movie update step. The player's watched flag for this
					// movie is passed to Play.
					cMovie.Play( mMovie, GlobalSettings.getSettingsData().m_lstPlayerWatchedMovie[(int)mMovie]);
					PauseGamePlay( PauseType.Player, false);
					MyGarbageCollect();
					break;
				}
				
				// Recording the state and clearing reentrancy ends the loop unless the update step
				// below assigns a new state.
				mState.mReentrant = false;
				mLastState = mState;
			}

			switch( mState.mState )
			{
			case eState.TransitionText:
				// This cast needs mState to be a CoopTransitionText, which the Dead update creates
				// before entering this state.
				CoopTransitionText cTransitonText = (CoopTransitionText)mState;
				
				if(cTransitonText.m_cDelayTimer.State == Timer.TimerState.Expired)
				{
					// Change to FadeIn state
					mState = new FadeInState(0.3f, 0);
					
					DoRespawn();
				}
				
				break;
				
			case eState.FinaliseLoading:	// Delayed test of the loading state, because there are a few SetCameraPosition() happening
				// Runs once per Tick call while in this state. Only phase 2 does any work here, a
				// checkpoint save flagged elsewhere.
				switch(m_nFinialiseLoadPhase)
				{
				case 2:
					if (m_bSaveCheckPointInFinaliseLoad)
					{
						m_bSaveCheckPointInFinaliseLoad = false;
						SaveCheckpointAfterLoad();
					}
					break;
				}
				m_nFinialiseLoadPhase++;
				
				if(camera != null)
				{
					// The camera is reset to Abe's position on every call while the new level's
					// objects settle, and is kept not ready.
					camera.Reset(m_Abe.transform.position);
					
					camera.Ready = false;
				}

				// The counter is set to finialiseLoadingCount on entry and the state is left when
				// it drops below zero, after count + 1 calls. For example, with a count of 3 it
				// goes 2, 1, 0, -1, and the exit happens on the fourth call.
				m_finialiseLoadingCounter--;
				
				if(m_finialiseLoadingCounter < 0)
				{
					m_finialiseLoadingCounter = finialiseLoadingCount; // this value should be the same or bigger as one frame fade duration
							
					// While a scene is still loading, the counter has already been reloaded, so
					// the full wait repeats.
					if( !Application.isLoadingLevel )
					{
						if( LevelTransition == eLevelTransition.None )
						{
							// None goes through the state queue. Fade and Ripple are assigned
							// directly. LoadingScreen takes a queued state if NextState returns
							// one, otherwise Playing.
							QueueState( new FadeInState( 0.1f, 0.1f ) );
						}
						else if( LevelTransition == eLevelTransition.Fade )
						{
							mState = new FadeInState( 0.3f, 0.0f );
						}
						else if(LevelTransition == eLevelTransition.Ripple)
						{
							mState = new State( eState.Ripple, false );
						}
						else if( ! NextState() )
						{
							mState = new State( eState.Playing, false );
						}
					}
				}
				break;
				
			case eState.InEditor:
				break;
				
			case eState.FrontEnd:
				break;
				
			case eState.Ripple:
				// Without a camera the state stays Ripple and this check runs again on each Tick
				// call.
				if(camera != null)
				{
					camera.Ready = true;
					mState = new State( eState.Playing, false );
					LevelTransition = eLevelTransition.None;
				}
				break;
				
			case eState.Close:
				
				// Fade and None fade out and show loading text before loading. Ripple and
				// LoadingScreen handled their visuals in the Close enter action and go straight to
				// Loading.
				if(LevelTransition == eLevelTransition.Fade || LevelTransition == eLevelTransition.None)
				{
					mState = new State( eState.LoadingFadeOut, false );
				}
				else
				{
					mState = new State( eState.Loading, false );
				}
				break;
				
			case eState.FadeOut:
				if(cLoadingScreen.HasFaded())
				{
					// Skip the rest if alf entered autodrive
					if (m_bAlfDLCCompleted)
					{
						QuitGameToFrontEnd(false, false);	// No thumb image, directly switch to the front end
					}
					else if( ! NextState() )
					{
						mState = new FadeInState( 0.3f, 0.0f );
					}
				}
				break;
				
			case eState.LoadingFadeOut:
				// Loading waits until both the screen and the loading text have finished fading.
				if(cLoadingScreen.HasFaded() && cLoadingText.HasFaded())
				{
					mState = new State( eState.Loading, false );
				}
				break;
				
			case eState.FadeIn:
				// The && evaluates left to right, so NextState is only called once the fade has
				// finished. If it returns a queued state, that state replaces Playing.
				if( cLoadingScreen.HasFaded() && ! NextState() )
				{
					mState = new State( eState.Playing, false );
					LevelTransition = eLevelTransition.None;
				}
				break;
				
			case eState.Loading:
				
				if( m_OnLevelWasLoaded )
				{
					m_bMotionUpdate = false;
					// The new level is initialised first, then the camera state cached during
					// Close is applied, and only then do curLevel and curEntryPoint move to the
					// new values.
					InitLevel( newLevel, newEntryPoint );
					
					// Force the camera to remember it state from the previous level, to get a smooth camera transition.
					if( m_AbeCam != null && camerastate != null)
					{
						m_AbeCam.SetCameraState(camerastate);
					}
					
					curLevel = newLevel;
					curEntryPoint = newEntryPoint;
					
					mState = new State( eState.FinaliseLoading, false );
				}
				break;
				
			case eState.Paused:

				// m_wantPauseMenu is used up once the menu is created. The m_pauseMenu null check
				// prevents a second instance while one already exists.
				if(m_wantPauseMenu && !m_SystemMenuOpen && m_pauseMenu == null)
				{
					m_wantPauseMenu = false;
					// The menu is placed at the main camera's position and rotation, so
					// Camera.main must be present.
					m_pauseMenu = (GameObject)Instantiate(m_pauseMenuPrefab,Camera.main.transform.position,Camera.main.transform.rotation);
					m_pauseMenuManager = m_pauseMenu.gameObject.GetComponent<pauseMenuController>();
					m_pauseMenuManager.m_eStartConfirmationScreen = m_ConfirmationMessage;
					
				}
				
				E3CheckForResetToFrontEnd();
			break;
				
			case eState.PrePlaying:
				mPrePlayingTick--;
				if( mPrePlayingTick <= 0 )
				{
					mState = new State( eState.Playing, false );
				}
				break;
				
			case eState.Playing:
				cMovie.Shutdown(); // dirty, should happen when loading new level instead - but that fails, as the state 'Loading' never gets hold of the app state
				E3CheckForResetToFrontEnd();
			break;
				
			case eState.Dead:
				if( cLoadingScreen.HasFaded() )
				{
					// Only go to transition text state for alf as he'll respawn straight away
					// if not an idiot like Abe and will be better controlled by the 'can he respawn check'
					if(GlobalSettings.getSettingsData().m_bCoop || m_bAlfDead)
					{
						// Go into transition text state
						mState = new CoopTransitionText(CoopPauseDuration);
					}
					else
					{
						// Change to FadeIn state
						mState = new FadeInState(0.3f, 0);
						
						DoRespawn();
					}	
				}
			
			break;
				
			case eState.Movie:
				if( ! cMovie.isPlaying() )
				{
					// Flag player as seen the movie completly
					// The Legal and the Logo movies are not flagged.
					if (mMovie != Movie.eMovies.Legal && mMovie != Movie.eMovies.Logo && GlobalSettings.getSettingsData().m_lstPlayerWatchedMovie[(int)mMovie] != true)
					{
						// Finishing either second scar movie also marks both first scar movies as
						// watched.
						if (mMovie == Movie.eMovies.ParamoniaScar2 || mMovie == Movie.eMovies.ScrabaniaScar2)
						{
							SetWatchedOnOtherScarMovies();
						}
							
						GlobalSettings.getSettingsData().m_lstPlayerWatchedMovie[(int)mMovie] = true;
						m_saveload.SerializeSettingsData();
					}
					
					// Every ScriptedEvent present gets MovieFinished with argument 0.
					ScriptedEvent[] events = FindObjectsOfType<ScriptedEvent>();
					for( int i = 0; i < events.Length; i++ )
						events[i].Input(ScriptedEvent.ScriptedEventMethod.MovieFinished, 0);
					
					MovieState movieEndedState = mState as MovieState;
					
					// Trophies, game completion and ending choices apply only to movies that were
					// not started from the front end.
					if( ! movieEndedState.m_bPlayedFromFrontEnd )
					{
						switch(mMovie)
						{
						case Movie.eMovies.ParamoniaIntro: break;
						case Movie.eMovies.ParamoniaTemple: break;
						case Movie.eMovies.TheFactoryHalts: AwardTrophy(Trophies.TheFinalHour); break;
						case Movie.eMovies.GoodEnding: 
							CheckRuptureFarmsNowHiringTrophy(SligDeathTypes.GoodEnding);
							AwardTrophy(Trophies.LiberatorOfTheMudokon);					
							CompletedGame();
							break;
						case Movie.eMovies.BadEnding:
							CheckWhyDoBirdsSuddenlyAppearTrophy(AbeDeathTypes.BadEnding);
							AwardTrophy(Trophies.MudokonPop);
							CompletedGame();
							break;
						case Movie.eMovies.WhatADrag: 
							// For example, when MudokonsRescued equals
							// m_nMudokonsNeededForGoodEnding, the good ending is played.
							if (MudokonsRescued >= m_nMudokonsNeededForGoodEnding)
								PlayMovie(Movie.eMovies.GoodEnding, false, false);
							else
								PlayMovie(Movie.eMovies.BadEnding, false, false);
							break;
						case Movie.eMovies.ShrkullTransform:
							AwardTrophy(Trophies.ShrykullAwakened);
							break;
						case Movie.eMovies.AbeMoon: 
							CheckWhyDoBirdsSuddenlyAppearTrophy(AbeDeathTypes.AbeMoon);
							break;
						case Movie.eMovies.Credits:
							QuitGameToFrontEnd(false, true);	// No thumb image
							break;
							
						case Movie.eMovies.ScrabaniaScar:
						case Movie.eMovies.ParamoniaScar:
							CheckSpiritsUnrestTrophy();
							break;
						}
					}

					// With no queued state, the front end returns to FrontEnd and a level goes
					// through PrePlaying's short countdown.
					if( ! NextState() )
					{
						if( isInFrontEnd() )
						{
							mState = new State( eState.FrontEnd, false );
						}
						else
						{
							mState = new State( eState.PrePlaying, false );
						}
					}
					else if( mState.mState != eState.Movie || ! mState.mReentrant )
					{
						cMovie.Shutdown();
					}
					
				}
			break;
			}
			
		}
		while( mLastState.mState != mState.mState || mState.mReentrant );

		// NextState is run once after the loop and its result is handled on the next Tick call.
		if( stateQueueChange )
		{
			NextState();
			stateQueueChange = false;
		}
		
	}

	/// <summary>
	/// All four scar movies are marked together. The Movie update saves the settings afterwards.
	/// </summary>
	private void SetWatchedOnOtherScarMovies()
	{
		GlobalSettings.getSettingsData().m_lstPlayerWatchedMovie[(int)Movie.eMovies.ParamoniaScar] = true;
		GlobalSettings.getSettingsData().m_lstPlayerWatchedMovie[(int)Movie.eMovies.ParamoniaScar2] = true;
		GlobalSettings.getSettingsData().m_lstPlayerWatchedMovie[(int)Movie.eMovies.ScrabaniaScar] = true;
		GlobalSettings.getSettingsData().m_lstPlayerWatchedMovie[(int)Movie.eMovies.ScrabaniaScar2] = true;
	}

	private void SaveSceneState()
	{
	
		// Does nothing in the front end. The three Abe counters are copied so
		// RestoreAbeHealthAndPickups can put them back in the next scene.
		if(!isInFrontEnd())
		{
			m_nAbeHealthAcrossScenes = m_Abe.m_nHealth;
			m_nAbeNumPickUpsAcrossScenes = m_Abe.NumPickUps;
			m_nAbeNumShrykullAcrossScenes = m_Abe.m_nShrykullCharges;
			
			bool bFoundScene = false;
			
			foreach( SceneSave sceneSave in m_lstChapterSceneStates)
			{
				// Names go through GetLevelNameWithoutReturn, so the return variant of a level
				// shares its SceneSave entry. The loop does not stop at the first match, so every
				// matching entry is refreshed.
				if( sceneSave.m_sceneName == GetLevelNameWithoutReturn( Application.loadedLevelName ) )
				{
					bFoundScene = true;
					// The old snapshot is replaced with a new empty one before SaveSceneSave fills
					// it.
					sceneSave.m_savedata = new SaveLoad.gameSnapshot(); // chapterSceneSave also contains a gameSnapshot, means delete the previous gameSnapshot
					SaveSceneSave(sceneSave);
				}
			}
			
			if(!bFoundScene)
			{
				// A first visit to a scene creates an entry named after that scene, saves it, and
				// then adds it to the list.
				SceneSave sceneSave = new SceneSave();
				sceneSave.SaveSceneName ();
				
				SaveSceneSave(sceneSave);
				m_lstChapterSceneStates.Add(sceneSave);
			}
		}
	}
	
	private void RestoreSceneState(bool bReset)
	{
		// Only the first entry whose name matches is used. With no match, nothing happens.
		foreach( SceneSave sceneSave in m_lstChapterSceneStates)
		{
			if( sceneSave.m_sceneName == GetLevelNameWithoutReturn( Application.loadedLevelName ) )
			{
				// bReset chooses between ResetScene and LoadSceneSave for the stored entry.
				if(bReset)
				{
					ResetScene(sceneSave);
				}
				else
				{
					LoadSceneSave(sceneSave);
				}
				return;
			}
		}
	}
	
	public void ClearSceneStateData()
	{
		// The old list is replaced rather than cleared, so references to it elsewhere still hold
		// the old entries.
		m_lstChapterSceneStates = new List<SceneSave>();
	}
	
	private void RestoreAbeHealthAndPickups()
	{
		// Writes back the values last stored by SaveSceneState, then refreshes the ammo counters
		// from them.
		m_Abe.m_nHealth = m_nAbeHealthAcrossScenes;
		m_Abe.NumPickUps =  m_nAbeNumPickUpsAcrossScenes;
		m_Abe.m_nShrykullCharges = m_nAbeNumShrykullAcrossScenes;
		m_Abe.InitialiseAmmoCounters();
	}
	
	public void StartNewChapter()
	{
		// Quick-save and chapter data are cleared before the new chapter's timer is chosen.
		m_saveload.ClearQuickSaveData();
		ClearChapterData();
			
		// Only MonsaicLines and RescueZulag1 award a trophy when they start.
		switch(m_eCurrentChapter)
		{
		case Chapters.RuptureFarms:
			break;

		case Chapters.StockyardEscape:
			break;

		case Chapters.MonsaicLines:
			AwardTrophy(Trophies.FreeRange);
			break;
			
		case Chapters.Paramonia:
			break;
		
		case Chapters.ParamonianTemple:
			break;

		case Chapters.ParamonianNests:
			break;

		case Chapters.Scrabania:
			break;

		case Chapters.ScrabanianTemple:
			break;

		case Chapters.ScrabanianNests:
			break;

		case Chapters.FreeFireZone:
			break;

		case Chapters.RescueZulag1:
			AwardTrophy(Trophies.EmployeeOfTheYear);
			break;
			
		case Chapters.RescueZulag2:
			break;

		case Chapters.RescueZulag3:
			break;

		case Chapters.RescueZulag4:
			break;

		case Chapters.TheBoardroom:
			break;
			
		case Chapters.Alf:
			break;
		}
		
		// Each chapter is paired with its own timer field and a flag marking that chapter as
		// started.
		switch(m_eCurrentChapter)
		{
		case Chapters.RuptureFarms:
			m_cCurrentChapterTimer = m_cChapterTimerRuptureFarms;
			m_bChapterRuptureFarmsStarted = true;
			break;

		case Chapters.StockyardEscape:
			m_cCurrentChapterTimer = m_cChapterTimerStockyardEscape;
			m_bChapterStockyardEscapeStarted = true;
			break;

		case Chapters.MonsaicLines:
			m_cCurrentChapterTimer = m_cChapterTimerMonsaicLines;
			m_bChapterMonsaicLinesStarted = true;
			break;
			
		case Chapters.Paramonia:
			m_cCurrentChapterTimer = m_cChapterTimerParamonia;
			m_bChapterParamoniaStarted = true;
			break;
		
		case Chapters.ParamonianTemple:
			m_cCurrentChapterTimer = m_cChapterTimerParamonianTemple;
			m_bChapterParamonianTempleStarted = true;
			break;

		case Chapters.ParamonianNests:
			m_cCurrentChapterTimer = m_cChapterTimerParamonianNests;
			m_bChapterParamonianNestsStarted = true;
			break;

		case Chapters.Scrabania:
			m_cCurrentChapterTimer = m_cChapterTimerScrabania;
			m_bChapterScrabaniaStarted = true;
			break;

		case Chapters.ScrabanianTemple:
			m_cCurrentChapterTimer = m_cChapterTimerScrabanianTemple;
			m_bChapterScrabanianTempleStarted = true;
			break;
			
		case Chapters.ScrabanianNests:
			m_cCurrentChapterTimer = m_cChapterTimerScrabanianNests;
			m_bChapterScrabanianNestsStarted = true;
			break;

		case Chapters.FreeFireZone:
			m_cCurrentChapterTimer = m_cChapterTimerFreeFireZone;
			m_bChapterFreeFireZoneStarted = true;
			break;

		case Chapters.RescueZulag1:
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag1;
			m_bChapterRescueZulag1Started = true;
			break;
			
		case Chapters.RescueZulag2:
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag2;
			m_bChapterRescueZulag2Started = true;
			break;

		case Chapters.RescueZulag3:
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag3;
			m_bChapterRescueZulag3Started = true;
			break;

		case Chapters.RescueZulag4:
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag4;
			m_bChapterRescueZulag4Started = true;
			break;

		case Chapters.TheBoardroom:
			m_cCurrentChapterTimer = m_cChapterTimerTheBoardroom;
			m_bChapterTheBoardroomStarted = true;
			break;
		
		case Chapters.Alf:
			m_cCurrentChapterTimer = m_CChapterTimerAlfEscape;
			m_bChapterAlfEscapeStarted = true;
			break;
		}
		
		// Start is called with true here, while ContinueChapter calls Start with no argument.
		m_cCurrentChapterTimer.Start(true);
	}
	
	public void ContinueChapter()
	{
		// The saved AppObjectState holds one stored timer for each chapter.
		AppObjectState savedstate = ObjectState as AppObjectState;
		
		switch(m_eCurrentChapter)
		{
		case Chapters.RuptureFarms:
			// The timer is passed by ref, so RestoreTimerState can replace the field itself before
			// it becomes the current timer.
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerRuptureFarms, ref m_cChapterTimerRuptureFarms);
			m_cCurrentChapterTimer = m_cChapterTimerRuptureFarms;
			break;
			
		case Chapters.StockyardEscape:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerStockyardEscape, ref m_cChapterTimerStockyardEscape);
			m_cCurrentChapterTimer = m_cChapterTimerStockyardEscape;
			break;
			
		case Chapters.MonsaicLines:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerMonsaicLines, ref m_cChapterTimerMonsaicLines);
			m_cCurrentChapterTimer = m_cChapterTimerMonsaicLines;
			break;

		case Chapters.Paramonia:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerParamonia, ref m_cChapterTimerParamonia);
			m_cCurrentChapterTimer = m_cChapterTimerParamonia;
			break;
		
		case Chapters.ParamonianTemple:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerParamonianTemple, ref m_cChapterTimerParamonianTemple);
			m_cCurrentChapterTimer = m_cChapterTimerParamonianTemple;
			break;
	
		case Chapters.ParamonianNests:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerParamonianNests, ref m_cChapterTimerParamonianNests);
			m_cCurrentChapterTimer = m_cChapterTimerParamonianNests;
			break;
			
		case Chapters.Scrabania:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerScrabania, ref m_cChapterTimerScrabania);
			m_cCurrentChapterTimer = m_cChapterTimerScrabania;
			break;

		case Chapters.ScrabanianTemple:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerScrabanianTemple, ref m_cChapterTimerScrabanianTemple);
			m_cCurrentChapterTimer = m_cChapterTimerScrabanianTemple;
			break;
			
		case Chapters.ScrabanianNests:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerScrabanianNests, ref m_cChapterTimerScrabanianNests);
			m_cCurrentChapterTimer = m_cChapterTimerScrabanianNests;
			break;

		case Chapters.FreeFireZone:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerFreeFireZone, ref m_cChapterTimerFreeFireZone);
			m_cCurrentChapterTimer = m_cChapterTimerFreeFireZone;
			break;

		case Chapters.RescueZulag1:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerRescueZulag1, ref m_cChapterTimerRescueZulag1);
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag1;
			break;
			
		case Chapters.RescueZulag2:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerRescueZulag2, ref m_cChapterTimerRescueZulag2);
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag2;
			break;
	
		case Chapters.RescueZulag3:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerRescueZulag3, ref m_cChapterTimerRescueZulag3);
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag3;
			break;

		case Chapters.RescueZulag4:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerRescueZulag4, ref m_cChapterTimerRescueZulag4);
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag4;
			break;
			
		case Chapters.TheBoardroom:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerTheBoardroom, ref m_cChapterTimerTheBoardroom);
			m_cCurrentChapterTimer = m_cChapterTimerTheBoardroom;
			break;
			
		case Chapters.Alf:
			Savable.RestoreTimerState(savedstate.m_cSavedChapterTimerAlfEscape, ref m_CChapterTimerAlfEscape);
			m_cCurrentChapterTimer = m_CChapterTimerAlfEscape;
			break;
		}
		
		if (m_cCurrentChapterTimer != null)
		{
			m_cCurrentChapterTimer.m_bEnabled = false; // When game is pause, it will call Start(). We can't call Start() now, because Stop() would be called. 
			m_cCurrentChapterTimer.Start();
		}
	}
	
	public void ExitChapter()
	{
		// Close down the loaded chapter timer
		if (m_cCurrentChapterTimer != null)
		{
			// The timer is stopped and the reference cleared, so later Paused enter and exit
			// actions skip timer handling until a chapter is started or continued.
			m_cCurrentChapterTimer.Stop();
			m_cCurrentChapterTimer = null;
		}
	}
}
