/*
 * Drives level music through Wwise by posting named events and state events on this object. A
 * timed game-play level, held between 0 and 2, steps up and down in Update and passes through a
 * silent "none" period at the bottom. PostMusicEvent can preempt it with higher-priority creature
 * or Elum music, which falls back once no matching event has been posted for mMinimumEventTime.
 * mEventPriority is the shared gate: each state switch sets it, and events only take over when
 * their priority beats it. Movies, hub mode and nest-chase mode suspend or override the cycle, and
 * level volumes post one-shot or direct events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MusicSystem : MonoBehaviour
{
    /// <summary>
    /// Indexes the per-event arrays below; Last is only the count used to size them.
    /// </summary>
    public enum eMusicEvent
    {
        SligPatrol,
        SligAttack,
        SligPosses,
        CreatureIdle,
        CreatureAttack,
        CreatureAttackHit,
        CreatureFight,
        Elum,
        Last
    }

    public bool m_startMusic = true;
    public string m_MusicStartEvent;
    public string m_MusicStopEvent;
    /// <summary>
    /// One Wwise state event per game-play level 0, 1 and 2; SetMusicGamePlayState, SetHubState and
    /// ChangeLevelMusic index it directly, so it must keep three entries.
    /// </summary>
    public string[] m_MusicGamePlayState = new string[3];
    /// <summary>
    /// Elum variants of the level states, posted instead of m_MusicGamePlayState while mElum is
    /// set.
    /// </summary>
    public string[] m_MusicElumState = new string[3];
    /// <summary>
    /// Level applied by StartLevelMusic; a negative value starts in the silent none state instead,
    /// and a value above 2 would overrun the state arrays.
    /// </summary>
    public int m_MusicGamePlayStartLevel;
    /// <summary>
    /// Seconds each level lasts in Update before it steps, indexed by level.
    /// </summary>
    public float[] m_MusicGamePlayDuration = new float[3];
    public float m_MusicGamePlayDurationNone;
    public string[] m_MusicEventStates = new string[(int)eMusicEvent.Last];
    /// <summary>
    /// Radius around App.abe within which PostMusicEvent accepts each event; Elum ignores it.
    /// </summary>
    public float[] m_MusicEventDistance = new float[(int)eMusicEvent.Last];
    public float[] m_MusicEventPriorities = new float[(int)eMusicEvent.Last];
    public float m_ElumPriority = 40;
    public float m_GamePlayPriority = 30;
    /// <summary>
    /// Seconds without a refreshing event after which event or Elum music hands back to game-play
    /// music.
    /// </summary>
    public float mMinimumEventTime = 3.0f;
    
    bool mGamePlay = true;
    bool mEventPlay;
    bool mElum;
    /// <summary>
    /// Starts at the top level with mGamePlayLevelUp false, so the first timed step moves downward.
    /// </summary>
    int mGamePlayLevel = 2;
    float mGamePlayStateStartTime;
    float mEventStateTime;
    float mElumStateStartTime;
	
	/// <summary>
	/// Priority of the current music; an incoming event needs at least this to extend it and more
	/// than this to replace it.
	/// </summary>
	float mEventPriority;
	bool mGamePlayLevelUp;
    bool mAllowGamePlayLevelUp = true;
    bool mGamePlayLevelNone;
    float mGamePlayLevelNoneTime;
    float mGamePlayLevelNoneDuration;
    bool mHubPlay;
    bool mNestChasePlay;
    bool m_bPlaying;
    bool m_bRestartAfterMovie;
    bool m_bStartMusicNextUpdate;
    bool m_bDebugLog;

    // Start.
    public void Start()
    {
        if (m_startMusic)
        {
            StartLevelMusic( "MusicSystem.Start()" );
        }
    }

    // OnDestroy.
    private void OnDestroy()
    {
        StopLevelMusic();
    }

    // Update.
    private void Update()
    {
        // Movie handling is skipped in levels whose name contains Zulag1_p1, unless the name also
        // contains Zulag1_p1_s4.
        if( !App.getInstance().GetCurrentLevelName().Contains( "Zulag1_p1" ) || App.getInstance().GetCurrentLevelName().Contains( "Zulag1_p1_s4" ) )
        {
            // If a movie is playing, stop the music. Start it after the movie is over.
            if( App.getInstance().IsMoviePlaying() )
            {
                if( m_bPlaying )
                { 
                    StopLevelMusic(); 
                }

                m_bRestartAfterMovie = true;
                // Returning here skips all level timing for the frame, so nothing is posted while
                // the movie runs.
                return;
            }
            else 
            {
                if( m_bRestartAfterMovie )
                {
                    m_bRestartAfterMovie = false;
                    // Restarting rather than resuming reapplies the start level and resets the
                    // timers.
                    StartLevelMusic( "MusicSystem.Update() due to m_bRestartAfterMovie" );
                }
            }
        }

        if (m_bStartMusicNextUpdate)
        {
            m_bStartMusicNextUpdate = false;
            StartLevelMusic( "MusicSystem.Update() due to m_bStartMusicNextUpdate" );
        }

        // While in the none state, wait out its duration and then rejoin the cycle at level 0.
        if (mGamePlayLevelNone)
        {
            if (Time.time - mGamePlayLevelNoneTime > mGamePlayLevelNoneDuration)
            {
                mGamePlayLevel = 0;
                SetMusicGamePlayState(mGamePlayLevel);
            }
        }
        else if (mGamePlay && !mNestChasePlay)
        {
            // This branch is skipped while event music plays (mGamePlay false) or during a nest
            // chase. Example cycle after the none state: 0, 1, 2 (the climb stops and clears
            // mGamePlayLevelUp), then 1 and 0. Stepping below 0 clamps to 0, re-arms the climb and
            // enters none for m_MusicGamePlayDurationNone seconds.
            if (Time.time - mGamePlayStateStartTime > m_MusicGamePlayDuration[mGamePlayLevel])
            {
                if (mGamePlayLevelUp)
                {
                    mGamePlayLevel++;
                    if (mGamePlayLevel >= 2)
                    {
                        mGamePlayLevel = 2;
                        mGamePlayLevelUp = false;
                    }

                    SetMusicGamePlayState(mGamePlayLevel);
                }
                else
                {
                    mGamePlayLevel--;
                    if (mGamePlayLevel < 0)
                    {
                        mGamePlayLevel = 0;
                        if (mAllowGamePlayLevelUp)
                        {
                            mGamePlayLevelUp = true;
                        }
                        SetGamePlayLevelNone(m_MusicGamePlayDurationNone);
                    }
                    else
                    {
                        SetMusicGamePlayState(mGamePlayLevel);
                    }
                }
            }
        }
        
        // Event music ends only after mMinimumEventTime with no refresh, and it returns at the top
        // level 2, not the level it interrupted.
        if (mEventPlay && Time.time - mEventStateTime > mMinimumEventTime)
        {
            SetMusicGamePlayState( 2 );
        }

        // Elum music ends the same way but resumes the level that was current.
        if (mElum && Time.time - mElumStateStartTime > mMinimumEventTime)
        {
            mElum = false;
            SetMusicGamePlayState(mGamePlayLevel);
        }
    }

    // SetMusicGamePlayState.
    private void SetMusicGamePlayState(int level)
    {
        // Entering any game-play state cancels event music and the none state and restarts the
        // level timer; level must be 0 to 2.
        mGamePlay = true;
        mEventPlay = false;
        mGamePlayLevelNone = false;

        mGamePlayLevel = level;
        mGamePlayStateStartTime = Time.time;

        // Resets mEventPriority to the Elum or game-play priority, so later events compare against
        // the current mode.
        if (mElum)
        {
            mEventPriority = m_ElumPriority;
            AkSoundEngine.PostEvent(m_MusicElumState[level], gameObject);
        }
        else
        {
		    mEventPriority = m_GamePlayPriority;
            AkSoundEngine.PostEvent(m_MusicGamePlayState[level], gameObject);
        }
    }

    public void StartLevelMusic()
    {
        StartLevelMusic("External Trigger");
    }

    // StartLevelMusic.
    public void StartLevelMusic( string callingFunction )
    {
        // We're actually successfully starting music, so don't bother starting later
        m_bStartMusicNextUpdate = false;

        // A negative start level below only enters none if mGamePlay is still true from earlier
        // state.
        m_bPlaying = true; 
        uint playingID = AkSoundEngine.PostEvent( m_MusicStartEvent, gameObject );

        if (m_MusicGamePlayStartLevel >= 0)
        {
            SetMusicGamePlayState( m_MusicGamePlayStartLevel );
        }
        else
        {
            SetGamePlayLevelNone(m_MusicGamePlayDurationNone);
        }
    }

    /// <summary>
    /// Defers the start to the next Update; a direct StartLevelMusic call in between cancels the
    /// deferred one.
    /// </summary>
    public void StartMusicNextUpdate()
    {
        m_bStartMusicNextUpdate = true;
    }

    // StopLevelMusic.
    public void StopLevelMusic()
    {
        m_bPlaying = false;
        uint playingID = AkSoundEngine.PostEvent( m_MusicStopEvent, gameObject );
    }

    public void RestartMusic()
    {
        // Always stops, but only starts again when m_startMusic is set.
        StopLevelMusic();
        if (m_startMusic)
        {
            StartLevelMusic( "MusicSystem.RestartMusic()" );
        }
    }

    public void PostMusicEvent(eMusicEvent musicEvent, Transform transform)
    {
		if (musicEvent == eMusicEvent.Elum)
        {
            // Elum needs no distance check. With the default priorities, Elum at 40 takes over
            // game-play music at 30, and an equal priority only extends the Elum timer.
            if ( m_ElumPriority >= mEventPriority)
            {
                if (m_ElumPriority > mEventPriority && !mElum)
                {
                    mEventPriority = m_ElumPriority;
                    mElum = true;
                    SetMusicGamePlayState(mGamePlayLevel);
                }
                mElumStateStartTime = Time.time;
            }
		}
        else
        {
            // During a nest chase, only CreatureAttack and CreatureIdle can change the music.
            if (mNestChasePlay && musicEvent != eMusicEvent.CreatureAttack && musicEvent != eMusicEvent.CreatureIdle)
            {
                return;
            }

            // The event source must be closer to App.abe than that event's radius.
            if ((transform.position - App.abe.transform.position).magnitude < m_MusicEventDistance[(int)musicEvent])
            {
                // Example: with the current priority at 30, an event at 50 switches to its state
                // and becomes the new bar. A later event at 50 only refreshes mEventStateTime, and
                // one at 40 is ignored.
                if (m_MusicEventPriorities[(int)musicEvent] >= mEventPriority)
                {
                    if (m_MusicEventPriorities[(int)musicEvent] > mEventPriority)
                    {
                        if (musicEvent == eMusicEvent.SligPatrol)
                        {
                            AkSoundEngine.PostTrigger("trigger_nearby_slig", gameObject);
                        }
                        
                        mEventPriority = m_MusicEventPriorities[(int)musicEvent];
                        // Clearing mGamePlay pauses the level cycle in Update and makes
                        // SetGamePlayLevelNone do nothing until event music ends.
                        mGamePlay = false;
                        mEventPlay = true;
                        mGamePlayLevelNone = false;

                        AkSoundEngine.PostEvent(m_MusicEventStates[(int)musicEvent], gameObject);
                    }
                    mEventStateTime = Time.time;
                }
            }
        }
    }

    public void PlayMusicEventTrigger()
    {
        PostMusicTrigger("trigger_event");
    }

    public void PostMusicTrigger(string triggerName)
    {
        AkSoundEngine.PostTrigger(triggerName, gameObject);
    }

    public int GetGamePlayLevel()
    {
        return mGamePlayLevel;
    }

    // GamePlayLevelUp.
    public void GamePlayLevelUp()
    {
        if (!mNestChasePlay)
        {
            // The level is clamped to 0..2, and the state is reposted even at a bound, which
            // restarts the level timer.
            if (mGamePlayLevel < 2)
            {
                mGamePlayLevel++;
            }
            SetMusicGamePlayState(mGamePlayLevel);
        }
    }

    // GamePlayLevelDown.
    public void GamePlayLevelDown()
    {
        if (!mNestChasePlay)
        {
            // Same clamping and reposting as GamePlayLevelUp.
            if (mGamePlayLevel > 0)
            {
                mGamePlayLevel--;
            }
            SetMusicGamePlayState(mGamePlayLevel);
        }
    }

    public void SetGamePlayLevelNone(float time)
    {
        // Ignored while event music is playing.
        if (mGamePlay)
        {
            mGamePlayLevelNone = true;
            mGamePlayLevelNoneDuration = time;
            mGamePlayLevelNoneTime = Time.time;

            AkSoundEngine.PostEvent("Set_state_none", gameObject);
        }
    }

    public void SetHubState(bool on, float pctUnlocked)
    {
        if (on)
        {
            // Maps unlock percentage to a state: 0 or below silences, up to 50 uses level 0, below
            // 100 uses level 1, and 100 or more uses level 2; 75 gives level 1. mGamePlayLevel is
            // left untouched.
            if (pctUnlocked <= 0)
            {
                AkSoundEngine.PostEvent("Set_state_none", gameObject);
            }
            else if (pctUnlocked <= 50)
            {
                AkSoundEngine.PostEvent(m_MusicGamePlayState[0], gameObject);
            }
            else if (pctUnlocked < 100)
            {
                AkSoundEngine.PostEvent(m_MusicGamePlayState[1], gameObject);
            }
            else
            {
                AkSoundEngine.PostEvent(m_MusicGamePlayState[2], gameObject);
            }
            mHubPlay = on;
        }
        else if (mHubPlay)
        {
            // Leaving the hub reposts the current game-play level.
            mHubPlay = false;
            SetMusicGamePlayState(mGamePlayLevel);
        }
    }

    public void SetNestChaseState(bool on)
    {
        // While on, the timed level cycle and GamePlayLevelUp/Down are frozen and most events are
        // filtered out.
        mNestChasePlay = on;
    }

    /*
     * Functions to play events on level volumes
    */
    public void TriggerSoundEvent(List<string> lstStrings)
    {
        // Only the first string is used, so the list must not be empty.
        AkSoundEngine.PostEvent(lstStrings[0], transform.gameObject);
    }
    public void TriggerSoundEventOneShot(List<string> lstStrings)
    {
        PlayOneShotEvent(lstStrings[0]);
    }
    
    /// <summary>
    /// Names already posted; each plays once until ClearOneShotPlayedList empties this list.
    /// </summary>
    private List<string> m_OneShotPlayedList = new List<string>();
    public void PlayOneShotEvent(string eventName)
    {
        if (!m_OneShotPlayedList.Contains(eventName))
        {
            m_OneShotPlayedList.Add(eventName);
            AkSoundEngine.PostEvent(eventName, transform.gameObject);
        }
    }
    public void ClearOneShotPlayedList()
    {
        m_OneShotPlayedList.Clear();
    }
    public void ChangeLevelMusic(List<string> lstStrings)
    {
        StopLevelMusic();
        // Needs at least three strings; an empty entry keeps that level's current state event.
        // Music is restarted so the new set applies from the start level.
        if (lstStrings[0].Length > 0)
        {
            m_MusicGamePlayState[0] = lstStrings[0];
        }
        if (lstStrings[1].Length > 0)
        {
            m_MusicGamePlayState[1] = lstStrings[1];
        }
        if (lstStrings[2].Length > 0)
        {
            m_MusicGamePlayState[2] = lstStrings[2];
        }
        StartLevelMusic( "MusicSystem.ChangeLevelMusic()" );
    }
}
