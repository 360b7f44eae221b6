/*
 * Loads and sets up levels, pauses and resumes gameplay, draws the loading, notification and
 * letterbox overlays, and tracks Mudokon rescues, kills and several trophy flags. OnLevelWasLoaded
 * frees assets, and from the intermediate "Loading" scene it starts the async load of
 * m_strLevelToLoad; otherwise it caches the level's settings, camera and Abe through
 * InitLevelComponents. InitLevel uses those cached m_AbeCam and m_Abe references to switch
 * cameras, start or continue chapters and place Abe at the matching entry point, unless a pending
 * quick load or continue takes over. PauseGamePlay records every object it pauses in two lists,
 * and UnPauseGamePlay restores exactly those lists, so the two calls are meant to be paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class App : ScriptedObject
{
	/// <summary>
	/// Marks the trophy failed when Abe is in any of the ten first-visit Zulag1 levels; the flag is
	/// only ever set here, never cleared.
	/// </summary>
	public void UpdateEscapeFartistTrophy()
	{
		if (!m_bReturnToZulag && (curLevel == LevelList.ScriptedEventLevels.Zulag1_p1 || curLevel == LevelList.ScriptedEventLevels.Zulag1_p2_1 || curLevel == LevelList.ScriptedEventLevels.Zulag1_p2_2 || curLevel == LevelList.ScriptedEventLevels.Zulag1_p3 || curLevel == LevelList.ScriptedEventLevels.Zulag1_p1_s1 || curLevel == LevelList.ScriptedEventLevels.Zulag1_p1_s2 || curLevel == LevelList.ScriptedEventLevels.Zulag1_p1_s3 || curLevel == LevelList.ScriptedEventLevels.Zulag1_p1_s4 || curLevel == LevelList.ScriptedEventLevels.Zulag1_p2_1_s || curLevel == LevelList.ScriptedEventLevels.Zulag1_p3_s))
		{
			FailedEscapeFartistTrophy();
		}
	}

	/// <summary>
	/// Either completed temple is enough to award the trophy.
	/// </summary>
	public void CheckSpiritsUnrestTrophy()
	{
		if (m_bParaTempleComplete || m_bScrabTempleComplete)
		{
			AwardTrophy(Trophies.SpiritsUnrest);
		}
	}

	private void FailedStillLifeTrophy()
	{
		m_bStillLifeTrophyFailed = true;
	}

	private void FailedEscapeFartistTrophy()
	{
		m_bEscapeFartistTrophyFailed = true;
	}

	/// <summary>
	/// m_bNewGame is set before the switch so the first plain-teleport entry in InitLevel clears it
	/// instead of requesting a checkpoint save.
	/// </summary>
	public void StartNewGame()
	{
		m_bNewGame = true;
		NewGameResetSave(true);
		SwitchLevel(LevelList.ScriptedEventLevels.Zulag1_p1, EntryPoint.IdName.A, true, false);
	}

	private void InitLevelComponents()
	{
		// If no LevelSettings exists, nothing else is looked up and the other cached references
		// keep their previous values.
		m_LevelSettings = UnityEngine.Object.FindObjectOfType(typeof(LevelSettings)) as LevelSettings;
		if (!(m_LevelSettings == null))
		{
			m_MusicSystem = m_LevelSettings.GetComponent<MusicSystem>();
			m_StreamManager = (UnityEngine.Object.FindObjectOfType(typeof(StreamManager)) as StreamManager);
			// Camera and Abe are only searched for when null, so existing references carry over;
			// OnLevelWasLoaded nulls them on entering the front end so they are found again
			// afterwards.
			if (m_AbeCam == null)
			{
				m_AbeCam = (UnityEngine.Object.FindObjectOfType(typeof(DynamicCamera)) as DynamicCamera);
			}
			if (m_Abe == null)
			{
				m_Abe = (UnityEngine.Object.FindObjectOfType(typeof(Abe)) as Abe);
			}
		}
	}

	/// <summary>
	/// With m_bReturnToZulag set, levels that have a return variant are swapped for it (Zulag1_p2_2
	/// becomes Zulag1_p2_2_Return); every other level, and every level when the flag is clear,
	/// passes through unchanged.
	/// </summary>
	private LevelList.ScriptedEventLevels GetRealLevel(LevelList.ScriptedEventLevels level)
	{
		if (!m_bReturnToZulag)
		{
			return level;
		}
		switch (level)
		{
		case LevelList.ScriptedEventLevels.Zulag1_p1:
			return LevelList.ScriptedEventLevels.Zulag1_p1_Return;
		case LevelList.ScriptedEventLevels.Zulag1_p2_1:
			return LevelList.ScriptedEventLevels.Zulag1_p2_1_Return;
		case LevelList.ScriptedEventLevels.Zulag1_p2_2:
			return LevelList.ScriptedEventLevels.Zulag1_p2_2_Return;
		case LevelList.ScriptedEventLevels.Zulag1_p3:
			return LevelList.ScriptedEventLevels.Zulag1_p3_Return;
		case LevelList.ScriptedEventLevels.FreeFireZone:
			return LevelList.ScriptedEventLevels.FreeFireZone_Return;
		case LevelList.ScriptedEventLevels.Train_1_2:
			return LevelList.ScriptedEventLevels.Train_1_2_Return;
		default:
			return level;
		}
	}

	private void InitLevel(LevelList.ScriptedEventLevels eLevel, EntryPoint.IdName entryPointId)
	{
		InputManager.IgnorePlayerInput = false;
		RecordLevelHasBeenLoaded(eLevel);
		CheckNoPlaceLikeHomeTrophy();
		SetQuickLoadWarning();
		// In the front end only the four calls above run; everything below needs m_AbeCam and
		// m_Abe to be set.
		if (!isInFrontEnd())
		{
			// Every camera in the scene is disabled so that only Abe's camera is left rendering.
			Camera[] cCameras = UnityEngine.Object.FindObjectsOfType(typeof(Camera)) as Camera[];
			foreach (Camera cCamera in cCameras)
			{
				cCamera.enabled = false;
			}
			m_AbeCam.cCamera.enabled = true;
			// The chapter check reads the curLevel and newLevel fields, not the eLevel argument.
			if (IsTransitioningToNewChapter(curLevel, newLevel))
			{
				m_eCurrentChapter = LevelList.GetLevelChapter(newLevel);
				if (m_bContinuingGame)
				{
					// m_bContinuingGame is one-shot: it is cleared after the continue so later
					// chapter changes start fresh chapters.
					ContinueChapter();
					m_bContinuingGame = false;
				}
				else
				{
					StartNewChapter();
				}
			}
			SetPlayer(m_Abe, true);
			// The boards are found again on every load because the previous array belongs to the
			// old scene; UpdateStatusScreens walks this array.
			m_statusBoards = null;
			m_statusBoards = UnityEngine.Object.FindObjectsOfType<StatusBoard>();
			EntryPoint entryPoint = null;
			if (entryPointId != EntryPoint.IdName.Invalid)
			{
				EntryPoint[] cEntryPoints = UnityEngine.Object.FindObjectsOfType(typeof(EntryPoint)) as EntryPoint[];
				// The loop does not break, so if several entry points share the Id the last one in
				// the array is used.
				for (int j = 0; j < cEntryPoints.Length; j++)
				{
					if (cEntryPoints[j].Id == entryPointId)
					{
						entryPoint = cEntryPoints[j];
					}
				}
			}
			// A pending quick load or continue wins: the action is cleared and the method returns
			// early, skipping scene restore, Abe placement, health restore, camera reset,
			// LevelLoaded events and music state.
			if (m_eActionAfterSaveSystemLoadedLevel != ActionsAfterSaveSystemLoadedLevel.None)
			{
				switch (m_eActionAfterSaveSystemLoadedLevel)
				{
				case ActionsAfterSaveSystemLoadedLevel.QuickLoad:
					LoadQuickSave();
					break;
				case ActionsAfterSaveSystemLoadedLevel.Continue:
					m_saveload.ContinueGame();
					break;
				}
				m_eActionAfterSaveSystemLoadedLevel = ActionsAfterSaveSystemLoadedLevel.None;
				return;
			}
			// Scene state is restored only when a matching entry point was found; the entry point
			// decides whether the level is reset.
			if (entryPoint != null)
			{
				RestoreSceneState(entryPoint.m_bResetLevelOnEntry);
			}
			if (entryPoint != null)
			{
				// Entry types are tried in order Door, SidewaysDoor, Portal, CargoElevator, then
				// plain teleport; only the teleport branch touches the new-game and checkpoint
				// flags.
				entryPoint.EntryPointEnter();
				Door cDoor = entryPoint.gameObject.GetComponent<Door>();
				if (cDoor != null)
				{
					m_Abe.FromDoorSetState(cDoor, true, true);
				}
				else
				{
					SidewaysDoor cSidewaysDoor = entryPoint.gameObject.GetComponent<SidewaysDoor>();
					if (cSidewaysDoor != null)
					{
						m_Abe.FromSidewaysDoorSetState(cSidewaysDoor, entryPointId, immediate: false);
					}
					else
					{
						Portal cPortal = entryPoint.gameObject.GetComponent<Portal>();
						if (cPortal != null)
						{
							// Abe is hidden with his animator paused before the portal's exit is
							// started.
							m_Abe.portalEnterPosition = Vector3.zero;
							m_Abe.hidden = true;
							m_Abe.PauseAnimator = true;
							cPortal.ExitPortal();
						}
						else
						{
							CargoElevator cCargoElevator = entryPoint.gameObject.GetComponent<CargoElevator>();
							if (cCargoElevator != null)
							{
								cCargoElevator.StartMoveIn();
							}
							else
							{
								m_Abe.Teleport(entryPoint.transform, true, true, true);
								if (entryPoint.m_bGroundOnEntry)
								{
									m_Abe.GroundAfterEntryPoint();
								}
								// The first teleport entry after StartNewGame only consumes
								// m_bNewGame; any later one asks for a checkpoint save once
								// loading finishes.
								if (!m_bNewGame)
								{
									m_bSaveCheckPointInFinaliseLoad = true;
								}
								else
								{
									m_bNewGame = false;
								}
							}
						}
					}
				}
			}
			RestoreAbeHealthAndPickups();
			// The camera is snapped to Abe after placement so it starts at his new position rather
			// than where it was before.
			m_AbeCam.Reset(m_Abe.transform.position);
			ScriptedEvent[] cScriptedEvents = UnityEngine.Object.FindObjectsOfType<ScriptedEvent>();
			foreach (ScriptedEvent cScriptedEvent in cScriptedEvents)
			{
				cScriptedEvent.Input(ScriptedEvent.ScriptedEventMethod.LevelLoaded, (ScriptedEvent.ScriptedEventMask)0);
			}
			m_saveload.ClearCheckpoint();
			// Music state is chosen by substring of the scene name; in a hub the intensity is
			// trials succeeded times 20, so 3 successes give 60.
			if (Application.loadedLevelName.Contains("Hub"))
			{
				int nTrialSuccess = m_nTrialSuccess;
				musicsystem.SetHubState(on: true, (float)nTrialSuccess * 20f);
			}
			else
			{
				musicsystem.SetHubState(on: false, 0f);
				if (Application.loadedLevelName.Contains("Nest_Chase"))
				{
					musicsystem.SetNestChaseState(on: true);
				}
				else
				{
					musicsystem.SetNestChaseState(on: false);
				}
			}
		}
	}

	/// <summary>
	/// Unloading and collecting twice in a row also frees assets that were only released by the
	/// first collection.
	/// </summary>
	private void OnLevelWasLoaded(int nLevelID)
	{
		Resources.UnloadUnusedAssets();
		MyGarbageCollect();
		Resources.UnloadUnusedAssets();
		MyGarbageCollect();
		if (Application.loadedLevelName == "Loading")
		{
			// The pending level name is consumed and cleared whether or not a load was started.
			if (m_strLevelToLoad != string.Empty)
			{
				Debug.Log("OnLevelWasLoaded: Loading " + m_strLevelToLoad);
				Application.LoadLevelAsync(m_strLevelToLoad);
			}
			else
			{
				Debug.Log("VitaLevelLoad: No Level To Load");
			}
			m_strLevelToLoad = string.Empty;
		}
		else
		{
			m_OnLevelWasLoaded = true;
			if (!isInFrontEnd())
			{
				InitLevelComponents();
			}
			else
			{
				m_MusicSystem = null;
				m_AbeCam = null;
				m_Abe = null;
				m_LevelSettings = null;
				m_StreamManager = null;
			}
			m_bQuickSaveEnabled = true;
			m_bQuickSaveEnabledBoardroom = true;
			AkSoundEngine.PostEvent("stop_load_screen", null);
			// Audio stays paused for a five-frame countdown after the load screen sound is
			// stopped.
			m_pauseAudioFrameCount = 5;
			HideLoadingNotification();
		}
	}

	private void CloseLevel()
	{
	}

	/// <summary>
	/// Does nothing while Abe is dead; with no Abe the toggle still works.
	/// </summary>
	private void togglePauseGame(ConfirmationPanel.ConfirmationType eConfirmationMessage = ConfirmationPanel.ConfirmationType.Invalid)
	{
		if (!(abe != null) || !abe.Dead)
		{
			if (mState.mState == eState.Playing)
			{
				MyGarbageCollect();
				// An existing gameplay pause would make PauseGamePlay below return early, so it is
				// lifted first and its type kept in m_eAutoPauseType.
				if (IsGameplayPaused())
				{
					m_eAutoPauseType = m_ePauseType;
					UnPauseGamePlay();
				}
				m_wantPauseMenu = true;
				m_ConfirmationMessage = eConfirmationMessage;
				Time.timeScale = m_fPausedTimeScale;
				mState = new State(eState.Paused, reentrant: false);
				AkSoundEngine.PostEvent("play_pause_game", base.gameObject);
				PauseGamePlay(PauseType.Player);
			}
			else if (mState.mState == eState.Paused)
			{
				// From the pause menu the game is not resumed directly; the menu animates back and
				// the resume happens from there.
				m_pauseMenuManager.AnimateMenuBackToGame();
			}
		}
	}

	public void unPauseGame()
	{
		m_wantPauseMenu = false;
		Time.timeScale = 1f;
		mState = new State(eState.Playing, reentrant: false);
		m_pauseMenuManager = null;
		if (m_pauseMenu != null)
		{
			UnityEngine.Object.Destroy(m_pauseMenu);
			m_pauseMenu = null;
		}
		UnPauseGamePlay();
		AutoPause();
		MyGarbageCollect();
	}

	public void E3CheckForResetToFrontEnd()
	{
	}

	/// <summary>
	/// Waits until the end of the frame, then quits with default arguments, so no fade transition
	/// is requested on this path.
	/// </summary>
	private IEnumerator DelayedQuitGame()
	{
		yield return new WaitForEndOfFrame();
		QuitGameToFrontEnd();
	}

	public void QuitGameToFrontEnd(bool bTransition = false, bool bDelay = false)
	{
		if (bDelay)
		{
			StartCoroutine(DelayedQuitGame());
		}
		else
		{
			m_cDeviceVibration.StopAllVibrationEvents();
			m_bClearCameraState = true;
			// Unity objects convert to false once destroyed or null, so this only runs while a
			// live pause menu exists.
			if (m_pauseMenu)
			{
				Time.timeScale = 1f;
				m_pauseMenuManager = null;
				UnityEngine.Object.Destroy(m_pauseMenu);
				m_pauseMenu = null;
				UnPauseGamePlay();
				AutoPause();
			}
			ExitChapter();
			ScriptedEvent.ClearEvents();
			SwitchLevel(LevelList.ScriptedEventLevels.Front_End, EntryPoint.IdName.Invalid, false, false);
			if (bTransition)
			{
				TransitionFade();
			}
			QueueState(new State(eState.FrontEnd, reentrant: false));
			MyGarbageCollect();
		}
	}

	public bool IsGameplayPaused()
	{
		return m_ePauseType != PauseType.None;
	}

	/// <summary>
	/// Walks the ancestors, not the transform itself, looking for one named "_Directories".
	/// </summary>
	private bool IsTransformInDirectoryHierarchy(Transform cTransform)
	{
		for (Transform parent = cTransform.parent; parent != null; parent = parent.parent)
		{
			if (parent.name == "_Directories")
			{
				return true;
			}
		}
		return false;
	}

	public void PauseGamePlay(PauseType type, bool force = false)
	{
		// The first pause type wins; a second pause is ignored unless forced.
		if (m_ePauseType != PauseType.None && !force)
		{
			return;
		}
		m_ePauseType = type;
		// A Directory pause leaves time running at normal speed.
		if (type != PauseType.Directory)
		{
			Time.timeScale = m_fPausedTimeScale;
		}
		// The restore lists are rebuilt on every call that gets past the guard above.
		m_lstPausedSciptedObjectsToRestore = new List<ScriptedObject>();
		for (int i = 0; i < ScriptedObject.ScriptedObjects.Count; i++)
		{
			// A Transition pause keeps the camera moving; a Directory pause keeps the directory
			// hierarchy, story stones and App itself running.
			if (type == PauseType.Transition && ScriptedObject.ScriptedObjects[i] is DynamicCamera)
			{
				continue;
			}
			if (type == PauseType.Directory && (IsTransformInDirectoryHierarchy(ScriptedObject.ScriptedObjects[i].transform) || ScriptedObject.ScriptedObjects[i] is DirectoryStoryStone || ScriptedObject.ScriptedObjects[i] is App))
			{
				continue;
			}
			// Only live, enabled objects are paused and recorded, so unpausing only touches what
			// this call stopped.
			if (ScriptedObject.ScriptedObjects[i] && ScriptedObject.ScriptedObjects[i].enabled)
			{
				ScriptedObject.ScriptedObjects[i].PauseObject();
				m_lstPausedSciptedObjectsToRestore.Add(ScriptedObject.ScriptedObjects[i]);
			}
		}
		m_lstBezierSplineGOControllersToRestore = new List<BezierSplineGOController>();
		// Spline controllers are not ScriptedObjects, so they are stopped by disabling them
		// instead.
		BezierSplineGOController[] cBezierSplineGOControllers = UnityEngine.Object.FindObjectsOfType<BezierSplineGOController>();
		foreach (BezierSplineGOController bezierSplineGOController in cBezierSplineGOControllers)
		{
			if (bezierSplineGOController && bezierSplineGOController.enabled)
			{
				bezierSplineGOController.enabled = false;
				m_lstBezierSplineGOControllersToRestore.Add(bezierSplineGOController);
			}
		}
	}

	/// <summary>
	/// Clears the lists without calling UnPauseObject or re-enabling controllers, so anything
	/// paused stays paused.
	/// </summary>
	public void ResetPause()
	{
		Time.timeScale = 1f;
		m_lstPausedSciptedObjectsToRestore.Clear();
		m_lstBezierSplineGOControllersToRestore.Clear();
		m_ePauseType = PauseType.None;
	}

	public void UnPauseGamePlay(bool bClearAutoPause = false)
	{
		Time.timeScale = 1f;
		for (int i = 0; i < m_lstPausedSciptedObjectsToRestore.Count; i++)
		{
			// Entries destroyed while paused are skipped.
			if (m_lstPausedSciptedObjectsToRestore[i] != null)
			{
				m_lstPausedSciptedObjectsToRestore[i].UnPauseObject();
			}
		}
		for (int j = 0; j < m_lstBezierSplineGOControllersToRestore.Count; j++)
		{
			if (m_lstBezierSplineGOControllersToRestore[j] != null)
			{
				m_lstBezierSplineGOControllersToRestore[j].enabled = true;
			}
		}
		m_lstPausedSciptedObjectsToRestore.Clear();
		m_lstBezierSplineGOControllersToRestore.Clear();
		m_ePauseType = PauseType.None;
		// The auto-pause type survives a normal unpause and is only reset when asked.
		if (bClearAutoPause)
		{
			m_eAutoPauseType = PauseType.None;
		}
	}

	private void OnDisable()
	{
	}

	/// <summary>
	/// Only repaint events draw; overlays are drawn in order loading screen, pulse, loading text,
	/// movie, notifications, letterbox, so later ones cover earlier ones.
	/// </summary>
	private void OnGUI()
	{
		useGUILayout = false;
		if (Event.current.type != EventType.Repaint)
		{
			return;
		}
		if (cLoadingScreen.shouldDraw())
		{
			cLoadingScreen.Draw();
		}
		LoadingAnimGUI();
		if (cLoadingText.shouldDraw())
		{
			cLoadingText.Draw();
		}
		if (cMovie.isPlaying())
		{
			cMovie.Draw();
		}
		if (m_saveActiveNotificationTexture != null && m_saveActiveNotificationTime > Time.realtimeSinceStartup)
		{
			Color cFadeColor = GUI.color;
			Color cPrevColor = cFadeColor;
			// Alpha is remaining time over the timeout, so with a 2 s timeout and 0.5 s left it is
			// 0.25.
			cFadeColor.a = (m_saveActiveNotificationTime - Time.realtimeSinceStartup) / m_saveActiveNotificationTimeout;
			GUI.color = cFadeColor;
			// The notification sits in the bottom-right corner with a 20-pixel margin.
			GUI.DrawTexture(new Rect((float)InputManager.mScreenResolution.x - (GetNotificationWidth() + 20f), (float)InputManager.mScreenResolution.y - (GetNotificationHeight() + 20f), GetNotificationWidth(), GetNotificationHeight()), m_saveActiveNotificationTexture, ScaleMode.ScaleToFit, alphaBlend: true);
			GUI.color = cPrevColor;
		}
		if (m_actionBlockedNotificationTexture != null && m_actionBlockedNotificationTime > Time.realtimeSinceStartup)
		{
			Color cFadeColor = GUI.color;
			Color cPrevColor = cFadeColor;
			cFadeColor.a = (m_actionBlockedNotificationTime - Time.realtimeSinceStartup) / m_actionBlockedNotificationTimeout;
			GUI.color = cFadeColor;
			GUI.DrawTexture(new Rect((float)InputManager.mScreenResolution.x - (GetNotificationWidth() + 20f), (float)InputManager.mScreenResolution.y - (GetNotificationHeight() + 20f), GetNotificationWidth(), GetNotificationHeight()), m_actionBlockedNotificationTexture, ScaleMode.ScaleToFit, alphaBlend: true);
			GUI.color = cPrevColor;
		}
		if ((isInFrontEnd() && !cMovie.isPlaying()) || mState.mState == eState.Paused || (mState.mState == eState.Close && LevelTransition == eLevelTransition.Fade) || mState.mState == eState.LoadingFadeOut)
		{
			// Pillarbox bars only on screens wider than 16:9: at 2560x1080 the picture is
			// 1080*16/9 = 1920 wide, leaving two 320-pixel bars; taller screens get none.
			float fTargetAspect = 16f / 9f;
			float fScreenWidth = Screen.width;
			float fScreenAspect = fScreenWidth / Screen.height;
			if (fScreenAspect > fTargetAspect)
			{
				float fPictureWidth = Screen.height * fTargetAspect;
				float fBarWidth = (fScreenWidth - fPictureWidth) * 0.5f;
				Rect leftBarRect = new Rect(0f, 0f, fBarWidth, Screen.height);
				Rect rightBarRect = new Rect(Screen.width - fBarWidth, 0f, fBarWidth, Screen.height);
				Color cPrevColor = GUI.color;
				GUI.color = Color.black;
				GUI.DrawTexture(leftBarRect, m_letterboxRectTexture, ScaleMode.StretchToFill, alphaBlend: false);
				GUI.DrawTexture(rightBarRect, m_letterboxRectTexture, ScaleMode.StretchToFill, alphaBlend: false);
				GUI.color = cPrevColor;
			}
		}
	}

	public void LoadingAnimGUI()
	{
		if (!(m_loadingNotificationTexture == null) && m_loadingNotificationEnabled && !m_bLoadFrontEndAtLeaderBoard)
		{
			Color cPulseColor = GUI.color;
			Color cPrevColor = cPulseColor;
			// The phase wraps into 0..1 and is folded into a triangle wave, so alpha swings
			// between 0.25 and 1; a phase of 0.25 gives |0.5-1| = 0.5 and alpha 0.625.
			float fPhase = (Time.realtimeSinceStartup - m_loadingNotificationAnimStart) / m_loadingNotificationAnimTime;
			if (fPhase > 1f)
			{
				fPhase -= Mathf.Floor(fPhase);
			}
			fPhase = Mathf.Abs(fPhase * 2f - 1f);
			cPulseColor.a = 0.25f + 0.75f * fPhase;
			GUI.color = cPulseColor;
			GUI.DrawTexture(new Rect((float)InputManager.mScreenResolution.x - (GetNotificationWidth() + (float)m_loadingNotificationOffsetX), (float)InputManager.mScreenResolution.y - (GetNotificationHeight() + (float)m_loadingNotificationOffsetY), GetNotificationWidth(), GetNotificationHeight()), m_loadingNotificationTexture, ScaleMode.ScaleToFit, alphaBlend: true);
			GUI.color = cPrevColor;
		}
	}

	/// <summary>
	/// IDs are 1-based and must be at least 1; only the upper bound is checked.
	/// </summary>
	public void rescueMudokon(int ID)
	{
		// The global state becomes Rescued even if it was Killed, while the per-level state only
		// moves from Present.
		if (ID <= m_lstGlobalMudokonStates.Length)
		{
			if (m_lstGlobalMudokonStates[ID - 1] != MudokonState.Rescued)
			{
				m_lstGlobalMudokonStates[ID - 1] = MudokonState.Rescued;
			}
			// Screens, trophies and percentage only update on a Present-to-Rescued change, so
			// rescuing the same Mudokon twice does nothing more.
			if (m_lstMudokonStates[ID - 1] == MudokonState.Present)
			{
				m_lstMudokonStates[ID - 1] = MudokonState.Rescued;
				UpdateStatusScreens();
				CheckMudokonRescueTrophies();
				UpdatePercentageAndRescueStatus();
			}
		}
	}

	private void UpdatePercentageAndRescueStatus()
	{
		// Percentage of all slots rescued, floored: with 200 slots and 50 rescued, 100/200*50 =
		// 25.
		m_nMudsRescuedPercentage = Mathf.FloorToInt(100f / (float)m_lstGlobalMudokonStates.Length * (float)GlobalMudokonsRescued);
		m_eRescueStatus = MudokonList.GetRescueStatusForPercentage(m_nMudsRescuedPercentage);
	}

	/// <summary>
	/// Same 1-based ID rule as rescueMudokon. Unlike a rescue, a kill never overwrites a global
	/// Rescued state; it is only written when the slot is still Present.
	/// </summary>
	public void killMudokon(int ID, bool bCountsTowardsMudokonsKilledForAchievement = true)
	{
		if (ID > m_lstGlobalMudokonStates.Length)
		{
			return;
		}
		if (m_lstGlobalMudokonStates[ID - 1] == MudokonState.Present)
		{
			m_lstGlobalMudokonStates[ID - 1] = MudokonState.Killed;
		}
		if (m_lstMudokonStates[ID - 1] == MudokonState.Present)
		{
			m_lstMudokonStates[ID - 1] = MudokonState.Killed;
			if (bCountsTowardsMudokonsKilledForAchievement)
			{
				// The kill counter rises only on a Present-to-Killed change of the per-level
				// state, and only when the caller allows it.
				m_nMudokonsKilledForActOfOddTrophy++;
			}
			UpdateStatusScreens();
			CheckMudokonDeathTrophies();
		}
	}

	private void UpdateStatusScreens()
	{
		// Relies on m_statusBoards having been filled by InitLevel for the current level.
		for (int i = 0; i < m_statusBoards.Length; i++)
		{
			m_statusBoards[i].updateText();
		}
	}

	public void ParaTempleComplete()
	{
		m_bParaTempleComplete = true;
		m_Abe.ChangeScarTexture(null, bSetShadowLuminance: true);
		// Only the first completed temple is recorded; completing the other later leaves it
		// unchanged.
		if (m_eScarObtainedFirst == ScarObtainedFirst.None)
		{
			m_eScarObtainedFirst = ScarObtainedFirst.Paramonia;
		}
	}

	public void ScrabTempleComplete()
	{
		m_bScrabTempleComplete = true;
		m_Abe.ChangeScarTexture(null, bSetShadowLuminance: true);
		if (m_eScarObtainedFirst == ScarObtainedFirst.None)
		{
			m_eScarObtainedFirst = ScarObtainedFirst.Scrabania;
		}
	}

	public void SetZulagReturnFlag()
	{
		m_bReturnToZulag = true;
		// Every call adds three more Shrykull charges.
		m_Abe.AddShrykullCharges(3);
	}

	public void toggleZulagReturn()
	{
		m_bReturnToZulag = !m_bReturnToZulag;
	}

	public void SetAlfDLCReturnFlag()
	{
		m_bAlfDLCReturn = true;
		m_saveload.ClearQuickSaveData();
	}

	public void toggleGameMode()
	{
		if (m_gameMode == GameMode.Mode.ClassicOnly)
		{
			m_gameMode = GameMode.Mode.NnTOnly;
		}
		else
		{
			m_gameMode = GameMode.Mode.ClassicOnly;
		}
	}

	public void TriggerEndOfGame()
	{
		// The end-of-game sequence runs at most once while m_endOfGame stays set.
		if (!m_endOfGame)
		{
			m_endOfGame = true;
			CompletedChapter();
			PlayMovie(Movie.eMovies.WhatADrag, false, false);
		}
	}

	private IEnumerator DelayEditorCheckpoint()
	{
		// The checkpoint is saved one frame-end later, at Abe's position at that moment.
		yield return new WaitForEndOfFrame();
		m_bInitialEditorCheckpoint = true;
		SaveCheckpoint(m_Abe.Position);
	}

	public void SwapControllingPlayer(bool bPlayer1)
	{
		m_bPlayer1Controlling = bPlayer1;
	}

	private void SaveCheckpointAfterLoad()
	{
		// The checkpoint is placed where a downward ray from Abe's centre hits the floor layer; if
		// nothing is hit, no checkpoint is saved.
		if (Physics.Raycast(m_Abe.CentrePoint, Vector3.down, out var hitInfo, float.PositiveInfinity, PhysicsMasks.FloorLayerMask))
		{
			SaveCheckpoint(hitInfo.point);
		}
	}

	private void AlfDLCCompleted()
	{
		mState = new State(eState.FadeOut, reentrant: false);
		m_bAlfDLCCompleted = true;
	}
}
