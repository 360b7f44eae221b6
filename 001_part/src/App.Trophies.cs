/*
 * Runs the per-frame game loop, queues save and load requests, and awards trophies. Update handles
 * input, debug keys, audio pause countdowns and quick save/load, and only raises pending flags for
 * saves and loads. LateUpdate then carries out at most one queued scene, checkpoint or quick
 * save/load per frame, in a fixed priority order. The trophy checks all pass through AwardTrophy,
 * which records each trophy once in m_abTrophiesAchieved and forwards platform achievements.
 * Respawning runs ProcessRespawn, then DoRespawn, then LoadCheckpoint, and LateUpdate's checkpoint
 * load finishes with FinishRespawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class App : ScriptedObject
{
    /// <summary>
    /// Called from Update every frame, so effect and light toggles follow changes to GlobalSettings
    /// without any separate apply step.
    /// </summary>
    public void UpdatePostProcessFX()
    {
        //Environment PostFX
        Camera cam = Camera.main;
        if (cam != null)
        {
            GlobalSettings.Data cGraphics = GlobalSettings.getSettingsData();

            bool bLensDirt = cGraphics.m_bLensDirt;
            bool bGlows = cGraphics.m_bGlows;

            // For this one level name, lens dirt and glows stay off whatever the graphics settings
            // say; every other effect still follows the settings.
            if( string.Equals(GetCurrentLevelName(), "Zulag1_p1_s1") == true )
            {
                bLensDirt = false;
                bGlows = false;
            }

            UpdateEffect<Glow11>			( cam, bGlows); 				
            UpdateEffect<LensDirtiness>     ( cam, bLensDirt ); 
            UpdateEffect<Vignetting>	    ( cam, cGraphics.m_bVignetting );					
            UpdateEffect<Bloom>				( cam, cGraphics.m_bBlooms );
            UpdateEffect<FogAsPostEffect>   ( cam, cGraphics.m_bFog );

            //AA
            UpdateEffect<FXAAGamma>         ( cam, cGraphics.m_bGraphicsFXAAGamma );
        }

        // The optional lights are toggled even when there is no main camera, because this loop
        // sits outside the camera check.
        bool bLightsEnabled = GlobalSettings.getSettingsData().m_bGraphicsLights;
        for( int i = 0; i < m_optionalLights.Count; i++ )
        {
            m_optionalLights[i].SetActive( bLightsEnabled );
        }
    }


    public void Update ()
    {   
        // The countdown below keeps audio paused for a number of frames and then resumes it. For
        // example, a count of 3 posts Pause_all on the first two frames (count 2, then 1) and
        // Unpause_all on the third (count 0), unless a movie is playing.
        UpdatePostProcessFX();

        if (m_pauseAudioFrameCount > 0)
        {
            m_pauseAudioFrameCount--;
            if ( m_pauseAudioFrameCount <= 0 )
            {
				if(!IsMoviePlaying())
				{
					AkSoundEngine.PostEvent("Unpause_all", null);
				}
            }
            else
            {
                AkSoundEngine.PostEvent("Pause_all", null);
            }
        }

        // Restores a pause that UnPauseForSaveLoadSystem lifted during a save or load in an
        // earlier LateUpdate.
        AutoPause();

        //Reactivat player motion
        if (m_bReactivateMotion)
        {
            m_bReactivateMotion = false;
            m_bMotionUpdate = true;
        }

        if (m_bSerializeSettings)
        {
            m_bSerializeSettings = false;
            m_saveload.SerializeSettingsData();
        }

        // While the save system is busy, the notification time keeps moving 0.1 seconds ahead of
        // real time.
        if ( m_saveload.IsBusy () && Time.realtimeSinceStartup >= m_saveActiveNotificationTime)
        {
            m_saveActiveNotificationTime = Time.realtimeSinceStartup + 0.1f;
        }

        if ( m_cQuickLoadWarningTimer.State == Timer.TimerState.Expired )
        {
            SetQuickLoadWarning();
        }

        // GetKey is true on every frame the key is held, so holding Home captures one screenshot
        // per frame.
        if( Input.GetKey( KeyCode.Home ) )
        {
            TakeScreenshot();
        }

        // The combined quick save/load button works by hold duration: holding it until
        // m_cQuickLoadTimer expires loads, and releasing it while the timer is still counting down
        // saves.
        if (mState.mState == eState.Playing || mState.mState == eState.Dead)
        {
            if (InputManager.QuickSaveLoad() == true)
            {
                // m_bLoaded stops a new hold timer from starting while the button is still held
                // after a load; it is cleared only once the button is released and no countdown is
                // running.
                if (m_cQuickLoadTimer.State == Timer.TimerState.Invalid && m_bLoaded == false)
                {
                    m_cQuickLoadTimer.Start(m_fQuickLoadTime);
                }

                if (m_cQuickLoadTimer.State == Timer.TimerState.Expired)
                {
                    m_bLoaded = true;
                    LoadQuickSaveWithWarning();

                    InputManager.SetQuickLoadTextTimer();
                    m_cQuickLoadTimer.Stop();
                }
            }
            else if( m_cQuickLoadTimer.State == Timer.TimerState.CountingDown )
            {
                if( m_cQuickLoadTimer.State == Timer.TimerState.Expired )
                {
                    LoadQuickSaveWithWarning();
                    InputManager.SetQuickLoadTextTimer();
                }
                else
                {
                    SaveQuickSave();
                    InputManager.SetQuickSaveTextTimer();
                }
                m_cQuickLoadTimer.Stop();
            }
            else
            {
                m_bLoaded = false;
            }

            if (InputManager.QuickSave() == true)
            {
                SaveQuickSave();
            }
            if (InputManager.QuickLoad() == true)
            {
                LoadQuickSaveWithWarning();
            }
        }

        // The debug toggles below switch a game mode and then request a Reload of the current
        // level so the change takes effect.
        if (Input.GetKeyDown(KeyCode.F2))
        {
            toggleGameMode();
            newLevel = LevelList.ScriptedEventLevels.Reload;
        }

        if (Input.GetKeyDown(KeyCode.F6))
        {
            // Abe is moved one unit along the camera's forward vector while Elum respawns and is
            // then moved back, so Elum appears offset from Abe's real position.
            if(abe.m_cElum != null)
            {
                abe.m_cElum.Activate();
            abe.transform.position = abe.transform.position + camera.transform.forward;
            abe.m_cElum.Respawn();
            abe.transform.position = abe.transform.position - camera.transform.forward;
            }
        }

        if (Input.GetKeyDown(KeyCode.F3))
        {
            toggleZulagReturn();
            newLevel = LevelList.ScriptedEventLevels.Reload;
        }

        if (Input.GetKeyDown(KeyCode.PageUp))
        {
            // The time scale changes in 0.05 steps and is held between 0 and 4; for example,
            // pressing PageUp at 3.98 gives 4, not 4.03.
            Time.timeScale = Mathf.Clamp(Time.timeScale + 0.05f, 0f, 4f);
            displayTimeScale = 3.0f;
        }
        if (Input.GetKeyDown(KeyCode.PageDown))
        {
            Time.timeScale = Mathf.Clamp(Time.timeScale - 0.05f, 0f, 4f);
            displayTimeScale = 3.0f;
        }

        // Testing instant reset
        if (Input.GetKeyDown(KeyCode.F4) && !IsResetting)
        {
            // The commit timer is reset before the immediate uncommitted commit, so LateUpdate's
            // expiry check does not commit again for the same checkpoint.
            m_cCommitCheckpointTimer.Reset();
            m_saveload.CommitCheckpoint(false);
            ResetInstant();
        }

        // Pause/resume
        if (InputManager.PauseMenu() && curLevel != LevelList.ScriptedEventLevels.Front_End)
        {
            togglePauseGame(ConfirmationPanel.ConfirmationType.Invalid);
        }

        // Notifies the player on every frame of normal play in which InputManager reports the
        // pause menu as blocked.
        if(curLevel != LevelList.ScriptedEventLevels.Front_End && mState.mState == eState.Playing && InputManager.IsPauseMenuBlocked() == true)
        {
            ShowActionBlockedNotification();
        }

        // Misc systems update
        Tick();

        // Play main stuff
        if(IsPendingSaveOrLoad() == false &&
            (m_saveload.SaveGameType != SaveLoad.eSaveGameType.eEnterLevel) &&
            (abe != null) &&
            (abe.m_bRespawning == false))
        {
            ScriptedEvent.ProcessEvents();
        }
    }

    /// <summary>
    /// Reports true for any queued save or load, including a checkpoint save that is waiting inside
    /// a finalising load.
    /// </summary>
    public bool IsPendingSaveOrLoad()
    {
        return m_bCheckpointSavePending || m_bCheckpointLoadPending || m_bQuickSavePending || m_bQuickLoadPending || m_bSceneSavePending || m_bSceneLoadPending || m_bSceneResetPending || m_bSaveCheckPointInFinaliseLoad;
    }

    /// <summary>
    /// Covers only the load and reset flags; LateUpdate uses it to freeze player motion until the
    /// load has run.
    /// </summary>
    public bool IsPendingLoad()
    {
        return m_bCheckpointLoadPending || m_bQuickLoadPending || m_bSceneLoadPending || m_bSceneResetPending;
    }

    /// <summary>
    /// Runs after every Update, so requests raised this frame by input or scripts are carried out
    /// before the next frame.
    /// </summary>
    public void LateUpdate()
    {
        // A pending checkpoint or quick save is dropped when Abe is dead, respawning or has a dead
        // Elum, so no save captures a death state.
        if (m_Abe)
        {
            if(m_Abe.Dead || m_Abe.m_bRespawning || (m_Abe.m_cAbeElum != null && m_Abe.m_cAbeElum.Dead))
            {
                m_bCheckpointSavePending = false;
                m_bQuickSavePending = false;
            }
        }

        if(IsPendingLoad() == true)
        {
            m_bMotionUpdate = false;
            m_bReactivateMotion = true;
        }

        // Only one branch of this chain runs per frame, in the order scene load, scene reset,
        // scene save, checkpoint save, quick save, checkpoint load, quick load. Any other pending
        // flags wait for later frames.
        if (m_bSceneLoadPending == true)
        {
            m_saveload.RestoreScene(m_cSceneSaveData);
            m_bSceneLoadPending = false;
        }
        else if (m_bSceneResetPending == true)
        {
            m_saveload.ResetScene(m_cSceneSaveData);
            m_bSceneResetPending = false;
        }
        else if (m_bSceneSavePending == true)
        {
            m_saveload.SaveScene(m_cSceneSaveData); 
            m_bSceneSavePending = false;
        }
        else if (m_bCheckpointSavePending == true)
        {
            // The checkpoint position is a nullable value; a save flag without a position stays
            // pending until SaveCheckpoint supplies one.
            if (m_vecAbeCheckpointPosition != null)
            {
                // The first editor checkpoint commits on the next expiry check. Later checkpoints
                // wait m_fComittCheckpointTime, and the commit then depends on CanCommitCheckpoint
                // at expiry time.
                if (m_bInitialEditorCheckpoint == true)
                {
                    m_cCommitCheckpointTimer.Start(0.0f);
                    m_bInitialEditorCheckpoint = false;
                }
                else
                {
                    m_cCommitCheckpointTimer.Start(m_fComittCheckpointTime);
                }

                m_saveload.SaveCheckpoint(m_vecAbeCheckpointPosition);
                m_bCheckpointSavePending = false;
                m_vecAbeCheckpointPosition = null;
            }
        }
        else if(m_bQuickSavePending == true)
        {
            AkSoundEngine.PostEvent("Play_checkpoint_activate", this.gameObject);
            AkSoundEngine.PostEvent("Play_checkpoint_activate_native", this.gameObject);
            // The game is unpaused for the save, and the pause type is remembered so AutoPause can
            // restore it straight after.
            UnPauseForSaveLoadSystem();
            m_saveload.SaveQuickSave();
            m_bQuickSavePending = false;
            ResetQuickLoadWarning();
			AutoPause();
        }
        else if(m_bCheckpointLoadPending == true)
        {
            UnPauseForSaveLoadSystem();
            // FinishRespawn runs even when no checkpoint can be loaded, so the camera, state
            // machine and timers are reset in either case.
            if(m_saveload.CanLoadCheckpoint() == true)
            {
                m_saveload.restartCheckpoint();
            }

            FinishRespawn();

            m_bQuickSaveEnabled = true;
            m_bQuickSaveEnabledBoardroom = true;
            m_bCheckpointLoadPending = false;

			// The loading screen is set to full fade and then faded over 0.5 seconds, which hides
			// the jump to the restored state.
			cLoadingScreen.SetFade(1.0f);
			cLoadingScreen.FadeIn(0.5f, 0.0f, true);
        }
        else if(m_bQuickLoadPending == true)
        {
            UnPauseForSaveLoadSystem();
            m_saveload.LoadQuickSave();
            ResetQuickLoadWarning();
            m_bQuickLoadPending = false;

            m_bQuickSaveEnabled = true;
            m_bQuickSaveEnabledBoardroom = true;

			cLoadingScreen.SetFade(1.0f);
			cLoadingScreen.FadeIn(0.5f, 0.0f, true);
        }

        // Completes the delayed commit that was started when a checkpoint was saved.
        if (m_cCommitCheckpointTimer.State == Timer.TimerState.Expired)
        {
            m_cCommitCheckpointTimer.Reset();
            m_saveload.CommitCheckpoint(CanCommitCheckpoint());
        }
    }

    /// <summary>
    /// Abe counts as alive if he is not dead or if his Elum exists and is alive. When Alf exists,
    /// Alf must also be alive. For example, dead Abe with a live Elum and a live Alf gives true.
    /// </summary>
    private bool CanCommitCheckpoint()
    {
        if(m_cAlf == null)
        {
            return m_Abe.Dead == false || (m_Abe.m_cAbeElum != null && m_Abe.m_cAbeElum.Dead == false);
        }
        else
        {
            return (m_Abe.Dead == false || (m_Abe.m_cAbeElum != null && m_Abe.m_cAbeElum.Dead == false)) && m_cAlf.Dead == false;
        }
    }

    /// <summary>
    /// Stores the active pause type in m_eAutoPauseType before unpausing, which is the state
    /// AutoPause looks for.
    /// </summary>
    private void UnPauseForSaveLoadSystem()
    {
        if (m_ePauseType != App.PauseType.None)
        {
            m_eAutoPauseType = m_ePauseType;
            UnPauseGamePlay(false);
        }
    }

    /// <summary>
    /// Re-pauses only when nothing else has paused the game in the meantime, and clears the stored
    /// type so the pause is restored once.
    /// </summary>
    private void AutoPause()
    {
        if(m_eAutoPauseType != App.PauseType.None && m_ePauseType == App.PauseType.None)
        {
            PauseGamePlay(m_eAutoPauseType, false);
            m_eAutoPauseType = PauseType.None;
        }
    }

    /// <summary>
    /// Only queues the save; LateUpdate does the work. Several calls in one frame leave only the
    /// last position.
    /// </summary>
    public void SaveCheckpoint(Vector3 point)
    {
        m_bCheckpointSavePending = true;
        m_vecAbeCheckpointPosition = point;
    }

    /// <summary>
    /// Requests made in the front end are ignored.
    /// </summary>
    public void LoadCheckpoint()
    {
        if(!isInFrontEnd())
        {
            m_bCheckpointLoadPending = true;
        }
    }

    /// <summary>
    /// Both enable flags must be true. Either disable path, general or boardroom, blocks the save
    /// and shows the blocked notification.
    /// </summary>
    public void SaveQuickSave()
    {
        if(!isInFrontEnd())
        {
            if (m_bQuickSaveEnabled == true && m_bQuickSaveEnabledBoardroom == true)
            {
                m_bQuickSavePending = true;
            }
            else
            {
                ShowActionBlockedNotification();
            }
        }
    }

    /// <summary>
    /// If the player is dead, the fade is killed and the state returns to Playing at once, so the
    /// death flow does not continue over the queued load.
    /// </summary>
    public void LoadQuickSave()
    {
        if (m_saveload.CanLoadQuickSave() == true && m_bQuickSaveEnabled == true)
        {
            m_bQuickLoadPending = true;
            if (mState.mState == eState.Dead)
            {
                cLoadingScreen.KillFade();
                mState = new State(eState.Playing);
            }
        }
        else
        {
            ShowActionBlockedNotification();
        }
    }

    public void EnableQuickSave()
    {
        m_bQuickSaveEnabled = true;
    }

    public void DisableQuickSave()
    {
        m_bQuickSaveEnabled = false;
    }

    public void EnableQuickSaveBoardroom()
    {
        m_bQuickSaveEnabledBoardroom = true;
    }

    public void DisableQuickSaveBoardroom()
    {
        m_bQuickSaveEnabledBoardroom = false;
    }

    public void OnSaveDataWriteStarted()
    {
        ShowSaveActiveNotification();
    }

    public void OnSaveDataReadStarted()
    {
        ShowSaveActiveNotification();
    }

    /// <summary>
    /// The three scene methods share m_cSceneSaveData. If several are called in one frame, the last
    /// save object given is used, and LateUpdate handles the load first, then the reset, then the
    /// save.
    /// </summary>
    void SaveSceneSave(SceneSave save)
    {
        m_bSceneSavePending = true;
        m_cSceneSaveData = save;
    }

    void LoadSceneSave(SceneSave save)
    {
        m_bSceneLoadPending = true;
        m_cSceneSaveData = save;
    }

    void ResetScene(SceneSave save)
    {
        m_bSceneResetPending = true;
        m_cSceneSaveData = save;
    }

    public SaveSlotData GetSaveSlotData()
    {
        m_saveload.InitSaveSlots();
        return m_saveload.m_cSaveSlots;
    }

    /// <summary>
    /// The slot is changed before the existence check, which uses m_strSaveFilePath. The slot stays
    /// changed even when no file is found and the global variables are reset.
    /// </summary>
    public bool LoadSaveFile(int nSlot)
    {
        CurrentSaveSlot = nSlot;

        if (m_saveload.DoesFileExist(m_strSaveFilePath) == true)
        {
            m_saveload.LoadFile(true);
            return true;
        }

        ResetGlobalVariables();
        return false;
    }

    /// <summary>
    /// Switches to the requested slot only for the erase and then restores the previous current
    /// slot.
    /// </summary>
    public void EraseSaveFile(int nSlot)
    {
        int nCurrSaveSlot = CurrentSaveSlot;

        CurrentSaveSlot = nSlot;
        m_saveload.EraseCurrSaveFile();
        CurrentSaveSlot = nCurrSaveSlot;
    }

    public void EraseSaveSlotDataFile()
    {
        m_saveload.EraseSaveSlotDataFile();
    }

    public bool HasValidSavedData()
    {
        return m_saveload.HasSavedData();
    }

    public void CreateInitialSaveData()
    {
        m_saveload.CreateInitialSaveData();
    }

    public void ContinueGameFromFrontEnd()
    {
        m_endOfGame = false;
        m_saveload.ContinueGame();
    }

    /// <summary>
    /// With the warning on, the load goes through the pause menu's confirmation panel instead of
    /// loading at once.
    /// </summary>
    public void LoadQuickSaveWithWarning()
    {
        if (m_saveload.CanLoadQuickSave() == true && m_bQuickSaveEnabled == true)
        {
            if(m_bDoQuickLoadWarning == true)
            {
                togglePauseGame(ConfirmationPanel.ConfirmationType.LoadQuickSave);
            }
            else
            {
                LoadQuickSave();
            }
        }
        else
        {
            ShowActionBlockedNotification();
        }
    }

    // Helper to show return levels to the player
    private String GetLevelString(LevelList.ScriptedEventLevels level, bool bReturn)
    {
        if(bReturn == false)
        {
            return level.ToString();
        }
        else
        {
            switch(level)
            {
                case LevelList.ScriptedEventLevels.Zulag1_p1:
                    return "Zulag1_p1_Return";
                case LevelList.ScriptedEventLevels.Zulag1_p2_1:
                    return "Zulag1_p2_1_Return";
                case LevelList.ScriptedEventLevels.Zulag1_p2_2:
                    return "Zulag1_p2_2_Return";
                case LevelList.ScriptedEventLevels.Zulag1_p3:
                    return "Zulag1_p3_Return";
                case LevelList.ScriptedEventLevels.FreeFireZone:
                    return "FreeFireZone_Return";

                case LevelList.ScriptedEventLevels.Zulag1_p1_s1:
                    return "Zulag1_p1_s1_Return";
                case LevelList.ScriptedEventLevels.Zulag1_p1_s2:
                    return "Zulag1_p1_s2_Return";
                case LevelList.ScriptedEventLevels.Zulag1_p1_s3:
                    return "Zulag1_p1_s3_Return";
                case LevelList.ScriptedEventLevels.Zulag1_p1_s4:
                    return "Zulag1_p1_s4_Return";
                case LevelList.ScriptedEventLevels.Zulag1_p2_1_s:
                    return "Zulag1_p2_1_s_Return";
                case LevelList.ScriptedEventLevels.Train_1_2:
                    return "Train_1_2_Return";

                default:
                    return level.ToString();
            }
        }
    }

    /// <summary>
    /// Removes every occurrence of the suffix, so "Zulag1_p1_Return" becomes "Zulag1_p1".
    /// </summary>
    public static string GetLevelNameWithoutReturn(string strLevelName)
    {
        string strLevelNameWithoutReturn = strLevelName.Replace("_Return", string.Empty);
        return strLevelNameWithoutReturn;
    }

    // Allows outside sources to set the level to load
    public void SetOverrideLevelToLoad(string overrideLevel)
    {
        m_strOverrideLevelToLoad = overrideLevel;
    }

    /// <summary>
    /// Loads the intermediate scene named Loading asynchronously and leaves the real target in
    /// m_strLevelToLoad.
    /// </summary>
    private void LoadLevel(string strLevelName, ThreadPriority eThreadPriority)
    {
        // All Sound objects are destroyed on level load.
        // When the level is loaded and the oneshots are kicked off again, all
        // the cues with association with the deleted Sound objects get cleaned up
        // and fire their callbacks. This causes a barrage of callbacks to fire which
        // is a bad idea while we're loading a level and creating a new app object.
        AkSoundEngine.StopAll(null);

        GameObject cObj = this.gameObject;

        // The load-screen sound is posted on the music system's object when one exists, otherwise
        // on this object.
        if (musicsystem != null)
        {
            cObj = musicsystem.gameObject;
        }

        AkSoundEngine.PostEvent("play_load_screen", cObj);

        Application.backgroundLoadingPriority = eThreadPriority;

        ShowLoadingNotification();
        MyGarbageCollect();

        m_OnLevelWasLoaded = false;

        // An override set through SetOverrideLevelToLoad takes precedence over strLevelName and is
        // cleared, so it applies to one load only.
        if (m_strOverrideLevelToLoad.Length > 0)
        {
            m_strLevelToLoad = m_strOverrideLevelToLoad;
            m_strOverrideLevelToLoad = string.Empty;
        }
        else
        {
            m_strLevelToLoad = strLevelName;
        }

        MyGarbageCollect();

        Application.LoadLevelAsync("Loading");
    }
    
    /// <summary>
    /// These three loaders do nothing while Unity reports a level load in progress. Each clears
    /// m_OnLevelWasLoaded first so a completed load can be detected afterwards.
    /// </summary>
    private void LoadLevelAsync(string strLevelName, ThreadPriority eThreadPriority)
    {
        if (Application.isLoadingLevel == false)
        {
            m_OnLevelWasLoaded = false;
            Application.backgroundLoadingPriority = eThreadPriority;
            Application.LoadLevelAsync(strLevelName);
        }
    }

    private void LoadLevelAdditive(string strLevelName, ThreadPriority eThreadPriority)
    {
        if (Application.isLoadingLevel == false)
        {
            m_OnLevelWasLoaded = false;

            Application.backgroundLoadingPriority = eThreadPriority;
            Application.LoadLevelAdditive(strLevelName);
        }
    }

    private void LoadLevelAsyncAdditive(string strLevelName, ThreadPriority eThreadPriority)
    {
        if (Application.isLoadingLevel == false)
        {
            m_OnLevelWasLoaded = false;

            Application.backgroundLoadingPriority = eThreadPriority;
            Application.LoadLevelAdditiveAsync(strLevelName);
        }
    }

    private void TakeScreenshot()
    {
        // Date and time parts are joined without zero padding. The capture uses a supersize factor
        // of 2, which gives twice the screen resolution.
        string strDate = System.DateTime.Now.Day.ToString() + "-" + System.DateTime.Now.Month.ToString() + "-" + System.DateTime.Now.Year.ToString();
        string strTime = System.DateTime.Now.Hour.ToString() + System.DateTime.Now.Minute.ToString() + System.DateTime.Now.Second.ToString() + System.DateTime.Now.Millisecond.ToString();

        string strFilename = "Screenshot " + strDate + " " + strTime + ".png";

        Application.CaptureScreenshot( strFilename, 2 );
    }

    /// <summary>
    /// When paused, the respawn is delayed through ClearPauseMenuDelay so the pause menu can close
    /// first; otherwise the Dead state is entered at once.
    /// </summary>
    public void Respawn(float fWaitTime)
    {
        if (mState.mState == eState.Paused)
        {
            StartCoroutine("ClearPauseMenuDelay");
        }
        else
        {
            ProcessRespawn();
        }
    }

    /// <summary>
    /// Waits two end-of-frame points before unpausing and respawning.
    /// </summary>
    IEnumerator ClearPauseMenuDelay()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        unPauseGame();
        ProcessRespawn();
    }

    /// <summary>
    /// Entering the Dead state also clears the one-shot music cache and resets the boardroom
    /// Glukkon flag.
    /// </summary>
    void ProcessRespawn()
    {
        musicsystem.ClearOneShotPlayedList();	//clears the oneshot song cache.
		m_bBoardroomGlukkonsActive = false;
        mState = new State(eState.Dead);
    }

    /// <summary>
    /// Stops the guard voice and Abe's chant sounds, then queues a checkpoint load, which
    /// LateUpdate completes with FinishRespawn.
    /// </summary>
    void DoRespawn()
    {
        //Turn off Gaurd voice when died.
        AkSoundEngine.PostEvent("Stop_vo_br_glukkons", m_MusicSystem.transform.gameObject);

        //Make sure to stop abes chanting when he restarts.
        AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", m_Abe.gameObject);
        AkSoundEngine.PostEvent("Reset_Voice_Volume_abe_chant", m_Abe.gameObject);

        LoadCheckpoint();
    }

    /// <summary>
    /// Puts the camera at Abe's position and restarts Abe's state machine at AbeRespawnStart, then
    /// resets the timer, Ear2 and, when present, the stream manager.
    /// </summary>
    void FinishRespawn()
    {
        m_AbeCam.Reset(m_Abe.transform.position);

        abe.ReInitStateMachine(JAWStateMachine.SMStates.AbeRespawnStart);
        m_cTimer.Reset();
        Ear2.GetInstance().Reset();

        if(m_StreamManager != null)
        {
            m_StreamManager.Reset();
        }

        MyGarbageCollect();
    }

    /// <summary>
    /// Queues the checkpoint load and sets Playing straight away, skipping the Dead state.
    /// </summary>
    public void ResetInstant()
    {
        DoRespawn();
        mState = new State(eState.Playing);
    }

    /// <summary>
    /// The achieved flag is set before the all-trophies check. When that check awards
    /// AgainstAllOdds and so calls back here, its flag is already set on the inner pass, which ends
    /// the recursion.
    /// </summary>
    public void AwardTrophy(Trophies eTrophy)
    {
        int eTrophyAsInt = (int)eTrophy;

        // Remember this trophy was won
        if (m_abTrophiesAchieved[eTrophyAsInt] == false)
        {
            m_abTrophiesAchieved[eTrophyAsInt] = true;

            // Test whether we've won the all trophy
            CheckAgainstAllOddsTrophy();

            //Send the trophy award off to the platform level. only if this isn't "against all odds".
            if (eTrophyAsInt > (int)Trophies.AgainstAllOdds)
            {
                JBESocial.getInstance().UnlockAchievement(eTrophyAsInt - 1); // offset by -1 since our enum starts with against all odds as the first trophy, which isn't one of the ones to unlock.
            }
        }
    }

    /// <summary>
    /// Every trophy except AgainstAllOdds and Oops must be achieved; the first missing one ends the
    /// check.
    /// </summary>
    void CheckAgainstAllOddsTrophy()
    {
        for (int i = 0; i < m_abTrophiesAchieved.Length; i++)
        {
            Trophies eTrophy = (Trophies)i;
            if (eTrophy == Trophies.AgainstAllOdds || eTrophy == Trophies.Oops)
            {
                continue;
            }

            if (m_abTrophiesAchieved[i] == false)
            {
                return;
            }
        }

        AwardTrophy(Trophies.AgainstAllOdds);
    }

    /// <summary>
    /// Reaching Stockyards or FreeFireZone marks the Still Life trophy as failed, which
    /// CheckStillLifeTrophy reads later.
    /// </summary>
    public void UpdateStillLifeTrophy()
    {
        if (curLevel == LevelList.ScriptedEventLevels.Stockyards || curLevel == LevelList.ScriptedEventLevels.FreeFireZone)
        {
            FailedStillLifeTrophy();
        }
    }

    void CheckStillLifeTrophy()
    {
        if (m_bStillLifeTrophyFailed == false)
        {
            AwardTrophy(Trophies.StillLife);
        }
    }

    void CheckMudokonRescueTrophies()
    {
        // Note this is done as a polled check rather than when a Mudokon is rescued as no here
        // as a certain number of Mudokons could be rescued without having triggered the first check, and hence not been
        // eligable for the second. Better to just do the check by hand once at the end of the level.
        if (MudokonsRescued >= Mathf.CeilToInt(m_lstMudokonStates.Length / 2.0f))
        {
            AwardTrophy(Trophies.ShepherdOfOdd);
        }
        else if (MudokonsRescued >= Mathf.CeilToInt(m_lstMudokonStates.Length / 4.0f))
        {
            AwardTrophy(Trophies.DiscipleOfOdd);
        }
    }

    /// <summary>
    /// Requires every Mudokon rescued. Each difficulty also awards the trophies of the easier ones,
    /// so Hard awards all three.
    /// </summary>
    void CheckCompleteGameMudokonRescueTrophies()
    {
        if (MudokonsRescued == m_lstMudokonStates.Length)
        {
            switch (m_eDifficultyLevel)
            {
                case DifficultyLevel.Easy:
                    {
                        AwardTrophy(Trophies.ProphetOfOdd);
                    }
                    break;
                case DifficultyLevel.Normal:
                    {
                        AwardTrophy(Trophies.SaviourOfOdd);
                        AwardTrophy(Trophies.ProphetOfOdd);
                    }
                    break;
                case DifficultyLevel.Hard:
                    {
                        AwardTrophy(Trophies.OddMessiah);
                        AwardTrophy(Trophies.SaviourOfOdd);
                        AwardTrophy(Trophies.ProphetOfOdd);
                    }
                    break;
            }
        }
    }

    void CheckMudokonDeathTrophies()
    {
        if (m_nMudokonsKilledForActOfOddTrophy >= m_nMudokonsNeededForActOfOddTrophy)
        {
            AwardTrophy(Trophies.ActOfOdd);
        }
    }

    public void CheckMudokongaTrophy(int nMudokonsRescued)
    {
        if (nMudokonsRescued >= m_nMudokonsNeededForMudokonga)
        {
            AwardTrophy(Trophies.Mudokonga);
        }
    }

    public void CheckValveTimeTrophy(float fGasCountdownDurationRemaining)
    {
        if (fGasCountdownDurationRemaining <= m_fGasCountdownDurationRemainingNeededForValveTimeTrophy)
        {
            AwardTrophy(Trophies.ValveTime);
        }
    }

    public void CheckOddsAndRockersTrophy(Rock cRock)
    {
        if (cRock.m_bHitWall == true)
        {
            AwardTrophy(Trophies.OddsAndRockers);
        }
    }

    public void CheckCloseEncountersOfTheSligKindTrophy()
    {
        AwardTrophy(Trophies.CloseEncountersOfTheSligKind);
    }

    /// <summary>
    /// For each chant suppressor inside the grenade's blast zone, the box shape is tested when
    /// present, otherwise the sphere. The fuse timer recorded at the throw must be at least the
    /// difficulty fuse time minus one; for example, a fuse time of 4 needs 3 or more.
    /// </summary>
    public void CheckCookedToPerfectionTrophy(Grenade cGrenade)
    {
        if (abe.Dead == false && cGrenade.OnGround == false)
        {
            for (int i = 0; i < ChantSuppressor.m_lstChantSuppressors.Count; i++)
            {
                if (cGrenade.m_cExplosive.m_cBlastZone != null)
                {
                    OOBB cBlastZoneBox = cGrenade.m_cExplosive.m_cBlastZone.GetComponent<OOBB>();
                    Sphere cBlastZoneSphere = cGrenade.m_cExplosive.m_cBlastZone.GetComponent<Sphere>();

                    if (cBlastZoneBox != null)
                    {
                        if(cBlastZoneBox.Contains(ChantSuppressor.m_lstChantSuppressors[i].transform.position) == true &&
                                    cGrenade.m_fFuseTimerWhenThrown >= cGrenade.m_cFuseTime.GetDifficultyValue() - 1.0f)
                        {
                            AwardTrophy(Trophies.CookedToPerfection);
                        }
                    } 
                    
                    else if(cBlastZoneSphere.Contains(ChantSuppressor.m_lstChantSuppressors[i].transform.position) == true &&
                                    cGrenade.m_fFuseTimerWhenThrown >= cGrenade.m_cFuseTime.GetDifficultyValue() - 1.0f)
                    {
                        AwardTrophy(Trophies.CookedToPerfection);
                    }
                }
            }
        }
    }

    public void CheckDontGetMadGetElumTrophy(float fDistance)
    {
        if (fDistance >= m_fDistanceNeededForDontGetMadGetElumTrophy)
        {
            AwardTrophy(Trophies.DontGetMadGetElum);
        }
    }

    public void CheckSpeedOfTheMudancheeTrophy(float fDistance)
    {
        if (fDistance >= m_fDistanceNeededForSpeedOfTheMudancheeTrophy)
        {
            AwardTrophy(Trophies.SpeedOfTheMudanchee);
        }
    }

    public void CheckSpeedOfTheMudomoTrophy(int nParamitesInGroup)
    {
        if (nParamitesInGroup >= m_nParamitesNeededInGroupForSpeedOfTheMudomoTrophy)
        {
            AwardTrophy(Trophies.SpeedOfTheMudomo);
        }
    }

    /// <summary>
    /// Every level index is visited, but only the fifteen listed levels must have been loaded; any
    /// one not loaded ends the check without an award.
    /// </summary>
    public void CheckNoPlaceLikeHomeTrophy()
    {
        // Have we upon entering one of the levels visited it out of order?
        for (int i = 0; i < m_abLevelLoadedAtLeastOnce.Length; i++)
        {
            LevelList.ScriptedEventLevels eLevel = (LevelList.ScriptedEventLevels)(i);

            // Yeah this is ungodly long way to be looking up levels based on absolute string matches. Sorry!
            if (eLevel == LevelList.ScriptedEventLevels.FreeFireZone_s1
             || eLevel == LevelList.ScriptedEventLevels.FreeFireZone_s2
             || eLevel == LevelList.ScriptedEventLevels.FreeFireZone_s3
             || eLevel == LevelList.ScriptedEventLevels.FreeFireZone_s4
             || eLevel == LevelList.ScriptedEventLevels.ParaTemple_t5_s
             || eLevel == LevelList.ScriptedEventLevels.ScrabTemple_Start_s
             || eLevel == LevelList.ScriptedEventLevels.ScrabTemple_t7_s
             || eLevel == LevelList.ScriptedEventLevels.ScrabTemple_t8_s
             || eLevel == LevelList.ScriptedEventLevels.Stockyards_s
             || eLevel == LevelList.ScriptedEventLevels.Zulag1_p1_s1
             || eLevel == LevelList.ScriptedEventLevels.Zulag1_p1_s2
             || eLevel == LevelList.ScriptedEventLevels.Zulag1_p1_s3
             || eLevel == LevelList.ScriptedEventLevels.Zulag1_p1_s4
             || eLevel == LevelList.ScriptedEventLevels.Zulag1_p2_1_s
             || eLevel == LevelList.ScriptedEventLevels.Zulag1_p3_s)
            {
                if (m_abLevelLoadedAtLeastOnce[i] == false)
                {
                    return;
                }
            }
        }

        // Only if we finish the game without overtaking any of the levels will
        // this get to here.
        AwardTrophy(Trophies.NoPlaceLikeHome);
    }

    /// <summary>
    /// Collects up to three distinct successfully deactivated mines. A failed attempt clears the
    /// list, so the three must come in an unbroken run.
    /// </summary>
    public void CheckMineGamesTrophy(ToggleMine cToggleMine, bool bSuccessfulDeactivate)
    {

        if (bSuccessfulDeactivate) {
            if (m_lstMineGamesMinesDeactivate.Count < 3 && m_lstMineGamesMinesDeactivate.Contains(cToggleMine) == false)
            {
                m_lstMineGamesMinesDeactivate.Add(cToggleMine);
            }
        } else {
            m_lstMineGamesMinesDeactivate.Clear();
        }
        // if three successful unarms was achieved.
        if (m_lstMineGamesMinesDeactivate.Count >= 3)
        {
            AwardTrophy(Trophies.MineGames);
        }
    }

    /// <summary>
    /// Each death type is recorded once, so the trophy counts distinct types, not deaths.
    /// </summary>
    public void CheckWhyDoBirdsSuddenlyAppearTrophy(AbeDeathTypes eDeathType)
    {
        int nDeathType = (int)eDeathType;
        if (m_abAbeDeathsWhichHaveOccurred[nDeathType] == false)
        {
            m_abAbeDeathsWhichHaveOccurred[nDeathType] = true;
        }

        if (EnoughDeathTypesForTrophy(m_abAbeDeathsWhichHaveOccurred, m_nAbeDeathTypesNeededForWhyDoBirdsSuddenlyAppear) == true)
        {
            AwardTrophy(Trophies.WhyDoBirdsSuddenlyAppear);
        }
    }

    /// <summary>
    /// The trophy is awarded on any call; the texture name does not affect the outcome.
    /// </summary>
    public void CheckComingSoon(string strAdvertTextureName)
    {
        AwardTrophy(Trophies.ComingSoon);
    }

    /// <summary>
    /// Both the total time limit and the global rescue count must be met together.
    /// </summary>
    void CheckNewNHastyTrophy()
    {
        if (TotalTime <= m_fNewNHastyTrophyTargetTime && GlobalMudokonsRescued >= m_nNumMudokonsConst)
        {
            AwardTrophy(Trophies.NewNHasty);
        }
    }

    public void CheckRuptureFarmsNowHiringTrophy(SligDeathTypes eDeathType)
    {
        int nDeathType = (int)eDeathType;
        if (m_abSligDeathsWhichHaveOccurred[nDeathType] == false)
        {
            m_abSligDeathsWhichHaveOccurred[nDeathType] = true;
        }

        if (EnoughDeathTypesForTrophy(m_abSligDeathsWhichHaveOccurred, m_nSligDeathTypesNeededForRuptureFarmsNowHiring) == true)
        {
            AwardTrophy(Trophies.RuptureFarmsNowHiring);
        }
    }

    /// <summary>
    /// Null entries and objects without a Slig component are not counted.
    /// </summary>
    public void CheckUnderNewManagementTrophy(List<Transform> lstObjectsWhichFellIntoTrapdoor)
    {
        int nNumObjectsWhichFellIntoTrapDoor = 0;

        for (int i = 0; i < lstObjectsWhichFellIntoTrapdoor.Count; i++)
        {
            if (lstObjectsWhichFellIntoTrapdoor[i] != null && lstObjectsWhichFellIntoTrapdoor[i].GetComponent<Slig>() != null)
            {
                nNumObjectsWhichFellIntoTrapDoor++;
            }
        }

        if (nNumObjectsWhichFellIntoTrapDoor >= m_nSligsNeededForUnderNewManagementTrophy)
        {
            AwardTrophy(Trophies.UnderNewManagement);
        }
    }

    public void CheckNineTenthsOfTheLawTrophy(int nSligsKilled)
    {
        if (nSligsKilled >= m_nSligsKilledNeededForNineTenthsOfTheLawTrophy)
        {
            AwardTrophy(Trophies.NineTenthsOfTheLaw);
        }
    }

    /// <summary>
    /// Keeps one timer per recent death and drops the expired ones. The count is the number of
    /// deaths within m_fDurationOfALongHardSlog; for example, with a 60-second duration and a
    /// requirement of 5, a fifth death within 60 seconds of the first awards it.
    /// </summary>
    public void CheckALongHardSlogTrophy()
    {
        // Loop removing/stopping expired Timers
        for (int i = m_lstALongHardSlogDeathTimers.Count - 1; i >= 0; i--)
        {
            if (m_lstALongHardSlogDeathTimers[i].State == Timer.TimerState.Expired)
            {
                m_lstALongHardSlogDeathTimers.RemoveAt(i);
            }
        }

        // Start a fresh timer for the death we are processing right now
        Timer cLongHardSlogTimer = TimerManager.GetTimer();
        cLongHardSlogTimer.Start(m_fDurationOfALongHardSlog);
        m_lstALongHardSlogDeathTimers.Add(cLongHardSlogTimer);

        // Check for the trophy being achieved
        if (m_lstALongHardSlogDeathTimers.Count >= m_nSlogsNeededForALongHardSlogTrophy)
        {
            AwardTrophy(Trophies.ALongHardSlog);
        }
    }

    public void CheckOopsTrophy()
    {
        AwardTrophy(Trophies.Oops);
    }

    /// <summary>
    /// Counts the true flags and compares the count with the required number; an empty array gives
    /// true only when the requirement is zero or less.
    /// </summary>
    private bool EnoughDeathTypesForTrophy(bool[] abDeathTypes, int nNumberOfDeathsRequired)
    {
        // Count the number of death types that have occurred
        int nNumDeathTypes = 0;
        for (int i = 0; i < abDeathTypes.Length; i++)
        {
            if (abDeathTypes[i] == true)
            {
                nNumDeathTypes++;
            }
        }

        // Is that the number required?
        if (nNumDeathTypes >= nNumberOfDeathsRequired)
        {
            return true;
        }

        // Not achieved the trophy yet
        return false;
    }

    /// <summary>
    /// Indexed by the level's enum value; CheckNoPlaceLikeHomeTrophy reads these flags.
    /// </summary>
    void RecordLevelHasBeenLoaded(LevelList.ScriptedEventLevels eLevel)
    {
        int n = (int)eLevel;

        if (m_abLevelLoadedAtLeastOnce[n] == false)
        {
            m_abLevelLoadedAtLeastOnce[n] = true;
        }
    }

    /// <summary>
    /// Awarded unless the failure flag has been set.
    /// </summary>
    public void CheckEscapeFartistTrophy()
    {
        if (m_bEscapeFartistTrophyFailed == false)
        {
            AwardTrophy(Trophies.EscapeFartist);
        }
    }


}
